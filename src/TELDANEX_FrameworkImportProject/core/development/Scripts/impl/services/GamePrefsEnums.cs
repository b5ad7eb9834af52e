// Option values of GamePrefs (cycled in the menu with Tools.NextEnumValue).
public enum ScreenShakeSetting
{
    OFF, LOW, NORMAL, HIGH
}

public enum VrTunnelStrength
{
    OFF, LOW, HIGH
}

public enum VrTunnelMotion
{
    ROTATION, ACCELERATION, VELOCITY
}

public enum VrTunnelPresetName
{
    NONE, OFF, LOW, NORMAL, HIGH, ULTRA, CUSTOM
}
