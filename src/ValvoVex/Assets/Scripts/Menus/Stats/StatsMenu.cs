/*
 * Shows lifetime statistics for PlayerID.ONE, read from an injected stats manager, across tabbed
 * screens. Start builds the tab buttons and each screen's filter buttons through the SubmenuBase
 * helpers. It then fills six overview gauges from global totals, marks the layouts for rebuild and
 * switches to the overview tab. The state property shows one screen at a time and clears its plot.
 * Filter buttons call Plot or PlotAccuracy, which turn per-tag totals into UIPlot bars, or show
 * the no-data message when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatsMenu : SubmenuBase
{
	/// <summary>
	/// NONE is the default value of _state, so the first assignment of OVERVIEW in Start passes the
	/// setter's equality check and actually shows a screen.
	/// </summary>
	private enum StatTab { NONE, OVERVIEW, WEAPONS, ENEMIES, MODULES, AMMO }

	#region const
	/// <summary>
	/// Localization keys under the MENU_STATS object. The menu title takes one composite-key field
	/// for the section name. The plot title takes two: the category and the stat.
	/// </summary>
	private const string _kMenuTitle = "menu_filter_title";
	private const string _kPickups   = "pickups";
	private const string _kCrafted   = "crafted";
	private const string _kPlotTitle = "plot_filter_title";
	#endregion

	#region Selectables

	[SerializeField]
	private Transform _tabsParent;
	/// <summary>
	/// Filled on first access by the screens getter, not at construction.
	/// </summary>
	private Dictionary<StatTab, GameObject> _screens;
	private StatTab _state;

	private MenuButtonElement _tabOverview;
	private MenuButtonElement _tabWeapons;
	private MenuButtonElement _tabEnemies;
	private MenuButtonElement _tabModules;
	private MenuButtonElement _tabAmmo;

	[SerializeField]
	private GameObject _screenOverview;
	[SerializeField]
	private GameObject _screenWeapons;
	[SerializeField]
	private Transform _menuWeapons;

	[SerializeField]
	private GameObject _screenEnemies;
	[SerializeField]
	private Transform _menuEnemies;

	[SerializeField]
	private GameObject _screenModules;
	[SerializeField]
	private Transform _menuModules;

	[SerializeField]
	private GameObject _screenAmmo;

	[SerializeField]
	private GameObject _noDataMessage;

	[SerializeField, Header("Overview")]
	private HUDElement _ovRuns;
	[SerializeField]
	private HUDElement _ovKD;
	[SerializeField]
	private HUDElement _ovDmg;
	[SerializeField]
	private HUDElement _ovAcc;
	[SerializeField]
	private HUDElement _ovNanites;
	[SerializeField]
	private HUDElement _ovCrafting;
	#endregion

	#region Injections
	[Inject]
	public IStatsMgr _stats { get; set; }

	#endregion

	#region Publics
	#endregion

	#region Internals

	/// <summary>
	/// Used by the base class to build menuName; Start uses the same object for its own keys.
	/// </summary>
	protected override string kObj { get { return LangObjs.MENU_STATS; } }
	private string _kStats { get { return LangObjs.STATS; } }

	/// <summary>
	/// The base PostLayout casts these to RectTransform once and caches the result, so changing
	/// this list has no effect after the first PostLayout call.
	/// </summary>
	protected override Transform[] layoutsToRebuild {
		get {
			return new Transform[]
			{
				_tabsParent,
				_menuWeapons,
				_menuEnemies,
				_menuModules,
			};
		}
	}

	/// <summary>
	/// Maps five tabs to their screens. NONE has no entry, so assigning state = NONE would throw at
	/// screens[_state].
	/// </summary>
	private Dictionary<StatTab, GameObject> screens {
		get {
			if (_screens == null) {
				_screens = new Dictionary<StatTab, GameObject>() {
					{ StatTab.OVERVIEW, _screenOverview },
					{ StatTab.WEAPONS, _screenWeapons },
					{ StatTab.ENEMIES, _screenEnemies },
					{ StatTab.MODULES, _screenModules },
					{ StatTab.AMMO, _screenAmmo },
				};
			}
			return _screens;
		}
	}

	private StatTab state {
		get { return _state; }
		set {
			// Re-selecting the current tab does nothing, so the plot already drawn on that screen
			// is kept.
			if (value == _state)
				return;

			_state = value;

			// Hides every other screen that is currently active, leaving only the selected one
			// visible.
			foreach (var kvp in screens) {
				if (kvp.Key != _state && kvp.Value.activeSelf)
					kvp.Value.SetActive(false);
			}
			// A previous Plot call may have left the no-data message showing, so it is cleared on
			// every tab change.
			_noDataMessage.SetActive(false);
			screens[_state].SetActive(true);
			// The newly shown screen starts with an empty plot until one of its filter buttons is
			// pressed.
			var plot = screens[_state].GetComponentInChildren<UIPlot>();
			if (plot)
				plot.Reset();
		}
	}

	/// <summary>
	/// base.Start throws unless SetupPlayerID was called first. It only wires UIInteractables that
	/// already exist; buttons created below get their click and hover actions from SetupButton
	/// instead. The tab is set last, after every screen has been populated.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		var self = LangObjs.MENU_STATS;

		// TABS
		SetupButton(style.btn,
								UI_TabOverview,
								_tabsParent,
								self,
								StatTab.OVERVIEW.ToString());

		// Tab labels reuse the StatCat names as keys under MENU_STATS, the same keys the section
		// headers and plot titles build with ToCompKey.
		SetupButton(style.btn,
								UI_TabWeapons,
								_tabsParent,
								self,
								StatCat.WEAPON.ToString());

		SetupButton(style.btn,
								UI_TabEnemies,
								_tabsParent,
								self,
								StatCat.ENEMY.ToString());

		SetupButton(style.btn,
								UI_TabModules,
								_tabsParent,
								self,
								StatCat.MODULE.ToString());

		// WEAPONS
		SetupLabel(style.labelHeader,
				   _menuWeapons,
				   self,
				   _kMenuTitle,
				   new string[] { LangText.ToCompKey(self, StatCat.WEAPON.ToString()) });

		// Stat buttons take their text from the STATS object by stat name, while the pickup and
		// crafted buttons use keys under MENU_STATS.
		SetupButton(style.btn,
								UI_W_Kills,
								_menuWeapons,
								_kStats,
								StatName.KILLS.ToString());

		SetupButton(style.btn,
								UI_W_Dmg,
								_menuWeapons,
								_kStats,
								StatName.DMG_DONE.ToString());

		SetupButton(style.btn,
								UI_W_Shots,
								_menuWeapons,
								_kStats,
								StatName.SHOTS_FIRED.ToString());

		SetupButton(style.btn,
								UI_W_Accuracy,
								_menuWeapons,
								_kStats,
								StatName.ACCURACY.ToString());

		SetupButton(style.btn,
								UI_W_Pickup,
								_menuWeapons,
								self,
								_kPickups);

		SetupButton(style.btn,
								UI_W_Crafted,
								_menuWeapons,
								self,
								_kCrafted);

		// ENEMIES
		SetupLabel(style.labelHeader,
				   _menuEnemies,
				   self,
				   _kMenuTitle,
				   new string[] { LangText.ToCompKey(self, StatCat.ENEMY.ToString()) });

		SetupButton(style.btn,
								UI_E_Kills,
								_menuEnemies,
								_kStats,
								StatName.KILLS.ToString());

		SetupButton(style.btn,
								UI_E_Deaths,
								_menuEnemies,
								_kStats,
								StatName.DEATHS.ToString());

		SetupButton(style.btn,
								UI_E_DmgDone,
								_menuEnemies,
								_kStats,
								StatName.DMG_DONE.ToString());

		SetupButton(style.btn,
								UI_E_DmgTaken,
								_menuEnemies,
								_kStats,
								StatName.DMG_TAKEN.ToString());

		// MODULES
		SetupLabel(style.labelHeader,
				   _menuModules,
				   self,
				   _kMenuTitle,
				   new string[] { LangText.ToCompKey(self, ModuleType.ENGINE.ToString()) });

		// The modules screen has two sections, engines then hulls, each with a pickups and a
		// crafted button.
		SetupButton(style.btn,
								UI_M_E_Pickups,
								_menuModules,
								self,
								_kPickups);

		SetupButton(style.btn,
								UI_M_E_Crafted,
								_menuModules,
								self,
								_kCrafted);

		SetupLabel(style.labelHeader,
				   _menuModules,
				   self,
				   _kMenuTitle,
				   new string[] { LangText.ToCompKey(self, ModuleType.HULL.ToString()) });

		SetupButton(style.btn,
								UI_M_H_Pickups,
								_menuModules,
								self,
								_kPickups);

		SetupButton(style.btn,
								UI_M_H_Crafted,
								_menuModules,
								self,
								_kCrafted);

		// OVERVIEW
		var totWins = _stats.GetGlobalTotals(StatName.RUNS_WON, PlayerID.ONE).total;
		var totLoss = _stats.GetGlobalTotals(StatName.RUNS_LOST, PlayerID.ONE).total;
		_ovRuns.SetLabel(self, "ov_runs", new string[] { totWins.ToString(), totLoss.ToString() });
		_ovRuns.val = totWins;
		_ovRuns.max = totWins + totLoss;
		_ovRuns.note = string.Empty;

		var totKill = _stats.GetGlobalTotals(StatName.KILLS, PlayerID.ONE).total;
		var totDeat = _stats.GetGlobalTotals(StatName.DEATHS, PlayerID.ONE).total;
		_ovKD.SetLabel(self, "ov_kd", new string[] { totKill.ToString(), totDeat.ToString() });
		_ovKD.val = totKill;
		_ovKD.max = totKill + totDeat;
		// The ratio note is written only when there are deaths, to avoid dividing by zero. For
		// example, 30 kills and 10 deaths gives "3 : 1".
		if (totDeat != 0) {
			_ovKD.note = Mathf.RoundToInt(totKill / totDeat).ToString() + " : 1";
		}
		else {
			_ovKD.note = string.Empty;
		}

		var totDmgDone = _stats.GetGlobalTotals(StatName.DMG_DONE, PlayerID.ONE).total;
		var totDmgTaken = _stats.GetGlobalTotals(StatName.DMG_TAKEN, PlayerID.ONE).total;
		// Damage is rounded to whole numbers only for the label text; val and max keep the raw
		// totals.
		_ovDmg.SetLabel(self, "ov_dmg", new string[] { Mathf.RoundToInt(totDmgDone).ToString(), Mathf.RoundToInt(totDmgTaken).ToString() });
		_ovDmg.val = totDmgDone;
		_ovDmg.max = totDmgDone + totDmgTaken;
		if (totDmgTaken != 0) {
			_ovDmg.note = Mathf.RoundToInt(totDmgDone / totDmgTaken).ToString() + " : 1";
		}
		else {
			_ovDmg.note = string.Empty;
		}

		var totShotsFired = _stats.GetGlobalTotals(StatName.ROUNDS_FIRED, PlayerID.ONE).total;
		var totShotsHit = _stats.GetGlobalTotals(StatName.ROUNDS_HIT, PlayerID.ONE).total;
		// The label receives fired first, then hit, while the bar uses hit as val and fired as
		// max.
		_ovAcc.SetLabel(self, "ov_acc", new string[] { totShotsFired.ToString(), totShotsHit.ToString() });
		_ovAcc.val = totShotsHit;
		_ovAcc.max = totShotsFired;
		if (totShotsFired != 0) {
			// The 100f factor makes the division floating point. For example, 45 hits from 60
			// rounds gives "75%".
			_ovAcc.note = Mathf.RoundToInt(100f * totShotsHit / totShotsFired).ToString() + "%";
		}
		else {
			_ovAcc.note = string.Empty;
		}

		var totNnGained = _stats.GetGlobalTotals(StatName.NANITES_GAINED, PlayerID.ONE).total;
		var totNnUsed = _stats.GetGlobalTotals(StatName.NANITES_USED, PlayerID.ONE).total;
		_ovNanites.SetLabel(self, "ov_nanites", new string[] { totNnGained.ToString(), totNnUsed.ToString() });
		// Nanites gauge shows the share of gained nanites that were spent. For example, 30 used of
		// 120 gained gives "25%".
		_ovNanites.val = totNnUsed;
		_ovNanites.max = totNnGained;
		if (totNnGained != 0) {
			_ovNanites.note = Mathf.RoundToInt(100f * totNnUsed / totNnGained).ToString() + "%";
		}
		else {
			_ovNanites.note = string.Empty;
		}

		var totModsCrafted = _stats.GetGlobalTotals(StatName.MODULES_CRAFTED, PlayerID.ONE).total;
		var totModsCraftedRares = _stats.GetGlobalTotals(StatName.MODULES_CRAFTED_T2, PlayerID.ONE).total;
		var totModsCraftedTops = _stats.GetGlobalTotals(StatName.MODULES_CRAFTED_T3, PlayerID.ONE).total;
		_ovCrafting.SetLabel(self, "ov_crafting", new string[] { totModsCrafted.ToString(), totModsCraftedRares.ToString(), totModsCraftedTops.ToString() });
		// Crafting gauge: val is tier-2 crafts out of all crafts. The note compares tier-2 to
		// tier-3 counts, for example 12 to 4 gives "3 : 1", and is written only when tier-3 is
		// nonzero.
		_ovCrafting.val = totModsCraftedRares;
		_ovCrafting.max = totModsCrafted;
		if (totModsCraftedTops != 0) {
			_ovCrafting.note = Mathf.RoundToInt(totModsCraftedRares / totModsCraftedTops).ToString() + " : 1";
		}
		else {
			_ovCrafting.note = string.Empty;
		}

		// Called after every element is instantiated, so each layout is marked for rebuild once
		// with all its children in place.
		PostLayout();
		state = StatTab.OVERVIEW;
	}

	/// <summary>
	/// Builds the title from the category and the first stat name, so n must hold at least one
	/// element or n[0] throws.
	/// </summary>
	private void Plot(GameObject screen, StatCat c, params StatName[] n)
	{
		var title = new LangKeyData(
			LangObjs.MENU_STATS,
			_kPlotTitle,
			LangText.ToCompKey(LangObjs.MENU_STATS, c.ToString()),
			LangText.ToCompKey(LangObjs.STATS, n[0].ToString()));
		Plot(screen, c, title, n);
	}

	private void Plot(GameObject screen, StatCat c, LangKeyData label, params StatName[] n)
	{
		// Screens without a UIPlot return here without touching the no-data message.
		var plot = screen.GetComponentInChildren<UIPlot>();
		if (!plot)
			return;

		plot.SetLabel(label);

		var data = new Dictionary<string, StatData>();
		var plots = new List<UIPlot.UIPlotData>();
		// Merges tags across all the given stat names. The first time a tag appears, it seeds a
		// new StatData; later occurrences are combined into it with StatData.Add, giving one bar
		// per tag.
		foreach (var nme in n) {
			var sd = _stats.GetGlobalStats(nme, PlayerID.ONE);
			StatCatData scd;
			// A stat with no entry for this category contributes nothing.
			if (sd.cats.TryGetValue(c, out scd)) {
				foreach (var kvp in scd.tags) {
					if (!data.ContainsKey(kvp.Key)) {
						data.Add(kvp.Key, new StatData(kvp.Value));
					}
					else {
						data[kvp.Key].Add(kvp.Value);
					}
				}
			}
		}
		// When no tags were found, the message is shown and the plot reset, so bars from an
		// earlier filter do not linger.
		if (data.Count == 0) {
			SetNoData(true, plot);
			return;
		}
		SetNoData(false);

		foreach (var kvp in data) {
			var p = new UIPlot.UIPlotData();
			// Each bar is labelled with its tag key and valued at the merged total.
			p.label = new LangKeyData(kvp.Key);
			p.value = kvp.Value.total;
			plots.Add(p);
		}
		plot.Plot(label, plots);
	}

	/// <summary>
	/// Plots a per-weapon hit percentage from the ROUNDS_FIRED and ROUNDS_HIT stats in the WEAPON
	/// category.
	/// </summary>
	private void PlotAccuracy(GameObject screen)
	{
		var plot = screen.GetComponentInChildren<UIPlot>();
		if (!plot)
			return;

		var scream = new LangKeyData(
			LangObjs.MENU_STATS,
			_kPlotTitle,
			LangText.ToCompKey(LangObjs.MENU_STATS, StatCat.WEAPON.ToString()),
			LangText.ToCompKey(LangObjs.STATS, StatName.ACCURACY.ToString()));
		plot.SetLabel(scream);

		var plots = new List<UIPlot.UIPlotData>();
		var fired = _stats.GetGlobalStats(StatName.ROUNDS_FIRED, PlayerID.ONE);
		var hit = _stats.GetGlobalStats(StatName.ROUNDS_HIT, PlayerID.ONE);

		StatCatData weaponsFired, weaponsHit;
		// Both stats must have WEAPON data, or the no-data message is shown.
		if (!fired.cats.TryGetValue(StatCat.WEAPON, out weaponsFired) ||
			!hit.cats.TryGetValue(StatCat.WEAPON, out weaponsHit)) {
			SetNoData(true, plot);
			return;
		}

		// Only tags present in both fired and hit get a bar, so a weapon that never hit is left
		// out rather than shown at zero.
		foreach (var firedTag in weaponsFired.tags) {
			StatData hitTag;
			if (weaponsHit.tags.TryGetValue(firedTag.Key, out hitTag)) {
				var p = new UIPlot.UIPlotData();
				p.label = new LangKeyData(firedTag.Key);
				p.value = 100f * (hitTag.total / firedTag.Value.total);
				plots.Add(p);
			}
		}

		if (plots.Count == 0) {
			SetNoData(true, plot);
			return;
		}
		SetNoData(false);
		plot.Plot(scream, plots);
	}

	/// <summary>
	/// The plot is reset only when the message is shown. Hiding the message leaves the plot alone,
	/// so callers omit it.
	/// </summary>
	private void SetNoData(bool noData, UIPlot plot = null)
	{
		_noDataMessage.SetActive(noData);
		if (noData && plot != null)
			plot.Reset();
	}

	#endregion

	#region UI

	/// <summary>
	/// Each tab button routes through the state setter, which swaps screens and clears the plot.
	/// </summary>
	private void UI_TabOverview() { state = StatTab.OVERVIEW; }
	private void UI_TabWeapons() { state = StatTab.WEAPONS; }
	private void UI_TabEnemies() { state = StatTab.ENEMIES; }
	private void UI_TabModules() { state = StatTab.MODULES; }
	private void UI_TabAmmo() { state = StatTab.AMMO; }

	private void UI_W_Kills() { Plot(_screenWeapons, StatCat.WEAPON, StatName.KILLS); }
	private void UI_W_Dmg() { Plot(_screenWeapons, StatCat.WEAPON, StatName.DMG_DONE); }
	private void UI_W_Shots() { Plot(_screenWeapons, StatCat.WEAPON, StatName.SHOTS_FIRED); }
	private void UI_W_Accuracy() { PlotAccuracy(_screenWeapons); }
	/// <summary>
	/// Weapon pickups are read from the MODULE category and combine primaries with secondaries into
	/// one chart. The custom title is needed because the pickups key lives under MENU_STATS, not
	/// under STATS as in the one-stat overload.
	/// </summary>
	private void UI_W_Pickup()
	{
		var scream = new LangKeyData(
			LangObjs.MENU_STATS,
			_kPlotTitle,
			LangText.ToCompKey(LangObjs.MENU_STATS, StatCat.WEAPON.ToString()),
			LangText.ToCompKey(LangObjs.MENU_STATS, _kPickups));
		Plot(_screenWeapons, StatCat.MODULE, scream, StatName.PRIMARIES_GAINED, StatName.SECONDARIES_GAINED);
	}
	private void UI_W_Crafted()
	{
		var scream = new LangKeyData(
			LangObjs.MENU_STATS,
			_kPlotTitle,
			LangText.ToCompKey(LangObjs.MENU_STATS, StatCat.WEAPON.ToString()),
			LangText.ToCompKey(LangObjs.MENU_STATS, _kCrafted));
		Plot(_screenWeapons, StatCat.MODULE, scream, StatName.PRIMARIES_CRAFTED, StatName.SECONDARIES_CRAFTED);
	}

	private void UI_E_Kills() { Plot(_screenEnemies, StatCat.ENEMY, StatName.KILLS); }
	private void UI_E_Deaths() { Plot(_screenEnemies, StatCat.ENEMY, StatName.DEATHS); }
	private void UI_E_DmgDone() { Plot(_screenEnemies, StatCat.ENEMY, StatName.DMG_DONE); }
	private void UI_E_DmgTaken() { Plot(_screenEnemies, StatCat.ENEMY, StatName.DMG_TAKEN); }

	/// <summary>
	/// Same pattern as the weapon pickups: a custom title over a single MODULE-category stat.
	/// </summary>
	private void UI_M_E_Pickups()
	{
		var scream = new LangKeyData(
			LangObjs.MENU_STATS,
			_kPlotTitle,
			LangText.ToCompKey(LangObjs.MENU_STATS, ModuleType.ENGINE.ToString()),
			LangText.ToCompKey(LangObjs.MENU_STATS, _kPickups));
		Plot(_screenModules, StatCat.MODULE, scream, StatName.ENGINES_GAINED);
	}
	private void UI_M_E_Crafted()
	{
		var scream = new LangKeyData(
			LangObjs.MENU_STATS,
			_kPlotTitle,
			LangText.ToCompKey(LangObjs.MENU_STATS, ModuleType.ENGINE.ToString()),
			LangText.ToCompKey(LangObjs.MENU_STATS, _kCrafted));
		Plot(_screenModules, StatCat.MODULE, scream, StatName.ENGINES_CRAFTED);
	}
	private void UI_M_H_Pickups()
	{
		var scream = new LangKeyData(
			LangObjs.MENU_STATS,
			_kPlotTitle,
			LangText.ToCompKey(LangObjs.MENU_STATS, ModuleType.HULL.ToString()),
			LangText.ToCompKey(LangObjs.MENU_STATS, _kPickups));
		Plot(_screenModules, StatCat.MODULE, scream, StatName.HULLS_GAINED);
	}
	private void UI_M_H_Crafted()
	{
		var scream = new LangKeyData(
			LangObjs.MENU_STATS,
			_kPlotTitle,
			LangText.ToCompKey(LangObjs.MENU_STATS, ModuleType.HULL.ToString()),
			LangText.ToCompKey(LangObjs.MENU_STATS, _kCrafted));
		Plot(_screenModules, StatCat.MODULE, scream, StatName.HULLS_CRAFTED);
	}

	#endregion
}
