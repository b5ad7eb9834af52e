/// <summary>
/// Rotation input for one step: pitch, yaw and roll values, six InputState fields and dT.
/// </summary>
public struct InputRotate {
    public float pitch;
    public float yaw;
    public float roll;

    public InputState puState;
    public InputState pdState;
    public InputState ylState;
    public InputState yrState;
    public InputState rlState;
    public InputState rrState;

    public float dT;
}
