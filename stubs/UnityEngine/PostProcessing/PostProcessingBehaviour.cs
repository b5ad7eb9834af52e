// Stand-in for UnityEngine.PostProcessing (post-processing stack v1): the behaviour src/ switches on and off
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour { }
}
