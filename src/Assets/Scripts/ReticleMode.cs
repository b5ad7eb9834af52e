/// <summary>
/// Reticle modes; LOCKED is first and so the default.
/// </summary>
public enum ReticleMode {
	LOCKED,
	FAST,
	SLOW,
	FIXED 
}
