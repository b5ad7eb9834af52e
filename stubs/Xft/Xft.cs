// Stand-in for Xft: src only imports the namespace and names none of its types
namespace Xft
{
    internal static class NamespaceAnchor
    {
    }
}
