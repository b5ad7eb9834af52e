/*
 * Loads and saves stat dictionaries through the base class's ReadData, WriteData, Exists and
 * Delete under FOLDER, using one file for global stats and one for the stats of the run in
 * progress. Global stats are read once, normalised by InitStats and written back straight away,
 * then kept cached. SetGlobalStats and SaveRunStats replace the cache and write through. Run stats
 * are cached only once their file exists, and DeleteRunStats clears the cache and the file
 * together.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StatsDataServiceExt : ServiceSaveBaseExt, IStatsDataService {

	private const string FILE = "stats";
	private const string RUNFILE = "runstats";

	private Dictionary<StatName, StatNameData> _stats;
	/// <summary>
	/// The first access also writes the normalised result back, so repairs and newly added stat
	/// names reach the file at once.
	/// </summary>
	private Dictionary<StatName, StatNameData> stats {
		get {
			if(_stats == null) {
				_stats = InitStats(ReadData<Dictionary<StatName,StatNameData>>(FOLDER, FILE));
				WriteData(_stats, FOLDER, FILE);
			}
			return _stats;
		}
	}

	/// <summary>
	/// Builds a new, fully populated dictionary on every read, so each caller gets its own
	/// instance.
	/// </summary>
	public Dictionary<StatName, StatNameData> newStats {
		get {
			return InitStats();
		}
	}

	private Dictionary<StatName, StatNameData> _savedRunStats;
	/// <summary>
	/// Returns null when no run file exists or after DeleteRunStats, until SaveRunStats is called
	/// again.
	/// </summary>
	public Dictionary<StatName, StatNameData> savedRunStats {
		get {
			if(_savedRunStats == null && Exists(FOLDER, RUNFILE)) {
				_savedRunStats = ReadData<Dictionary<StatName,StatNameData>>(FOLDER, RUNFILE);	
			}
			return _savedRunStats;
		}
	}

	public Dictionary<StatName,StatNameData> GetGlobalStats() {
		return stats;
	}

	public void SetGlobalStats(Dictionary<StatName, StatNameData> s) {
		_stats = s;
		WriteData(s, FOLDER, FILE);
	}

	public void SaveRunStats(Dictionary<StatName, StatNameData> s) {
		_savedRunStats = s;
		WriteData(s, FOLDER, RUNFILE);
	}

	public void DeleteRunStats() {
		_savedRunStats = null;
		Delete(FOLDER, RUNFILE);
	}

	/// <summary>
	/// Builds a dictionary containing every stat name except NONE, keeping any loaded entries.
	/// Passing null yields a blank set.
	/// </summary>
	private Dictionary<StatName, StatNameData> InitStats(Dictionary<StatName, StatNameData> data = null) {

		Dictionary<StatName,StatNameData> newStats = new Dictionary<StatName, StatNameData>(new StatNameComparer());
		if(data != null) {		
			foreach(KeyValuePair<StatName,StatNameData> kvp in data) {
				StatNameData s = new StatNameData(kvp.Key);
				// Only the category dictionary is rebuilt, with the custom comparer. The totals
				// and per-tag objects are the loaded ones and are reused, not copied.
				s.cats = new Dictionary<StatCat, StatCatData>(kvp.Value.cats, new StatCatComparer());
				s.totals = kvp.Value.totals;
				newStats.Add(kvp.Key, s);	
			}
		}

		//Cleanup from max-resetting bug in non-cumulative stats, twice-resetting bug in cmpfirst
		bool allSum = true;
		// For each stat, sums the tag values of the first category whose total is positive. The
		// stat's totals are then raised to at least those sums. For example, a stored total of 5
		// against tag totals of 3 and 5 becomes 8.
		foreach(KeyValuePair<StatName,StatNameData> kvp1 in newStats) {

			StatData sum = new StatData();
			foreach(KeyValuePair<StatCat, StatCatData> kvp2 in kvp1.Value.cats) {
				foreach(KeyValuePair<string, StatData> kvp3 in kvp2.Value.tags) {
					sum.total += kvp3.Value.total;
					sum.maxPerRun += kvp3.Value.maxPerRun;
					sum.maxPerLevel += kvp3.Value.maxPerLevel;
				}
				if(sum.total > 0) break;
			}
			StatData totals = kvp1.Value.totals;
			// The scan stops at the first stat whose sum already equals its total, but only while
			// no earlier stat has been adjusted.
			if(sum.total == totals.total && allSum) break;
			totals.total = Mathf.Max(sum.total, totals.total);
			totals.maxPerRun = Mathf.Max(sum.maxPerRun, totals.maxPerRun);
			totals.maxPerLevel = Mathf.Max(sum.maxPerLevel, totals.maxPerLevel);
			allSum = false;	
		}

		

		// Names absent from the data get an entry with every category except NONE. Categories of
		// names that were already present are left as loaded.
		foreach(StatName n in Enum.GetValues(typeof(StatName))) {
			if(n == StatName.NONE) continue;
			if(!newStats.ContainsKey(n)) {
				StatNameData ns = new StatNameData(n);
				newStats.Add(n, ns);
				Dictionary<StatCat, StatCatData> cats = newStats[n].cats;
				foreach(StatCat c in Enum.GetValues(typeof(StatCat))) {
					if(c == StatCat.NONE) continue;
					if(!cats.ContainsKey(c)) {
						StatCatData sc = new StatCatData(n, c);
						cats.Add(c, sc);
					}
				}
			}
		}

		return newStats;
	}
}
