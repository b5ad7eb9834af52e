// Stand-in for UnityEngine.Assertions: the namespaces src/ imports (src/ calls none of their members)
namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace UnityEngine.Assertions.Must
{
    public static class MustExtensions { }
}
