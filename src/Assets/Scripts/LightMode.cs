/// <summary>
/// Lighting quality levels; LOW is first and so the default value.
/// </summary>
public enum LightMode {
    LOW,
    MEDIUM,
    FULL
}
