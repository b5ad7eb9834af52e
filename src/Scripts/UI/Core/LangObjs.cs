// Names of the localisation tables (objects) and of their shared keys.
public static class LangObjs
{
    /// <summary>
    /// Each table name is the obj part of a composite key "{obj.key}". When the name is not a
    /// top-level table in Data/Lang, LangMgr.GetString returns the composite key itself instead of
    /// text.
    /// </summary>
    public const string MENU_MAIN = "menu_main";
    public const string MENU_GAME = "menu_game";
    public const string MENU_VIDEO = "menu_video";
    public const string MENU_AUDIO = "menu_audio";
    public const string MENU_CTRLS = "menu_ctrls";
    public const string MENU_MISC = "menu_misc";
    public const string MENU_UNLOCKS = "menu_unlocks";
    public const string MENU_CODEX = "menu_codex";
    public const string MENU_LOGS = "menu_logs";
    public const string MENU_PERKS = "menu_perks";
    public const string MENU_STATS = "menu_stats";
    public const string HUD = "hud";
    public const string MESSAGES = "messages";
    public const string INVENTORY = "inventory";
    public const string MAP = "map";
    public const string STATS = "stats";
    public const string FACTORS = "factors";
    public const string AMMOTYPE = "ammotype";
    public const string ICONS_AMMO = "icons_ammo";
    public const string ICONS_MODULE = "icons_module";
    public const string DOORKEYS = "doorkeys";
    public const string DIFFICULTY = "difficulty";
    public const string LANGUAGE = "language";
    public const string UPDATE_NEWS = "update_news";

    /// <summary>
    /// Key names that are not tied to one table and are paired with any table name to form a
    /// lookup.
    /// </summary>
    public const string KEY_NAME = "name";
    public const string KEY_TITLE = "title";
    public const string KEY_SHORTINFO = "shortinfo";
    public const string KEY_LONGINFO = "longinfo";
    public const string KEY_UNLOCKINFO = "unlockinfo";
    public const string KEY_UNLOCKMETHOD = "unlockmethod";

    // Table of an unlock category ({0}: UnlockCat) and key of a sub-entry ({0}: entry, {1}: key).
    public const string UNLOCKS_FMT = "unlocks_{0}";
    /// <summary>
    /// Example: string.Format(SUBKEY_FMT, "laser", KEY_NAME) gives "laser_name".
    /// </summary>
    public const string SUBKEY_FMT = "{0}_{1}";

    /// <summary>
    /// Ready-made references built with no format fields, which gives an empty fields array. They
    /// are shared static instances, so every user holds the same object.
    /// </summary>
    public static readonly LangKeyData COMP_MODULENAMEFULL = new LangKeyData(INVENTORY, "modulenamefull");
    public static readonly LangKeyData COMP_UNKNOWN = new LangKeyData(MENU_CODEX, "unknown");
}
