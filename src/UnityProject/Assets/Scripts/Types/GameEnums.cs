/// <summary>
/// Enumerations shared across the game, each with explicit values numbered from zero with no gaps.
/// Fifteen of the twenty-two put NONE at zero, so a field left at its default reads as NONE. Unity
/// stores serialized enums as integers, so renumbering a member changes what saved data means.
/// </summary>
public enum AmmoType
{
    NONE = 0,
    NANITES = 1,
    ENERGY = 2,
    BULLET = 3,
    PLASMA = 4,
    DART = 5,
    MISSILE = 6,
    ADVANCED = 7,
    ALL = 8,
}

/// <summary>
/// The default value is POSITION, since there is no NONE member.
/// </summary>
public enum AnimMode
{
    POSITION = 0,
    ROTATION = 1,
    SCALE = 2,
}

public enum AudioState
{
    NONE = 0,
    GAME = 1,
    LEVELIN = 2,
    LEVELOUT = 3,
    MAP = 4,
    INVENTORY = 5,
    MENU = 6,
    DEATH = 7,
}

/// <summary>
/// SHALLOWEST is the mode IAutoAimer.AutoAim falls back to when none is given.
/// </summary>
public enum AutoAimMode
{
    NONE = 0,
    CLOSEST = 1,
    SHALLOWEST = 2,
    RANDOM = 3,
    ALL = 4,
}

/// <summary>
/// ICameraController.SetBiome takes one of these.
/// </summary>
public enum Biome
{
    NONE = 0,
    LAVA = 1,
    CRYSTAL = 2,
    FAKE1 = 3,
    INDUSTRIAL = 4,
    FAKE2 = 5,
    RESEARCH = 6,
    CORRIDOR = 7,
}

public enum BloomMode
{
    LOW = 0,
    HIGH = 1,
}

public enum ChassisType
{
    NONE = 0,
    SHIP = 1,
    GROUND = 2,
    TURRET = 3,
    PLAYER = 4,
}

/// <summary>
/// Here NONE is 1, so a default-initialized field is SPHERE, not NONE.
/// </summary>
public enum CollisionCheckMethod
{
    SPHERE = 0,
    NONE = 1,
}

/// <summary>
/// Stored in the serializable ActorTags.damageTypes array, so these numbers end up in saved data.
/// </summary>
public enum DamageType
{
    NONE = 0,
    NORMAL = 1,
    ELECTRIC = 2,
    FIRE = 3,
    ACID = 4,
    ICE = 5,
}

public enum DoorKeyColour
{
    NONE = 0,
    BLUE = 1,
    YELLOW = 2,
    RED = 3,
    GREEN = 4,
}

/// <summary>
/// Numbered with no gaps through TUT_MOB at 20.
/// </summary>
public enum DropPoolName
{
    NONE = 0,
    A_HIGH = 1,
    A_LOW = 2,
    A_MED = 3,
    MINER = 4,
    A_LOW_CHEST = 5,
    A_MED_CHEST = 6,
    LOW_TRAP = 7,
    MED_TRAP = 8,
    LOW_LOCKCHEST = 9,
    MED_LOCKCHEST = 10,
    ELITE_MINER = 11,
    POOL_12 = 12,
    POOL_13 = 13,
    POOL_14 = 14,
    POOL_15 = 15,
    POOL_16 = 16,
    POOL_17 = 17,
    POOL_18 = 18,
    TESTPOOL = 19,
    TUT_MOB = 20,
}

public enum EaseType
{
    Linear = 0,
    EaseInQuad = 1,
    EaseOutQuad = 2,
    EaseInOutQuad = 3,
    EaseInCubic = 4,
    EaseOutCubic = 5,
    EaseInOutCubic = 6,
    EaseInQuart = 7,
    EaseOutQuart = 8,
    EaseInOutQuart = 9,
    EaseInQuint = 10,
    EaseOutQuint = 11,
    EaseInOutQuint = 12,
    EaseInSine = 13,
    EaseOutSine = 14,
    EaseInOutSine = 15,
    EaseInExpo = 16,
    EaseOutExpo = 17,
    EaseInOutExpo = 18,
    EaseInCirc = 19,
    EaseOutCirc = 20,
    EaseInOutCirc = 21,
}

public enum EndGameMode
{
    NONE = 0,
    WIN = 1,
    LOSS = 2,
    FORFEIT = 3,
}

public enum EnvironmentDamageableType
{
    NONE = 0,
    LAVA = 1,
    CRYSTAL = 2,
}

/// <summary>
/// STOP is zero, so it is the default.
/// </summary>
public enum EventStopMode
{
    STOP = 0,
    DESTROY = 1,
    POOLED = 2,
}

public enum FireMode
{
    NONE = 0,
    LINKED = 1,
    RIPPLE = 2,
}

public enum GApp
{
    NONE = 0,
    bQUITTING = 1,
    tCONTEXT_PARENT = 2,
    bVR_PRESENT = 3,
    bFORCE_VR = 4,
    bMENU = 5,
    sgMENU_OPENED = 6,
}

public enum GCamFX
{
    NONE = 0,
    UI = 1,
    LIGHT = 2,
}

/// <summary>
/// ICampaignUnlock exposes both a mode and a prevMode of this type.
/// </summary>
public enum GameMode
{
    NONE = 0,
    CMP = 1,
    CMP_MAIN = 2,
    CMP_FIRST = 3,
    CMP_ADV = 4,
    CMP_HARD = 5,
    COMFORT = 6,
}

public enum GameState
{
    NONE = 0,
    LOADING = 1,
    GENERATING = 2,
    SPAWNING = 3,
    RUNNING = 4,
    ENDING = 5,
}

/// <summary>
/// RGB comes after the six single channels, at 6.
/// </summary>
public enum HistoGenChannel
{
    Red = 0,
    Green = 1,
    Blue = 2,
    Hue = 3,
    Saturation = 4,
    Luma = 5,
    RGB = 6,
}

/// <summary>
/// MOUSE is zero, so it is the default layout.
/// </summary>
public enum HudWeaponsLayout
{
    MOUSE = 0,
    CONTROLLER = 1,
}
