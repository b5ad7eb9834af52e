/// <summary>
/// One axis value with separate states for its positive and negative directions.
/// </summary>
public struct InputAxis {
    public InputState posState;
    public InputState negState;
    public float val;
}
