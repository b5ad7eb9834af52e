/// <summary>
/// Speed categories in two groups of three after NONE.
/// </summary>
public enum ProjectileSpeed {
	NONE,
	P_SLOW,
	P_MED,
	P_FAST,
	S_SLOW,
	S_MED,
	S_FAST
}
