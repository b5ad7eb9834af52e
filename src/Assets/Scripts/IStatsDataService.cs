/*
 * Stats store contract keyed by StatName: set or get global stats, save or delete run stats, and
 * read new and saved run stats.
 */
using System.Collections.Generic;

public interface IStatsDataService {
	void SetGlobalStats (Dictionary<StatName, StatNameData> s);
	void SaveRunStats (Dictionary<StatName, StatNameData> s);
	void DeleteRunStats ();
	Dictionary<StatName, StatNameData> GetGlobalStats ();
	Dictionary<StatName, StatNameData> newStats { get; }
	Dictionary<StatName, StatNameData> savedRunStats { get ; }	
}
