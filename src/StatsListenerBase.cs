/*
 * Turns game stat events into pushes to an outside stats service and awards achievements from
 * level and run totals. The constructor loads a JSON list of StatPushSpec from the resource named
 * by the subclass's LISTFILE and groups it by stat. Query finds every spec for a stat whose filter
 * fits the event tags and passes each one to ProcessQueryResult, which subclasses override.
 * OnStatAdded, OnEndLevel and OnEndRun read player one's totals from the injected stats manager
 * and call the achievement manager.
 */
using UnityEngine;
using strange.extensions.context.impl;
using Newtonsoft.Json;
using System.Collections.Generic;

public class StatPushSpec {
	public StatName stat;
	public enum ServiceStatType { INT, FLOAT, AVG }
	public Dictionary<StatCat, string> filter;
	public string name;
	public ServiceStatType type;

	/// <summary>
	/// Matches when there is no filter or no tags. Otherwise each filter key that appears in tags
	/// must equal its filter value under a case-sensitive compare, and keys missing from tags don't
	/// count against a match: with filter {A:"x"}, tags {B:"y"} match but tags {A:"z"} don't.
	/// </summary>
	public bool Query(Dictionary<StatCat, string> tags) {
		if(filter == null || filter.Count == 0 || tags == null) return true;
		foreach(KeyValuePair<StatCat, string> kvp in filter) {
			string tag = null;
			if(tags.TryGetValue(kvp.Key, out tag) && string.Compare(tag, kvp.Value) != 0) 
				return false;
		}
		return true;
	}
}

public abstract class StatsListenerBase : IStatsListener {
	private const string DIR = "Data/";
	/// <summary>
	/// Read from the base constructor before the subclass constructor runs, so the getter can't
	/// depend on state that constructor sets.
	/// </summary>
	protected abstract string LISTFILE { get; }

	[Inject]
	public IStatsMgr _statsMgr { get; set; }
	[Inject]
	public IAchievementMgr _achieveMgr { get; set; }
	[Inject]
	public ILevelMgr _levelMgr { get; set; }

	private List<StatPushSpec> _storedSpecs;
	/// <summary>
	/// Specs grouped by stat so Query only scans the specs for the incoming stat.
	/// </summary>
	private Dictionary<StatName, List<StatPushSpec>> _specs;

	public StatsListenerBase() {
		_storedSpecs = JsonConvert.DeserializeFile<List<StatPushSpec>>(Resources.Load<TextAsset>(DIR + LISTFILE));
		_specs = new Dictionary<StatName, List<StatPushSpec>>(new StatNameComparer());
		foreach(StatPushSpec fs in _storedSpecs) {
			List<StatPushSpec> listSpecs = null;
			if(!_specs.TryGetValue(fs.stat, out listSpecs)) {
				listSpecs = new List<StatPushSpec>();
				_specs.Add(fs.stat, listSpecs);
			}
			listSpecs.Add(fs);
		}
	}

	/// <summary>
	/// Returns true if any spec matched; every matching spec is processed, not just the first.
	/// </summary>
	protected bool Query(StatName name, Dictionary<StatCat, string> tags, float stat) {
		bool doFlush = false;
		List<StatPushSpec> specs = null;
		if(_specs.TryGetValue(name, out specs)) {
			foreach(StatPushSpec spec in specs) {
				if(spec.Query(tags)) {
					doFlush = true;
					ProcessQueryResult(spec.name, spec.type, stat);
				}
			}
		}
		return doFlush;
	}

	protected virtual void ProcessQueryResult(string key, StatPushSpec.ServiceStatType type, float stat) {}

	public virtual void OnStatAdded(StatName name, float stat, PlayerID pid, Dictionary<StatCat, string> tags) {
		switch(name) { 
		case StatName.MODULES_CRAFTED: 
			// Exact equality, so the achievement is set only on the event where the run total is
			// exactly 15.
			if(RStat(StatName.MODULES_CRAFTED).totals.total == 15) {
				_achieveMgr.SetAchievement("Transmechanic");
			}
			break;
		case StatName.MODULES_CRAFTED_T3:
			int modsThree = (int)RStat(StatName.MODULES_CRAFTED_T3).totals.total;
			if(modsThree == 1) {
				_achieveMgr.SetAchievement("Servitor");
			} else if(modsThree == 5) {
				_achieveMgr.SetAchievement("FabricatorGeneral");
			}
			break;
		}
	}

	public virtual void OnEndLevel(bool won) {
		// Nothing is awarded when no game mode is set.
		if(_levelMgr.mode == GameMode.NONE) return;
		if(won) {
			// A level won with zero damage taken earns an achievement for levels 1 to 3 only.
			if(LStat(StatName.DMG_TAKEN).totals.total == 0f) {
				switch(_levelMgr.currentLevel) {
				case 1: _achieveMgr.SetAchievement("Wily"); break;
				case 2: _achieveMgr.SetAchievement("Ace"); break;
				case 3: _achieveMgr.SetAchievement("RedBaron"); break;
				}
			}
			// When endLevel is set, whole-run totals and the game mode decide further
			// achievements.
			if(_levelMgr.endLevel) {
				if(RStat(StatName.BULLETS_USED).totals.total == 0f) 
					_achieveMgr.SetAchievement("Conduit");
				if(RStat(StatName.ENERGY_USED).totals.total == 0f) 
					_achieveMgr.SetAchievement("Environmentalist");
				if(RStat(StatName.PLASMA_USED).totals.total == 0f) 
					_achieveMgr.SetAchievement("IceCold");
				if(RStat(StatName.MODULES_CRAFTED).totals.total == 0f) 
					_achieveMgr.SetAchievement("Minimalist");
				switch(_levelMgr.mode) {
				case GameMode.CMP_FIRST: _achieveMgr.SetAchievement("HofstadtersLaw"); break;
				case GameMode.CMP: case GameMode.CMP_MAIN: _achieveMgr.SetAchievement("SurfaceDetail"); break;
				case GameMode.CMP_ADV: _achieveMgr.SetAchievement("BeneathTheSurface"); break;
				case GameMode.CMP_HARD: _achieveMgr.SetAchievement("HardCore"); break;
				}
			}
			// Exactly one kill wins first. Otherwise, with no advanced, missile or dart use, the
			// mix of plasma, energy and bullets picks one: plasma alone gives Pyro, none gives
			// RedMist, and any mix of two or more gives nothing.
			if(LStat(StatName.KILLS).totals.total == 1f) {
				_achieveMgr.SetAchievement("YoureDoingItWrong");
			} else if(
				LStat(StatName.ADVANCED_USED).totals.total == 0f &&
				LStat(StatName.MISSILES_USED).totals.total == 0f &&
				LStat(StatName.DARTS_USED).totals.total == 0f
			) {
				bool plasma = LStat(StatName.PLASMA_USED).totals.total != 0;
				bool energy = LStat(StatName.ENERGY_USED).totals.total != 0;
				bool bullets = LStat(StatName.BULLETS_USED).totals.total != 0;
				if(plasma && !energy && !bullets) _achieveMgr.SetAchievement("Pyro");
				else if(energy && !plasma && !bullets) _achieveMgr.SetAchievement("TaurineAddict");
				else if(!energy && !plasma && bullets) _achieveMgr.SetAchievement("Materialist");
				else if(!energy && !plasma && !bullets) _achieveMgr.SetAchievement("RedMist");
			}
			if(LStat(StatName.ITEMS_USED).totals.total == 0f) {
				_achieveMgr.SetAchievement("Survivalist");
			}
		}
	}

	public virtual void OnEndRun(EndGameMode mode) {
		// Runs in NONE or CMP_FIRST mode never earn Ragequit.
		if(_levelMgr.mode == GameMode.NONE || _levelMgr.mode == GameMode.CMP_FIRST) return;
		if(mode == EndGameMode.LOSS && _levelMgr.endLevel) {
			_achieveMgr.SetAchievement("Ragequit");
		}
	}

	/// <summary>
	/// Level totals for player one; RStat below gives whole-run totals.
	/// </summary>
	protected StatNameData LStat(StatName name) {
		return _statsMgr.GetLevelStats(name, PlayerID.ONE);
	}

	protected StatNameData RStat(StatName name) {
		return _statsMgr.GetRunStats(name, PlayerID.ONE);
	}
}
