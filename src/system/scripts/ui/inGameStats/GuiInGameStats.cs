/*
 * Fills an end-of-level or end-of-run statistics screen for playerID from the injected IStatsMgr,
 * using level-scope or run-scope data. Each setup method spawns one StatTile per figure under
 * _statTilesParent, finds the top enemy and the top weapon by scanning category tags, and computes
 * accuracy from rounds hit over rounds fired. The setup call also stores _closeOnDone, which later
 * decides whether UI_Done closes the screen or only runs PostClose. The win and lose button groups
 * are toggled as opposites, so exactly one of them is shown.
 */
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.EventSystems;

public class GuiInGameStats : GuiBase, IGuiInGameStats {
	[SerializeField] private LangText _title;
	[SerializeField] private LangText _killer;
	[SerializeField] private StatTile _statTilePrefab;
	[SerializeField] private Transform _statTilesParent;
	[SerializeField] private GameObject _buttonsOnWinLevel;
	[SerializeField] private GameObject _buttonsOnLoseLevel;

	/// <summary>
	/// Overwritten by each setup call, whose defaults differ: false for level stats and true for
	/// run stats.
	/// </summary>
	protected bool _closeOnDone = true;

	private string kObj {
		get { return LangObjs.STATS; }
	}
	private string kMenuObj {
		get { return LangObjs.MENU_STATS; }
	}

	[Inject]
	public IStatsMgr _statsMgr { get; set; }

	[Inject]
	public ILevelMgr _levelMgr { get; set; }

	[Inject]
	public QuitToMenuSignal _quitToMenu { get; set; }

	protected override bool _switchable { get { return true; } }

	public void SetupLevelStats(IPlayer_Mediator player, bool closeOnDone = false, bool won = false) {
		_closeOnDone = closeOnDone;
		_title.Set(kMenuObj, "win_level_title");

		CreateStatTile(Tools.ToString(StatName.KILLS),
			_statsMgr.GetLevelStats(StatName.KILLS, playerID).totals.total);

		// The strict > means the first tag to reach the highest total wins a tie. If no tag is
		// above 0, the tile shows 0 with an empty name field.
		string bestMob = string.Empty;
		float bestMobs = 0.0f;
		foreach (var e in _statsMgr.GetLevelStats(StatName.KILLS, playerID).cats[StatCat.ENEMY].tags) {
			if (e.Value.total > bestMobs) {
				bestMobs = e.Value.total;
				bestMob = e.Key;
			}
		}	
		CreateStatTile("MOST_KILLED_MOB", bestMobs, null, new string[] {bestMob},
			kObj, Tools.ToString(StatName.KILLS));

		CreateStatTile(Tools.ToString(StatName.DMG_DONE),
			_statsMgr.GetLevelStats(StatName.DMG_DONE, playerID).totals.total);

		string bestWep = string.Empty;
		float bestWeps = 0.0f;
		foreach (var w in _statsMgr.GetLevelStats(StatName.DMG_DONE, playerID).cats[StatCat.WEAPON].tags) {
			if (w.Value.total > bestWeps) {
				bestWeps = w.Value.total;
				bestWep = w.Key;
			}
		}	
		CreateStatTile("MOST_DAMAGING_WEAPON", bestWeps, null, new string[] {bestWep},
			kObj, Tools.ToString(StatName.DMG_DONE));

		CreateStatTile(Tools.ToString(StatName.DMG_TAKEN),
			_statsMgr.GetLevelStats(StatName.DMG_TAKEN, playerID).totals.total);

		CreateStatTile(Tools.ToString(StatName.NANITES_GAINED),
			_statsMgr.GetLevelStats(StatName.NANITES_GAINED, playerID).totals.total);

		CreateStatTile(Tools.ToString(StatName.ROUNDS_FIRED),
			_statsMgr.GetLevelStats(StatName.ROUNDS_FIRED, playerID).totals.total);

		float fired = _statsMgr.GetLevelStats(StatName.ROUNDS_FIRED, playerID).totals.total;
		float hit = _statsMgr.GetLevelStats(StatName.ROUNDS_HIT, playerID).totals.total;
		// Fired rounds of 0 gives 0 rather than a division by zero. For example, 30 hits out of
		// 120 fired gives 25, which the "{0}%" format shows as 25%.
		float acc = fired != 0.0f ? (hit / fired) * 100.0f : 0.0f;

		CreateStatTile("ACCURACY", acc, "{0}%");

		// The level-win buttons appear only when won is true and the level manager's endLevel is
		// false; every other case shows the lose-level buttons.
		bool winGame = won && !_levelMgr.endLevel;

		_buttonsOnWinLevel.SetActive(winGame);
		_buttonsOnLoseLevel.SetActive(!winGame);
	}

	public void SetupRunStats(IPlayer_Mediator player, EndGameMode mode, bool closeOnDone = true, DamageEvent killData = null) {
		_closeOnDone = closeOnDone;

		// Modes other than LOSS and WIN leave the title text as it was.
		switch (mode) {
		case EndGameMode.LOSS:
			_title.Set(kMenuObj, "lose_run_title");
			if (killData != null) {
				// When the damager and the damaged player are the same, the localized "you" key
				// replaces a name.
				if (killData.damagerPlayer == killData.damagedPlayer) {
					_killer.Set(kMenuObj, "killed_by", new string[] { LangText.ToCompKey(kMenuObj, "you") });
				}
				else {
					_killer.Set(kMenuObj, "killed_by", new string[] { killData.damagerName });
				}
			}
			break;
		case EndGameMode.WIN:
			_title.Set(kMenuObj, "win_run_title");
			break;
		}

		CreateStatTile(Tools.ToString(StatName.KILLS),
			_statsMgr.GetRunStats(StatName.KILLS, playerID).totals.total);

		string bestMob = string.Empty;
		float bestMobs = 0.0f;
		foreach (var e in _statsMgr.GetRunStats(StatName.KILLS, playerID).cats[StatCat.ENEMY].tags) {
			if (e.Value.total > bestMobs) {
				bestMobs = e.Value.total;
				bestMob = e.Key;
			}
		}	
		CreateStatTile("MOST_KILLED_MOB", bestMobs, null, new string[] {bestMob},
			kObj, Tools.ToString(StatName.KILLS));

		CreateStatTile(Tools.ToString(StatName.DMG_DONE),
			_statsMgr.GetRunStats(StatName.DMG_DONE, playerID).totals.total);

		string bestWep = string.Empty;
		float bestWeps = 0.0f;
		foreach (var w in _statsMgr.GetRunStats(StatName.DMG_DONE, playerID).cats[StatCat.WEAPON].tags) {
			if (w.Value.total > bestWeps) {
				bestWeps = w.Value.total;
				bestWep = w.Key;
			}
		}	
		CreateStatTile("MOST_DAMAGING_WEAPON", bestWeps, null, new string[] {bestWep},
			kObj, Tools.ToString(StatName.DMG_DONE));

		CreateStatTile(Tools.ToString(StatName.DMG_TAKEN),
			_statsMgr.GetRunStats(StatName.DMG_TAKEN, playerID).totals.total);

		CreateStatTile(Tools.ToString(StatName.NANITES_GAINED),
			_statsMgr.GetRunStats(StatName.NANITES_GAINED, playerID).totals.total);

		CreateStatTile(Tools.ToString(StatName.ROUNDS_FIRED),
			_statsMgr.GetRunStats(StatName.ROUNDS_FIRED, playerID).totals.total);

		float fired2 = _statsMgr.GetRunStats(StatName.ROUNDS_FIRED, playerID).totals.total;
		float hit2 = _statsMgr.GetRunStats(StatName.ROUNDS_HIT, playerID).totals.total;
		float acc2 = fired2 != 0.0f ? (hit2 / fired2) * 100.0f : 0.0f;

		CreateStatTile("ACCURACY", acc2, "{0}%");

		// Run results always show the lose-level button group, whatever the mode.
		_buttonsOnWinLevel.SetActive(false);
		_buttonsOnLoseLevel.SetActive(true);
	}

	/// <summary>
	/// Only currently active UIInteractables are found, because GetComponentsInChildren is called
	/// without includeInactive.
	/// </summary>
	public void OnMenuSwitched(bool menuOpen) {
		if (menuOpen) {
			foreach(var i in GetComponentsInChildren<UIInteractable>()) {
				i.interactable = false;
			}
		}
		else {
			foreach(var i in GetComponentsInChildren<UIInteractable>()) {
				i.interactable = true;
			}
		}
	}

	public void UI_Done() {
		if (_closeOnDone) {
			Close();
		}
		else {
			PostClose();
		}
	}

	public void UI_Save() {
		_quitToMenu.Dispatch(false);
	}

	private void CreateStatTile(string kName, float stat,
	string sFmt = null, string[] fields = null,
	string subObj = null, string subName = null) {
		// Each tile is added as the last child of _statTilesParent, so the call order sets the
		// tile order. Passing false keeps the prefab's local layout values.
		var stat_obj = GameObject.Instantiate(_statTilePrefab);
		stat_obj.transform.SetParent(_statTilesParent, false);
		stat_obj.Set(kObj, kName, stat, sFmt, fields, subObj, subName);
	}
}
