/// <summary>
/// Projectile handling modes, with NONE first and so the default.
/// </summary>
public enum ProjectileMode {
	NONE,
	HITSCAN,
	PATHRAY,
	PATHSPHERE,
	RIGID,
	SPHERESCAN
}
