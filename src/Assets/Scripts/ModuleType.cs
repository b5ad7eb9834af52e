/// <summary>
/// Module kinds, with NONE as default and ANY as a further value.
/// </summary>
public enum ModuleType {
    NONE,
    HULL,
    ENGINE,
    PRIMARY,
    SECONDARY,
    ITEM,
    ANY
}
