/*
 * Records gameplay statistics in three scopes at once: global (persisted through the stats
 * service), the current run and the current level. Each scope maps a stat name to totals plus
 * per-category, per-tag values. Callers drive it through OnRunStart, OnLevelStart, OnLevelEnd and
 * OnRunEnd. The end calls fold level and run totals into the global per-level and per-run maxima,
 * and ForceSaveStats writes global stats only when something changed. Run stats survive between
 * levels through the service file, saved on a level win and reloaded at the next level start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
 

public class StatsMgr : IStatsMgr {

	private const string SEPARATOR = "|";
	/// <summary>
	/// Static, so the mode is shared by every instance of the manager.
	/// </summary>
	private static GameMode _currentMode = GameMode.NONE;

	[Inject]
	public ILevelMgr _levelMgr { get; set; }
	[Inject]
	public IStatsDataService _service { get; set; }
	[Inject]
	public ITime time { get; set; }
	[Inject]
	public List<IStatsListener> _listeners { get; set; }

	private Dictionary<StatName, StatNameData> _stats;
	/// <summary>
	/// Loaded from the service on first use and then mutated in place. ForceSaveStats hands the
	/// same object back to be written.
	/// </summary>
	private Dictionary<StatName, StatNameData> stats {
		get {
			if(_stats == null) {
				_stats = _service.GetGlobalStats();
			}
			return _stats;
		}
	}

	private Dictionary<StatName, StatNameData> _levelStats;
	private Dictionary<StatName, StatNameData> levelStats {
		get {
			if(_levelStats == null) {
				_levelStats = _service.newStats;
			}
			return _levelStats;
		}
	}

	private Dictionary<StatName, StatNameData> _runStats;
	/// <summary>
	/// Falls back to a blank set whenever the field is null, either before the first level or when
	/// no saved run file exists.
	/// </summary>
	private Dictionary<StatName, StatNameData> runStats {
		get {
			if(_runStats == null) {
				_runStats = _service.newStats;
			}
			return _runStats;
		}
	}

	private float _levelStartTime;
	private bool _dirty = true;
	private string _modeLevel = string.Empty;

	/// <summary>
	/// The stat name must already be a key in all three scopes, because the indexers below throw
	/// otherwise. The player id only filters calls and is passed to listeners; every player's
	/// values go into the same dictionaries.
	/// </summary>
	public void AddStat(StatName name, float stat, PlayerID pid, Dictionary<StatCat, string> tags = null, bool increment = true) {
		
		// Zero values are dropped, so a zero never overwrites a value even when increment is
		// false.
		if(stat == 0f || pid == PlayerID.NONE || pid == PlayerID.AI || name == StatName.NONE) return;

		StatNameData globalName = stats[name];
		Dictionary<StatCat, StatCatData> globalCat = globalName.cats;
		StatNameData runName = runStats[name];
		Dictionary<StatCat, StatCatData> runCat = runName.cats;
		StatNameData levelName = levelStats[name];
		Dictionary<StatCat, StatCatData> levelCat = levelName.cats;

		// When increment is false the value replaces the old one instead of adding to it; accuracy
		// is recorded this way.
		if(increment) {
			globalName.totals.total += stat;
			runName.totals.total += stat;
			levelName.totals.total += stat;
		} else {
			globalName.totals.total = stat;
			runName.totals.total = stat;
			levelName.totals.total = stat;
		}

		// Every call writes the same category and tag into all three scopes. This keeps a global
		// entry for each level tag, which OnLevelEnd relies on when it indexes global categories
		// directly.
		AddStat(globalCat, name, StatCat.LEVEL, _modeLevel, stat, increment);
		AddStat(runCat, name, StatCat.LEVEL, _modeLevel, stat, increment);
		AddStat(levelCat, name, StatCat.LEVEL, _modeLevel, stat, increment);

		AddStat(globalCat, name, StatCat.MODE, Tools.ToString(_currentMode), stat, increment);
		AddStat(runCat, name, StatCat.MODE, Tools.ToString(_currentMode), stat, increment);
		AddStat(levelCat, name, StatCat.MODE, Tools.ToString(_currentMode), stat, increment);

		if(tags != null) {
			foreach(KeyValuePair<StatCat,string> kvp in tags) {
				AddStat(globalCat, name, kvp.Key, kvp.Value, stat, increment);
				AddStat(runCat, name, kvp.Key, kvp.Value, stat, increment);
				AddStat(levelCat, name, kvp.Key, kvp.Value, stat, increment);
			}
		}

		for(int i = 0; i < _listeners.Count; i++) {
			_listeners[i].OnStatAdded(name, stat, pid, tags);
		}

		_dirty = true;
	}	
	
	/// <summary>
	/// Creates the category and tag entries on first use. Only the tag's total changes here; the
	/// maxima are updated by the end-of-level and end-of-run folds.
	/// </summary>
	private void AddStat(Dictionary<StatCat, StatCatData> catDict, StatName name, StatCat cat, string tag, float stat, bool increment = true) {
		_dirty = true;
		StatCatData sc = null;
		if(!catDict.TryGetValue(cat, out sc)) {
			sc = new StatCatData(name, cat);
			catDict.Add(cat, sc);
		}
		StatData sd = null;
		if(!sc.tags.TryGetValue(tag, out sd)) {
			sd = new StatData();
			sc.tags.Add(tag, sd);
		}
		if(increment) {
			sd.total += stat;
		} else {
			sd.total = stat;
		}

	}	

	public Dictionary<StatName,StatNameData> GetGlobalStats(PlayerID pid) {
		return stats;
	}

	public Dictionary<StatName, StatNameData> GetRunStats(PlayerID pid) {
		return runStats;
	}

	public Dictionary<StatName, StatNameData> GetLevelStats(PlayerID pid) {
		return levelStats;
	}

	public StatNameData GetGlobalStats(StatName name, PlayerID pid) {
		return stats[name];
	}

	public StatNameData GetRunStats(StatName name, PlayerID pid) {
		return runStats[name];
	}

	public StatNameData GetLevelStats(StatName name, PlayerID pid) {
		return levelStats[name];
	}

	public StatData GetGlobalTotals(StatName name, PlayerID pid) {
		StatNameData data;
		if(stats.TryGetValue(name, out data)) {
			return data.totals;
		}
		return null;
	}

	public StatData GetRunTotals(StatName name, PlayerID pid) {
		StatNameData data;
		if(runStats.TryGetValue(name, out data)) {
			return data.totals;
		}
		return null;
	}

	public StatData GetLevelTotals(StatName name, PlayerID pid) {
		StatNameData data;
		if(levelStats.TryGetValue(name, out data)) {
			return data.totals;
		}
		return null;
	}

	/// <summary>
	/// A null saved run makes runStats start a blank set on its next read.
	/// </summary>
	public void OnLevelStart() {
		_runStats = _service.savedRunStats;
		// The level tag is built before LEVELS_PLAYED is added so that the play counts under this
		// level, for example the mode text, then "|", then the level number.
		_modeLevel = Tools.ToString(_currentMode) + SEPARATOR + _levelMgr.currentLevel.ToString();
		AddStat(StatName.LEVELS_PLAYED, 1f, PlayerID.ONE);
		_levelStartTime = time.time;
		ForceSaveStats();
	}

	/// <summary>
	/// The mode is set first so that RUNS_PLAYED is tagged with the new mode. When continuing a
	/// run, the saved run file is kept for OnLevelStart to reload.
	/// </summary>
	public void OnRunStart(GameMode mode, bool cont) {
		_currentMode = mode;
		if(!cont) {
			_service.DeleteRunStats();
			_runStats = null;
			AddStat(StatName.RUNS_PLAYED, 1f, PlayerID.ONE);
		}
		ForceSaveStats();
	}

	public void OnLevelEnd(bool won = false) {
		float fires = GetLevelStats(StatName.ROUNDS_FIRED, PlayerID.ONE).totals.total;
		float hits = GetLevelStats(StatName.ROUNDS_HIT, PlayerID.ONE).totals.total;
		// For example, 7 hits from 10 rounds fired gives 70. The ratio is clamped to 0..1 before
		// scaling, and no shots gives 0, which AddStat then ignores.
		float acc = 0f;
		if(fires != 0f) {
			acc = Mathf.Clamp(hits / fires, 0f, 1f);
			acc *= 100f;
		}
		AddStat(StatName.ACCURACY, acc, PlayerID.ONE, null, false);
		if(won) {
			AddStat(StatName.LEVELS_WON, 1f, PlayerID.ONE);
			AddStat(StatName.TIME, time.time - _levelStartTime, PlayerID.ONE);
			// Only a won level saves run progress to the file, so OnLevelStart reloads the run as
			// it stood after the last win.
			_service.SaveRunStats(runStats);
		}
		// Cleared so that stats added between levels carry an empty level tag.
		_modeLevel = string.Empty;

		// Raises each global per-level maximum, for the totals and for each tag, to this level's
		// value if that is higher.
		foreach(KeyValuePair<StatName,StatNameData> kvp in levelStats) {
			StatNameData globalName = stats[kvp.Key];
			if(globalName.totals.maxPerLevel < kvp.Value.totals.total) {
				globalName.totals.maxPerLevel = kvp.Value.totals.total;
				_dirty = true;
			}
			foreach(KeyValuePair<StatCat,StatCatData> kvp2 in kvp.Value.cats) {
				foreach(KeyValuePair<string,StatData> kvp3 in kvp2.Value.tags) {
					StatData globalName2 = globalName.cats[kvp2.Key].tags[kvp3.Key];
					if(globalName2.maxPerLevel < kvp3.Value.total) {
						globalName2.maxPerLevel = kvp3.Value.total;
						_dirty = true;
					}
				}
			}
		}

		foreach(IStatsListener sl in _listeners) {
			sl.OnEndLevel(won);
		}
		ForceSaveStats();
	}

	/// <summary>
	/// Run outcome counters are added only while a mode is active, so a second call after the reset
	/// below adds none.
	/// </summary>
	public void OnRunEnd(EndGameMode mode) {
		if(_currentMode != GameMode.NONE) {
			switch(mode) {
			case EndGameMode.WIN: AddStat(StatName.RUNS_WON, 1f, PlayerID.ONE); break;
			case EndGameMode.LOSS: AddStat(StatName.RUNS_LOST, 1f, PlayerID.ONE); break;
			case EndGameMode.FORFEIT: AddStat(StatName.RUNS_FORFEITED, 1f, PlayerID.ONE); break;
			}
		}
		
		foreach(KeyValuePair<StatName,StatNameData> kvp in runStats) {
			StatNameData globalName = null;
			// Run stats may come from the saved file, so missing global names, categories and tags
			// are created before their per-run maxima are compared.
			if(!stats.TryGetValue(kvp.Key, out globalName)) {
				globalName = new StatNameData(kvp.Key);
				stats.Add(kvp.Key, globalName);
			}
			if(globalName.totals.maxPerRun < kvp.Value.totals.total) {
				globalName.totals.maxPerRun = kvp.Value.totals.total;
				_dirty = true;
			}
			foreach(KeyValuePair<StatCat,StatCatData> kvp2 in kvp.Value.cats) {
				foreach(KeyValuePair<string,StatData> kvp3 in kvp2.Value.tags) {
					StatCatData globalCat = null;
					if(!globalName.cats.TryGetValue(kvp2.Key, out globalCat)) {
						globalCat = new StatCatData(kvp.Key, kvp2.Key);
						globalName.cats.Add(kvp2.Key, globalCat);
					}
					StatData globalName2 = null;
					if(!globalCat.tags.TryGetValue(kvp3.Key, out globalName2)) {
						globalName2 = new StatData();
						globalCat.tags.Add(kvp3.Key, globalName2);
					}
					if(globalName2.maxPerRun < kvp3.Value.total) {
						globalName2.maxPerRun = kvp3.Value.total;
						_dirty = true;
					}
				}
			}
		}

		foreach(IStatsListener sl in _listeners) {
			sl.OnEndRun(mode);
		}
		ForceSaveStats();
		// The reset and file deletion come after the save, so the next run starts without any
		// carried-over run stats.
		_currentMode = GameMode.NONE;
		_service.DeleteRunStats();
	}

	/// <summary>
	/// The dirty flag starts true, so the first call always writes. It is cleared whether or not a
	/// write happened.
	/// </summary>
	public void ForceSaveStats() {
		if(_dirty) {
			_service.SetGlobalStats(stats);
		}
		_dirty = false;
	}
}

/// <summary>
/// Hashes on the enum's integer value and is used by the dictionaries that the stats service
/// builds.
/// </summary>
public class StatNameComparer : IEqualityComparer<StatName> {
	
	public bool Equals(StatName x, StatName y) {
		return x == y;
	}
	
	public int GetHashCode(StatName obj) {
		return (int)obj;
	}
}

public class StatCatComparer : IEqualityComparer<StatCat> {
	
	public bool Equals(StatCat x, StatCat y) {
		return x == y;
	}
	
	public int GetHashCode(StatCat obj) {
		return (int)obj;
	}
}
