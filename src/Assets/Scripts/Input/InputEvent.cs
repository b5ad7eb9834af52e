/// <summary>
/// A single input state paired with dT.
/// </summary>
public struct InputEvent {
    public InputState state;
    public float dT;
}
