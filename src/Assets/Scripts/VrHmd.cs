/// <summary>
/// Headset kinds: NONE, the zero default and the base manager's device, or OSVR.
/// </summary>
public enum VrHmd
{
    NONE, OSVR
}
