/// <summary>
/// Shadowmap mode for light shafts: Dynamic or Static.
/// </summary>
public enum LightShaftsShadowmapMode {
    Dynamic,
    Static
}
