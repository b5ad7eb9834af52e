/// <summary>
/// An empty component with no fields or behaviour of its own.
/// </summary>
public class StopOnFlash : UnityEngine.MonoBehaviour {
}
