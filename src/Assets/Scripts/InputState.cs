/// <summary>
/// Input state values; NONE is the default of any InputState field.
/// </summary>
public enum InputState {
    NONE,
    STARTED,
    ENDED,
    ON,
    OFF
}
