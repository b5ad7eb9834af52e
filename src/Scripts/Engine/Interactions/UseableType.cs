/// <summary>
/// Kinds of useable object, with NONE meaning none of them.
/// </summary>
public enum UseableType
{
    NONE, CRATE, LOG, TELEPORTER
}
