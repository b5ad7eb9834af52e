/// <summary>
/// World factor contract: set a factor by multiplier, with add defaulting to true, and set
/// difficulty.
/// </summary>
public interface IWorldFactorMgr {
	void SetFactor (WorldFactor factor, float mul, bool add = true);
	void SetDifficulty (int d, string cmp);
}
