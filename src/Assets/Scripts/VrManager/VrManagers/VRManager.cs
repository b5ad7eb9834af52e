// The VR manager when no headset is attached: mono rendering unless stereo is forced, nothing tracked.
public class VRManager : VRManagerBase
{
}
