/*
 * Stats manager contract: AddStat takes a value per player, reads come as full maps, single
 * StatNameData or StatData totals at global, run and level scope, and lifecycle calls mark level
 * and run start and end.
 */
using System.Collections.Generic;

public interface IStatsMgr {
	/// <summary>
	/// tags defaults to null and increment to true.
	/// </summary>
	void AddStat (StatName name, float stat, PlayerID pid, Dictionary<StatCat, string> tags = null, bool increment = true);
	Dictionary<StatName, StatNameData> GetGlobalStats (PlayerID pid);
	Dictionary<StatName, StatNameData> GetRunStats (PlayerID pid);
	Dictionary<StatName, StatNameData> GetLevelStats (PlayerID pid);
	StatNameData GetGlobalStats (StatName name, PlayerID pid);
	StatNameData GetRunStats (StatName name, PlayerID pid);
	StatNameData GetLevelStats (StatName name, PlayerID pid);
	StatData GetGlobalTotals (StatName name, PlayerID pid);
	StatData GetRunTotals (StatName name, PlayerID pid);
	StatData GetLevelTotals (StatName name, PlayerID pid);
	void OnLevelStart ();
	void OnLevelEnd (bool won = false);
	void OnRunStart (GameMode mode, bool cont);
	void OnRunEnd (EndGameMode mode);
	void ForceSaveStats ();
}
