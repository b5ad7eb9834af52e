/// <summary>
/// Thrust input: x, y, z values, six InputState fields and dT.
/// </summary>
public struct InputThrust {
    public float x;
    public float y;
    public float z;
    public InputState lState;
    public InputState rState;
    public InputState uState;
    public InputState dState;
    public InputState fState;
    public InputState bState;
    public float dT;
}
