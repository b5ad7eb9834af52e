/// <summary>
/// Ramp modes NONE, QUAD and EXP; NONE is the default.
/// </summary>
public enum RampMode {
    NONE,
    QUAD,
    EXP
}
