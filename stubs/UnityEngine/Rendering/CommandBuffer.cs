// Stand-in for UnityEngine.Rendering: CommandBuffer (named by src/ as a field type only)
namespace UnityEngine.Rendering
{
    public class CommandBuffer
    {
        public string name { get; set; }
    }
}
