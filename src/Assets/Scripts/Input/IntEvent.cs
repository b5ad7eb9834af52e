/// <summary>
/// Integer change with old, new and maximum values.
/// </summary>
public struct IntEvent {
    public int oldValue;
    public int newValue;
    public int maxValue;
}
