/// <summary>
/// Pickup settings kinds: NONE, the zero default, and HEALTH_SETTINGS.
/// </summary>
public enum SPickups {
	NONE,
	HEALTH_SETTINGS
}
