/// <summary>
/// Three modes, and by declaration order OFF is 0, STATIC is 1 and DYNAMIC is 2.
/// </summary>
public enum VolumetricMode
{
    OFF, STATIC, DYNAMIC
}
