/*
 * Tracks which unlockable items are locked or unlocked in each category, and grants new ones from
 * player stats and kill counts. Init builds per-category caches from the saved unlock data and the
 * injected managers, then loads the unlock lists from a resource. EvalGlobalUnlocks and
 * EvalLevelUnlocks check those lists against stats, and KillUnlocker spends kill totals on random
 * unlocks. Every grant goes through Unlock(IUnlockable), which updates the saved data and the
 * caches together and then persists through the service.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using strange.extensions.injector.api;

public class UnlockMgr : IUnlockMgr {
	[Inject]
	public IUnlockDataService _service{ get; set; }
	[Inject]
	public JsonSerializerSettings _jss{ get; set; }
	[Inject]
	public IInjectionBinder injectionBinder{ get; set; }

	/// <summary>
	/// One unlock list read from JSON; its specs are checked in order, or all at once when parallel
	/// is set.
	/// </summary>
	[Serializable]
	public class UnlockList {
		[JsonProperty]
		string _name;
		[JsonProperty]
		bool _parallel;
		[JsonProperty]
		bool _level;
		[JsonProperty]
		List<UnlockSpec> _unlocks;
		/// <summary>
		/// Read-only wrapper over _unlocks, made on first access.
		/// </summary>
		ReadOnlyCollection<UnlockSpec> _unlocksRoc;
		[JsonProperty]
		string _guid;
		/// <summary>
		/// Defaults to true; EvalGlobalUnlocks skips any list whose rdx is false.
		/// </summary>
		[JsonProperty]
		bool _rdx = true;
		[JsonProperty]
		bool _org = true;

		[JsonIgnore]
		public bool parallel{
			get { return _parallel; }
		}
		public bool level{
			get { return _level; }
		}

		public bool rdx{
			get { return _rdx; }
		}

		public bool org {
			get { return _org; }
		}

		[JsonIgnore]
		public ReadOnlyCollection<UnlockSpec> unlocks{
			// Built on first access and cached, so the wrapper reflects the list as it stood after
			// deserialization.
			get{
				if(_unlocksRoc == null){
					_unlocksRoc = _unlocks.AsReadOnly();
				}

				return _unlocksRoc;
			}
		}

		[JsonIgnore]
		public string guid{
			get { return _guid; }
		}

		/// <summary>
		/// One step of a list: stat conditions that must all pass, and the categories with tier
		/// ranges it may unlock from.
		/// </summary>
		[Serializable]
		public class UnlockSpec {
			[Serializable]
			public class UnlockTierSpec {
				[JsonProperty]
				public int min{ get; private set; }
				[JsonProperty]
				public int max{ get; private set; }
			}

			[JsonProperty]
			Dictionary<UnlockCat, UnlockTierSpec> _categories;
			ReadOnlyCollection<UnlockCat> _cats;

			[JsonIgnore]
			public ReadOnlyCollection<UnlockCat> cats{
				// Collects the category keys of _categories once and caches them; key order
				// follows the dictionary's enumeration.
				get{
					if(_cats == null){
						List<UnlockCat> cs = new List<UnlockCat>();
						foreach(KeyValuePair<UnlockCat, UnlockTierSpec> kz in _categories){
							cs.Add(kz.Key);
						}

						_cats = cs.AsReadOnly();
					}

					return _cats;
				}
			}

			[JsonProperty]
			List<UnlockCondition> _conditions;
			public string guid;

			/// <summary>
			/// Throws KeyNotFoundException when cat is not one of cats, so callers pick cat from
			/// that collection.
			/// </summary>
			public int MinTier(UnlockCat cat){
				return _categories[cat].min;
			}

			public int MaxTier(UnlockCat cat){
				return _categories[cat].max;
			}

			[Serializable]
			public class UnlockCondition {
				[JsonProperty]
				float min;
				[JsonProperty]
				StatName name;
				[JsonProperty]
				StatCat cat;
				[JsonProperty]
				string tag;

				/// <summary>
				/// A NULL stat name always fails. With a category set, the name, category and tag
				/// must all be present and the tagged total must be at least min; any missing level
				/// gives false. With a NULL category, the stat's overall total is used through the
				/// indexer, so a missing name throws. Example: min 50 and a total of 50 passes.
				/// </summary>
				public bool Query(Dictionary<StatName, StatNameData> stats){
					if(name != StatName.NULL){
						if(cat != StatCat.NULL){
							StatNameData sn = null;
							if(stats.TryGetValue(name, out sn)){
								StatCatData sc = null;
								if(sn.cats.TryGetValue(cat, out sc)){
									StatData sd = null;
									if(sc.tags.TryGetValue(tag, out sd)){
										return sd.total >= min;
									}
								}
							}

							return false;
						} else {
							return stats[name].totals.total >= min;
						}
					}

					return false;
				}
			}

			/// <summary>
			/// Every condition must pass; an empty condition list passes.
			/// </summary>
			public bool Query(Dictionary<StatName, StatNameData> stats){
				foreach(UnlockCondition uc in _conditions){
					if(!uc.Query(stats)){
						return false;
					}
				}

				return true;
			}
		}
	}

	/// <summary>
	/// Spends kill counts on random unlocks. iKills is spent before mKills, and only mKills is
	/// charged for earlier post unlocks. It keeps a reference to the manager only for the length of
	/// Evaluate.
	/// </summary>
	class KillUnlocker {
		int iKills;
		int mKills;
		int kills{
			get{ return iKills + mKills; }
		}

		UnlockMgr _mgr;
		/// <summary>
		/// Example: 400 total kills with mainKills 300 gives iKills 100. If two base unlocks were
		/// earned earlier, 150 is spent: iKills falls to 0 and mKills to 250. One earlier post
		/// unlock then leaves mKills at 150. Total kills of 150 is at least 75, so the first loop
		/// runs.
		/// </summary>
		public List<IUnlockable> Evaluate(UnlockMgr mgr, int mainKills, int allKills, bool mainCmpWon){
			_mgr = mgr;

			mKills = mainKills;
			iKills = allKills - mKills;

			List<IUnlockable> ret = new List<IUnlockable>();

			// Only unlocks earned beyond the base (noLock) ones count, so items that start
			// unlocked cost no kills.
			int baseUnlockCount = Unlocked(UnlockCat.BLUEPRINT, 2) + Unlocked(UnlockCat.BLUEPRINT, 3) + Unlocked(UnlockCat.PERK);
			SubKills(baseUnlockCount * KILLS_PER_BASE_UNLOCK);

			int postUnlockCount = Unlocked(UnlockCat.MODULE, 2) + Unlocked(UnlockCat.MOB, 2);
			mKills -= postUnlockCount * KILLS_PER_POST_UNLOCK;
			// Clamped so earlier post unlocks cannot drive the main count below zero.
			mKills = Mathf.Max(0, mKills);

			// Each pass grants one tier-2 blueprint, tier-3 blueprint or perk, choosing with a
			// coin flip when two kinds are open. Tier-2 blueprints take priority over tier-3. The
			// loop stops when nothing of these kinds is locked.
			while(kills >= KILLS_PER_BASE_UNLOCK){
				bool bp = Locked(UnlockCat.BLUEPRINT, 2) > 0;
				bool sh = Locked(UnlockCat.BLUEPRINT, 3) > 0;
				bool pk = Locked(UnlockCat.PERK) > 0;

				if(!bp && !sh && !pk){
					break;
				} else if(bp){
					if(pk){
						if(UnityEngine.Random.Range(0, 2) == 0){
							ret.Add(_mgr.Unlock(UnlockCat.BLUEPRINT, 2, 2));
						} else {
							ret.Add(_mgr.Unlock(UnlockCat.PERK, 0, MAX_UNLOCK_TIER));
						}
					} else {
						ret.Add(_mgr.Unlock(UnlockCat.BLUEPRINT, 2, 2));
					}
				} else if(pk){
					if(sh){
						if(UnityEngine.Random.Range(0, 2) == 0){
							ret.Add(_mgr.Unlock(UnlockCat.BLUEPRINT, 3, 3));
						} else {
							ret.Add(_mgr.Unlock(UnlockCat.PERK, 0, MAX_UNLOCK_TIER));
						}
					} else {
						ret.Add(_mgr.Unlock(UnlockCat.PERK, 0, MAX_UNLOCK_TIER));
					}
				} else if(sh){
					ret.Add(_mgr.Unlock(UnlockCat.BLUEPRINT, 3, 3));
				}

				SubKills(KILLS_PER_BASE_UNLOCK);
			}

			// Post unlocks grant tier-2 modules, or tier 2–3 mobs, and mobs only once the main
			// campaign has been won. The loop runs while mKills is strictly above 100, and
			// SubKills still drains any leftover iKills first.
			while(mKills > KILLS_PER_POST_UNLOCK){
				bool m = Locked(UnlockCat.MODULE, 2) > 0;
				bool mob = Locked(UnlockCat.MOB, 2) > 0 || Locked(UnlockCat.MOB, 3) > 0;

				if(!m && (!mob || !mainCmpWon)){
					break;
				} else if(m){
					if(mob && mainCmpWon){
						if(UnityEngine.Random.Range(0, 2) == 0){
							ret.Add(_mgr.Unlock(UnlockCat.MODULE, 2, 2));
						} else {
							ret.Add(_mgr.Unlock(UnlockCat.MOB, 2, 3));
						}
					} else {
						ret.Add(_mgr.Unlock(UnlockCat.MODULE, 2, 2));
					}
				} else if(mainCmpWon){
					ret.Add(_mgr.Unlock(UnlockCat.MOB, 2, 3));
				}

				SubKills(KILLS_PER_POST_UNLOCK);
			}

			_mgr = null;
			return ret;
		}

		int Locked(UnlockCat cat, int tier){
			List<IUnlockable> lt = null;
			if(_mgr._lockedByTier[cat].TryGetValue(tier, out lt)){
				return lt.Count;
			}
				
			return 0;
		}

		/// <summary>
		/// Count of unlocked items at one tier minus the base-unlocked ones at that tier; 0 when
		/// nothing at the tier is unlocked.
		/// </summary>
		int Unlocked(UnlockCat cat, int tier){
			List<IUnlockable> lt = null;
			if(!_mgr._unlockedByTier[cat].TryGetValue(tier, out lt)){
				return 0;
			}

			List<IUnlockable> blt = null;
			if(_mgr._baseUnlockedByTier[cat].TryGetValue(tier, out blt)){
				return lt.Count - blt.Count;
			}

			return lt.Count;
		}

		/// <summary>
		/// Sums locked items over every tier up to MAX_UNLOCK_TIER.
		/// </summary>
		int Locked(UnlockCat cat){
			int lt = 0;
			foreach(KeyValuePair<int, List<IUnlockable>> kz in _mgr._lockedByTier[cat]){
				if(kz.Key <= MAX_UNLOCK_TIER){
					lt += kz.Value.Count;
				}
			}
				
			return lt;
		}

		int Unlocked(UnlockCat cat){
			int lt = 0;
			foreach(KeyValuePair<int, List<IUnlockable>> kz in _mgr._unlockedByTier[cat]){
				if(kz.Key <= MAX_UNLOCK_TIER){
					lt += kz.Value.Count;
				}
			}

			int blt = 0;
			foreach(KeyValuePair<int, List<IUnlockable>> kz in _mgr._baseUnlockedByTier[cat]){
				if(kz.Key <= MAX_UNLOCK_TIER){
					blt += kz.Value.Count;
				}
			}

			return lt - blt;
		}

		/// <summary>
		/// Takes the cost from iKills first; any shortfall comes out of mKills, which may go
		/// negative here.
		/// </summary>
		void SubKills(int k){
			if(iKills >= k){
				iKills -= k;
			} else {
				int diff = k - iKills;
				iKills = 0;
				mKills -= diff;
			}
		}
	}

	const string RESOURCES_PATH = "Data/Unlocks";
	/// <summary>
	/// Lists flagged level, checked against level stats in EvalLevelUnlocks.
	/// </summary>
	List<UnlockList> levelLists;
	List<UnlockList> allLists;
	/// <summary>
	/// Lists not flagged level, checked against global stats.
	/// </summary>
	List<UnlockList> globalLists;

	/// <summary>
	/// Default upper tier bound for random unlocks.
	/// </summary>
	const int MAX_UNLOCK_TIER = 99;
	const int KILLS_PER_BASE_UNLOCK = 75;
	const int KILLS_PER_POST_UNLOCK = 100;

	Dictionary<UnlockCat, List<IUnlockablesMgr>> _mgrs;
	/// <summary>
	/// Category-to-managers map built on first use; MODULE maps to the injected moduleMgrs list
	/// itself, so it can hold several managers.
	/// </summary>
	Dictionary<UnlockCat, List<IUnlockablesMgr>> mgrs{
		get{
			if(_mgrs == null){
				_mgrs = new Dictionary<UnlockCat, List<IUnlockablesMgr>>{
					{ UnlockCat.BLUEPRINT, new List<IUnlockablesMgr>{ bpMgr }},
					{ UnlockCat.MOB, new List<IUnlockablesMgr>{ mobMgr }},
					{ UnlockCat.CLASS, new List<IUnlockablesMgr>{ classMgr }},
					{ UnlockCat.MODULE, moduleMgrs },
					{ UnlockCat.PERK, new List<IUnlockablesMgr>{ perkMgr }},
					{ UnlockCat.TEXT, new List<IUnlockablesMgr>{ logMgr }},
					{ UnlockCat.DATA, new List<IUnlockablesMgr>{ dataMgr }},
					{ UnlockCat.CAMPAIGN, new List<IUnlockablesMgr>{ cmpMgr }}};
			}

			return _mgrs;
		}
	}

	[Inject(UnlockCat.BLUEPRINT)]
	public IUnlockablesMgr bpMgr{ get; set; }
	[Inject(UnlockCat.MOB)]
	public IUnlockablesMgr mobMgr{ get; set; }
	[Inject(UnlockCat.CLASS)]
	public IUnlockablesMgr classMgr{ get; set; }
	[Inject(UnlockCat.MODULE)]
	public List<IUnlockablesMgr> moduleMgrs{ get; set; }
	[Inject(UnlockCat.PERK)]
	public IUnlockablesMgr perkMgr{ get; set; }
	[Inject(UnlockCat.TEXT)]
	public IUnlockablesMgr logMgr{ get; set; }
	[Inject(UnlockCat.DATA)]
	public IUnlockablesMgr dataMgr{ get; set; }
	[Inject(UnlockCat.CAMPAIGN)]
	public IUnlockablesMgr cmpMgr{ get; set; }

	Dictionary<UnlockCat, List<IUnlockable>> _locked = new Dictionary<UnlockCat, List<IUnlockable>>();
	Dictionary<UnlockCat, List<IUnlockable>> _unlocked = new Dictionary<UnlockCat, List<IUnlockable>>();
	/// <summary>
	/// Items that count as unlocked because their noLock flag is set, kept apart so KillUnlocker
	/// does not charge kills for them.
	/// </summary>
	Dictionary<UnlockCat, List<IUnlockable>> _baseUnlocked = new Dictionary<UnlockCat, List<IUnlockable>>();

	/// <summary>
	/// Same items as the flat caches, grouped by tier so tier-limited counts and picks need no
	/// scan.
	/// </summary>
	Dictionary<UnlockCat, Dictionary<int, List<IUnlockable>>> _lockedByTier = new Dictionary<UnlockCat, Dictionary<int, List<IUnlockable>>>();
	Dictionary<UnlockCat, Dictionary<int, List<IUnlockable>>> _unlockedByTier = new Dictionary<UnlockCat, Dictionary<int, List<IUnlockable>>>();
	Dictionary<UnlockCat, Dictionary<int, List<IUnlockable>>> _baseUnlockedByTier = new Dictionary<UnlockCat, Dictionary<int, List<IUnlockable>>>();

	IStatsMgr _statMgr;
	/// <summary>
	/// Resolved from the binder on first use rather than injected.
	/// </summary>
	IStatsMgr statMgr{
		get{
			if(_statMgr == null){
				_statMgr = injectionBinder.GetInstance<IStatsMgr>();
			}

			return _statMgr;
		}
	}

	UnlockData _data;
	/// <summary>
	/// Loaded from the service on first access. An empty dictionary is added for each category
	/// missing from the save, and the data is saved back only when something was added, so later
	/// code can index any category safely.
	/// </summary>
	UnlockData data{
		get{
			if(_data == null){
				_data = _service.GetUnlocks();
				bool save = false;
				foreach(UnlockCat cat in Enum.GetValues(typeof(UnlockCat))){
					if(!_data.unlocks.ContainsKey(cat)){
						save = true;
						_data.unlocks.Add(cat, new Dictionary<string, string>());
					}
				}

				if(save){
					_service.SetUnlocks(_data);
				}
			}

			return _data;
		}
	}

	[PostConstruct]
	public void Init(){
		foreach(UnlockCat cat in Enum.GetValues(typeof(UnlockCat))){
			_locked.Add(cat, new List<IUnlockable>());
			_unlocked.Add(cat, new List<IUnlockable>());
			_baseUnlocked.Add(cat, new List<IUnlockable>());

			_lockedByTier.Add(cat, new Dictionary<int, List<IUnlockable>>());
			_unlockedByTier.Add(cat, new Dictionary<int, List<IUnlockable>>());
			_baseUnlockedByTier.Add(cat, new Dictionary<int, List<IUnlockable>>());
		}

		CacheUnlockables(bpMgr, UnlockCat.BLUEPRINT);
		CacheUnlockables(mobMgr, UnlockCat.MOB);
		CacheUnlockables(perkMgr, UnlockCat.PERK);
		CacheUnlockables(logMgr, UnlockCat.TEXT);
		CacheUnlockables(classMgr, UnlockCat.CLASS);
		CacheUnlockables(dataMgr,UnlockCat.DATA);
		CacheUnlockables(cmpMgr, UnlockCat.CAMPAIGN);

		foreach(IUnlockablesMgr ium in moduleMgrs){
			// Module managers are forced through even when empty, so each one still triggers a
			// save.
			CacheUnlockables(ium, UnlockCat.MODULE, true);
		}

		allLists = new List<UnlockList>();
		levelLists = new List<UnlockList>();
		globalLists = new List<UnlockList>();

		allLists = JsonConvert.DeserializeFile<List<UnlockList>>(Resources.Load<TextAsset>(RESOURCES_PATH));

		// Splits the loaded lists by their level flag into level and global lists.
		foreach(UnlockList ul in allLists){
			if(ul.level){
				levelLists.Add(ul);
			} else {
				globalLists.Add(ul);
			}
		}
	}

	/// <summary>
	/// Sorts one manager's items into the caches. An item counts as unlocked when its guid is in
	/// the saved data or its noLock flag is set. noLock items are also recorded as base unlocks and
	/// written into the save data. The save data is persisted at the end of each call. Without
	/// force, a manager with no items is skipped entirely.
	/// </summary>
	void CacheUnlockables(IUnlockablesMgr ium, UnlockCat cat, bool force = false){
		Dictionary<string, string> dict = data.unlocks[cat];
		
		if(force || ium.unlockables.Count > 0){
			List<IUnlockable> lockedCache = null;
			if(!_locked.TryGetValue(cat, out lockedCache)){
				lockedCache = new List<IUnlockable>();
				_locked.Add(cat, lockedCache);
			}

			List<IUnlockable> unlockedCache = null;
			if(!_unlocked.TryGetValue(cat, out unlockedCache)){
				unlockedCache = new List<IUnlockable>();
				_unlocked.Add(cat, unlockedCache);
			}

			List<IUnlockable> bUnlock = _baseUnlocked[cat];

			foreach(IUnlockable iu in ium.unlockables){
				bool unlocked = dict.ContainsKey(iu.guid);
				bool animLock = iu.noLock;
				bool locked = unlocked || animLock;

				if(locked){
					unlockedCache.Add(iu);

					var uTieredCache = _unlockedByTier[cat];
					List<IUnlockable> tTieredCache = null;
					if(!uTieredCache.TryGetValue(iu.tier, out tTieredCache)){
						tTieredCache = new List<IUnlockable>{ iu };
						uTieredCache.Add(iu.tier, tTieredCache);
					} else {
						tTieredCache.Add(iu);
					}

					if(!unlocked){
						data.unlocks[cat].Add(iu.guid, iu.name);
					}
					if(animLock){
						bUnlock.Add(iu);

						var iTieredCache = _baseUnlockedByTier[cat];
						List<IUnlockable> minTieredCache = null;
						if(!iTieredCache.TryGetValue(iu.tier, out minTieredCache)){
							minTieredCache = new List<IUnlockable>{ iu };
							iTieredCache.Add(iu.tier, minTieredCache);
						} else {
							minTieredCache.Add(iu);
						}
					}

					// Written through the indexer under the item's own category, so an item
					// already saved is overwritten rather than added twice.
					data.unlocks[iu.unlockCat][iu.guid] = iu.name;
				} else {
					lockedCache.Add(iu);

					var tieredCache = _lockedByTier[cat];
					List<IUnlockable> minTieredCache = null;
					if(!tieredCache.TryGetValue(iu.tier, out minTieredCache)){
						minTieredCache = new List<IUnlockable>{ iu };
						tieredCache.Add(iu.tier, minTieredCache);
					} else {
						minTieredCache.Add(iu);
					}
				}
			}

			_locked[cat] = lockedCache;
			_unlocked[cat] = unlockedCache;
			_service.SetUnlocks(data);
		}
	}

	/// <summary>
	/// The total kill count serves as allKills. postKills is that total minus kills tagged with the
	/// CMP_FIRST mode. won is true once any run in the CMP_MAIN mode has been won. The unlock lists
	/// are evaluated first, then kill unlocks are appended.
	/// </summary>
	public List<IUnlockable> EvalGlobalUnlocks(){
		Dictionary<StatName, StatNameData> graph = statMgr.GetGlobalStats(PlayerID.ONE);

		int baseKills = (int)graph[StatName.KILLS].totals.total;
		int postKills = baseKills;
		StatData sd;
		if(graph[StatName.KILLS].cats[StatCat.MODE].tags.TryGetValue(GameMode.CMP_FIRST.ToString(), out sd)){
			postKills = baseKills - (int)sd.total;
		}

		var won = false;
		if(graph[StatName.RUNS_WON].cats[StatCat.MODE].tags.TryGetValue(GameMode.CMP_MAIN.ToString(), out sd)){
			won = (int)sd.total > 0;
		}

		var unlocks = EvalGlobalUnlocks(globalLists, statMgr.GetGlobalStats(PlayerID.ONE));
		unlocks.AddRange(new KillUnlocker().Evaluate(this, postKills, baseKills, won));

		return unlocks;
	}

	public List<IUnlockable> EvalLevelUnlocks(bool won){
		var unlocks = EvalGlobalUnlocks(levelLists, statMgr.GetLevelStats(PlayerID.ONE));

		// A tier-6 class is unlocked after a won level when global kills exceed 2000 and level
		// accuracy is below 25.
		if(won && statMgr.GetGlobalStats(StatName.KILLS, PlayerID.ONE).totals.total > 2000 && statMgr.GetLevelStats(StatName.ACCURACY, PlayerID.ONE).totals.total < 25){
			var iul = Unlock(UnlockCat.CLASS, 6, 6);

			if(iul != null){
				if(unlocks == null){
					unlocks = new List<IUnlockable>();
				}

				unlocks.Add(iul);
			}
		}

		return unlocks;
	}

	/// <summary>
	/// For each list whose rdx is set, specs already recorded in unlockListProgress are skipped.
	/// Each remaining spec whose conditions pass tries its categories in random order until one
	/// yields an unlock. A spec that fails, or finds nothing to unlock, ends a non-parallel list,
	/// so such lists unlock strictly in order. Once parallelUnlocked is false it stays false for
	/// the rest of the list.
	/// </summary>
	List<IUnlockable> EvalGlobalUnlocks(List<UnlockList> unlockLists, Dictionary<StatName, StatNameData> stats){
		List<IUnlockable> unlockedUnlockables = new List<IUnlockable>();

		foreach(UnlockList ul in unlockLists){
			if(!ul.rdx){
				continue;
			} else {
				if(!data.unlockListProgress.ContainsKey(ul.guid)){
					data.unlockListProgress.Add(ul.guid, new List<string>());
				}

				bool parallelUnlocked = true;
				foreach(UnlockList.UnlockSpec us in ul.unlocks){
					if(!data.unlockListProgress[ul.guid].Contains(us.guid)){
						if(us.Query(stats)){
							List<UnlockCat> cats = new List<UnlockCat>();
							foreach(UnlockCat c in us.cats){
								cats.Add(c);
							}

							while(true){
								if(cats.Count == 0){
									parallelUnlocked = false;
									break;
								}

								UnlockCat cat = cats[UnityEngine.Random.Range(0, cats.Count)];

								// A category with no locked items is dropped without calling
								// Unlock.
								if(_locked[cat].Count > 0){
									IUnlockable iul =  Unlock(cat, us.MinTier(cat), us.MaxTier(cat)); 
									if(iul != null){
										data.unlockListProgress[ul.guid].Add(us.guid);
										unlockedUnlockables.Add(iul);
										break;
									}
								}

								cats.Remove(cat);
							}
						} else {
							parallelUnlocked = false;
						}

						if(!parallelUnlocked && !ul.parallel){
							break;
						}
					}
				}
			}

		}

		// Each manager may also report its own extra unlocks from the same stats; they are
		// unlocked and added to the result whether or not Unlock reports a change.
		foreach(KeyValuePair<UnlockCat, List<IUnlockablesMgr>> kz in mgrs){
			int miscUnlocks = kz.Value.Count;

			for(int i = 0; i < miscUnlocks; ++i){
				ReadOnlyCollection<IUnlockable> iules = kz.Value[i].EvalMiscUnlocks(stats);

				if(iules != null){
					int count = iules.Count;
					for(int j = 0; j < count; ++j){
						Unlock(iules[j]);
						unlockedUnlockables.Add(iules[j]);
					}
				}

			}
		}

		// One save covers the progress entries added above.
		_service.SetUnlocks(data);

		return unlockedUnlockables;
	}

	public ReadOnlyCollection<IUnlockable> GetUnlocked(UnlockCat cat){
		// Modules are split over several managers, so the caller must name a module type instead.
		if(cat == UnlockCat.MODULE){
			throw new ArgumentException("MODULE unlocks must use GetUnlocked(ModuleType)!");
		}

		List<IUnlockablesMgr> l;
		if(!mgrs.TryGetValue(cat, out l) || l.Count == 0){
			throw new ArgumentOutOfRangeException("UnlockCat " + cat + " not found!");
		}

		var um = l[0];
		return GetUnlocked(cat, um);
	}

	public ReadOnlyCollection<IUnlockable> GetUnlocked(ModuleType modType){
		foreach(var um in mgrs[UnlockCat.MODULE]){
			if((um as IModuleManager).moduleType == modType){
				return GetUnlocked(UnlockCat.MODULE, um); 
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the manager's items whose guids are in the saved data, in the manager's own order;
	/// null if the category has no saved dictionary.
	/// </summary>
	ReadOnlyCollection<IUnlockable> GetUnlocked(UnlockCat cat, IUnlockablesMgr um){
		var ret = new List<IUnlockable>();

		Dictionary<string, string> dict = null;
		if(data.unlocks.TryGetValue(cat, out dict)){
			foreach(IUnlockable iu in um.unlockables){
				if(dict.ContainsKey(iu.guid)){
					ret.Add(iu);
				}
			}

			return ret.AsReadOnly();
		}

		return null;
	}

	/// <summary>
	/// Records the item in the save data, moves it from the locked caches to the unlocked ones and
	/// persists right away. Returns false with no change when its guid is already saved.
	/// </summary>
	public bool Unlock(IUnlockable iul){
		if(!IsUnlocked(iul.unlockCat, iul.guid)){
			data.unlocks[iul.unlockCat].Add(iul.guid, iul.name);

			_locked[iul.unlockCat].Remove(iul);
			_unlocked[iul.unlockCat].Add(iul);
			_lockedByTier[iul.unlockCat][iul.tier].Remove(iul);

			List<IUnlockable> cache = null;
			if(_unlockedByTier[iul.unlockCat].TryGetValue(iul.tier, out cache)){
				cache.Add(iul);
			} else {
				_unlockedByTier[iul.unlockCat].Add(iul.tier, new List<IUnlockable>{ iul });
			}

			_service.SetUnlocks(data);
			return true;
		}

		return false;
	}

	public bool IsUnlocked(UnlockCat cat, string guid){
		return data.unlocks[cat].ContainsKey(guid);
	}

	public bool IsDropUnlocked(string dropName){
		// Matches by stored name rather than guid among module unlocks.
		return data.unlocks[UnlockCat.MODULE].ContainsValue(dropName);
	}

	public bool IsAvailable(UnlockCat cat, string guid){
		return true;
	}

	public bool IsAvailable(IUnlockable iul){
		return true;
	}

	/// <summary>
	/// Picks random untried indices in the locked list until one lies within the tier range and
	/// unlocks, returning it. A negative maxTier removes the upper bound. Returns null once every
	/// index has been tried, or at once when the list is empty. IsAvailable returns true for every
	/// item, so only the tier range and Unlock's result filter the picks.
	/// </summary>
	IUnlockable Unlock(UnlockCat cat, int minTier = 0, int maxTier = MAX_UNLOCK_TIER){
		List<IUnlockable> unlockables = _locked[cat];
		List<int> ignored = new List<int>();

		while(true){
			if(ignored.Count == unlockables.Count){
				return null;
			}

			int rand = -1;
			// Redraws until it hits an index not yet tried.
			do{
				rand = UnityEngine.Random.Range(0, unlockables.Count);
			}while(ignored.Contains(rand));

			if(unlockables[rand].tier >= minTier && (unlockables[rand].tier <= maxTier || maxTier < 0) && IsAvailable(unlockables[rand])){
				var ret = unlockables[rand];
				if(Unlock(ret)){
					return ret;
				}
			}

			ignored.Add(rand);
		}
	}
}
