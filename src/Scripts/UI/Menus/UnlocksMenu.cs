/*
 * Builds the unlocks screen: a row of main tabs (campaign, blueprint, nanocart, class) that each
 * show one screen, plus a second row of blueprint subtabs that each show one module-type screen.
 * Start reads campaign unlocks and run-won stats once to light up medals, creates every tab
 * button, and opens the campaign tab. Each tile grid is filled lazily the first time its tab or
 * subtab is opened, and a cache flag per tab stops it being filled again. The unlockable lists
 * come from the injected managers; they are read on first use and kept for the life of the menu.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Events;

public class UnlocksMenu : SubmenuBase {

  #region Enums

  /// <summary>
  /// NONE is the default value of _state and means no screen is shown, so the first real SetState
  /// always passes the setter's equality check.
  /// </summary>
  private enum UnlocksTab {
    NONE,
    BLUEPRINT,
    NANOCART,
    PICOCART,
    CLASS,
    CMP
  }



  #endregion // Enums

  #region Injection

  [Inject]
  public IUnlockMgr _uMgr { get; set; }

  [Inject(UnlockCat.BLUEPRINT)]
  public IUnlockablesMgr _bpMgr { get; set; }

  [Inject(UnlockCat.PERK)]
  public IUnlockablesMgr _perkMgr { get; set; }

  [Inject(UnlockCat.CLASS)]
  public IUnlockablesMgr _classMgr { get; set; }

  [Inject(UnlockCat.DATA)]
  public IUnlockablesMgr _dataMgr { get; set; }

  [Inject]
  public IStatsMgr _statsMgr { get; set; }

  #endregion // Injection

  //----------------------------------------------------------------

  #region Editor

  [SerializeField]
  [Header("Main Screens")]
  Transform _tabsParent;

  [SerializeField]
  GameObject _screenBp;

  [SerializeField]
  GameObject _screenNano;

  [SerializeField]
  Transform _tilesNano;

  [SerializeField]
  GameObject _screenPico;

  [SerializeField]
  Transform _tilesPico;

  [SerializeField]
  GameObject _screenClass;

  [SerializeField]
  Transform _tilesClass;

  [SerializeField]
  GameObject _screenCampaign;

  [SerializeField]
  [Header("Blueprint Subscreens")]
  Transform _bpTabsParent;

  [SerializeField]
  GameObject _bpScreenPrim;

  [SerializeField]
  Transform _tilesPrim;

  [SerializeField]
  GameObject _bpScreenSec;

  [SerializeField]
  Transform _tilesSec;

  [SerializeField]
  GameObject _bpScreenHull;

  [SerializeField]
  Transform _tilesHull;

  [SerializeField]
  GameObject _bpScreenEngine;

  [SerializeField]
  Transform _tilesEngine;

  [SerializeField]
  [Header("Tile Prefabs")]
  GameObject _tileDummyPrefab;

  [SerializeField]
  UnlockTile _tileBpPrefab;

  [SerializeField]
  UnlockTile _tilePerkPrefab;

  [SerializeField]
  UnlockTile _tileClassPrefab;

  [SerializeField]
  [Header("Campaign")]
  CanvasGroup _medalIntro;

  [SerializeField]
  CanvasGroup _groupMain;

  [SerializeField]
  CanvasGroup[] _medalsMain;

  [SerializeField]
  CanvasGroup _groupAdv;

  [SerializeField]
  CanvasGroup[] _medalsAdv;

  [SerializeField]
  CanvasGroup _groupHard;

  #endregion // Editor

  //----------------------------------------------------------------

  #region Properties

  protected override string kObj {
    get {
      return LangObjs.MENU_UNLOCKS;
    }
  }

  MenuButtonElement _tabBp;

  MenuButtonElement _tabNano;

  MenuButtonElement _tabClasses;

  MenuButtonElement _tabCmp;

  Dictionary<UnlocksTab, MenuButtonElement> _tabs;

  /// <summary>
  /// Built on first read from the button fields as they are at that moment, so it must not be read
  /// before Start has assigned the tab buttons, or it will hold nulls for good.
  /// </summary>
  Dictionary<UnlocksTab, MenuButtonElement> tabs {
    get {
      if (_tabs == null) {
        _tabs = new Dictionary<UnlocksTab, MenuButtonElement>() {
          { UnlocksTab.BLUEPRINT, _tabBp },
          { UnlocksTab.NANOCART, _tabNano },
          { UnlocksTab.CLASS, _tabClasses },
          { UnlocksTab.CMP, _tabCmp },
        };
      }
      return _tabs;
    }
  }

  MenuButtonElement _bpTabPrim;

  MenuButtonElement _bpTabSec;

  MenuButtonElement _bpTabHull;

  MenuButtonElement _bpTabEngine;

  Dictionary<ModuleType, MenuButtonElement> _bpTabs;

  Dictionary<ModuleType, MenuButtonElement> bpTabs {
    get {
      if (_bpTabs == null) {
        _bpTabs = new Dictionary<ModuleType, MenuButtonElement>() {
          { ModuleType.PRIMARY, _bpTabPrim },
          { ModuleType.SECONDARY, _bpTabSec },
          { ModuleType.HULL, _bpTabHull },
          { ModuleType.ENGINE, _bpTabEngine }
        };
      }
      return _bpTabs;
    }
  }

  UnlocksTab _state;

  Dictionary<UnlocksTab, GameObject> _screens;

  Dictionary<UnlocksTab, GameObject> screens {
    get {
      if (_screens == null) {
        _screens = new Dictionary<UnlocksTab, GameObject>() {
          { UnlocksTab.BLUEPRINT, _screenBp },
          { UnlocksTab.NANOCART, _screenNano },
          { UnlocksTab.PICOCART, _screenPico },
          { UnlocksTab.CLASS, _screenClass },
          { UnlocksTab.CMP, _screenCampaign }
        };
      }
      return _screens;
    }
  }

  /// <summary>
  /// Setting the same tab again does nothing. Otherwise every other screen is hidden (null screens
  /// are skipped) and the chosen one is shown. NONE hides all screens and shows none.
  /// </summary>
  UnlocksTab state {
    get { return _state; }
    set {
      if (value == _state) return;
      foreach (var screen in screens) {
        if (screen.Key != value) {
          if (screen.Value != null)
            screen.Value.SetActive(false);
        }
      }
      if (value != UnlocksTab.NONE) {
        screens[value].SetActive(true);
      }
      _state = value;
    }
  }

  Dictionary<UnlocksTab, bool> _cachedUnlocks;

  /// <summary>
  /// Every UnlocksTab starts as false. SetState sets a tab to true after its first visit, so its
  /// tiles are created at most once per menu instance.
  /// </summary>
  Dictionary<UnlocksTab, bool> cachedUnlocks {
    get {
      if (_cachedUnlocks == null) {
        _cachedUnlocks = new Dictionary<UnlocksTab, bool>();
        foreach (var o in Enum.GetValues(typeof(UnlocksTab))) {
          _cachedUnlocks.Add((UnlocksTab)o, false);
        }
      }
      return _cachedUnlocks;
    }
  }

  Dictionary<ModuleType, bool> _cachedModules;

  Dictionary<ModuleType, bool> cachedModules {
    get {
      if (_cachedModules == null) {
        _cachedModules = new Dictionary<ModuleType, bool>();
        foreach (var o in Enum.GetValues(typeof(ModuleType))) {
          _cachedModules.Add((ModuleType)o, false);
        }
      }
      return _cachedModules;
    }
  }

  ModuleType _bpState;

  /// <summary>
  /// Hides each other module screen that is active, then shows the chosen one only if that module
  /// type has a screen.
  /// </summary>
  ModuleType bpState {
    get { return _bpState; }
    set {
      if (value == _bpState) return;
      foreach (var screen in bpScreens) {
        if (screen.Key != value && screen.Value.activeSelf) {
          screen.Value.SetActive(false);
        }
      }
      if (bpScreens.ContainsKey(value)) {
        bpScreens[value].SetActive(true);
      }
      _bpState = value;
    }
  }

  Dictionary<ModuleType, bool> _cachedBps;

  Dictionary<ModuleType, bool> cachedBps {
    get {
      if (_cachedBps == null) {
        _cachedBps = new Dictionary<ModuleType, bool>();
        foreach (var o in Enum.GetValues(typeof(ModuleType))) {
          _cachedBps.Add((ModuleType)o, false);
        }
      }
      return _cachedBps;
    }
  }

  Dictionary<ModuleType, GameObject> _bpScreens;

  Dictionary<ModuleType, GameObject> bpScreens {
    get {
      if (_bpScreens == null) {
        _bpScreens = new Dictionary<ModuleType, GameObject>() {
          { ModuleType.PRIMARY, _bpScreenPrim },
          { ModuleType.SECONDARY, _bpScreenSec },
          { ModuleType.HULL, _bpScreenHull },
          { ModuleType.ENGINE, _bpScreenEngine },
        };
      }
      return _bpScreens;
    }
  }

  protected override Transform[] layoutsToRebuild {
    get {
      return new Transform[] { _tabsParent, _bpTabsParent };
    }
  }

  #endregion // Properties

  //----------------------------------------------------------------

  #region Data

  Dictionary<ModuleType, List<IUnlockable>> _allModules;

  /// <summary>
  /// Groups all blueprints by result type. Every ModuleType gets a list, even an empty one, so
  /// allModules[mt] can't throw for a defined value. Each blueprint unlockable must implement
  /// IBlueprint, or the cast throws.
  /// </summary>
  Dictionary<ModuleType, List<IUnlockable>> allModules {
    get {
      if (_allModules == null) {
        _allModules = new Dictionary<ModuleType, List<IUnlockable>>();
        foreach (var o in Enum.GetValues(typeof(ModuleType))) {
          _allModules.Add((ModuleType)o, new List<IUnlockable>());
        }
        foreach (var obp in allBps) {
          var bp = (IBlueprint)obp;
          _allModules[bp.resultType].Add(obp);
        }
      }
      return _allModules;
    }
  }

  ReadOnlyCollection<IUnlockable> _allBps;

  /// <summary>
  /// Read from the blueprint manager on first use and kept after that. Later reads return the same
  /// collection.
  /// </summary>
  ReadOnlyCollection<IUnlockable> allBps {
    get {
      return _allBps ?? (_allBps = _bpMgr.unlockables);
    }
  }

  ReadOnlyCollection<IUnlockable> _allPerks;

  ReadOnlyCollection<IUnlockable> allPerks {
    get {
      return _allPerks ?? (_allPerks = _perkMgr.unlockables);
    }
  }

  List<IUnlockable> _allNano;

  /// <summary>
  /// Nanocart perks are visible perks that are not mini. This relies on the injected perk manager
  /// also implementing IPerkMgr: otherwise perkMgr is null and the first call throws.
  /// </summary>
  List<IUnlockable> allNano {
    get {
      if (_allNano == null) {
        _allNano = new List<IUnlockable>();
        var perkMgr = _perkMgr as IPerkMgr;
        foreach (var up in allPerks) {
          if (!perkMgr.IsPerkMini(up.name) && perkMgr.IsPerkVisible(up.name)) {
            _allNano.Add(up);
          }
        }
      }
      return _allNano;
    }
  }

  List<IUnlockable> _allPico;

  /// <summary>
  /// Pico perks are the counterpart to allNano: visible perks that are mini. Together the two lists
  /// split the visible perks with no overlap.
  /// </summary>
  List<IUnlockable> allPico {
    get {
      if (_allPico == null) {
        _allPico = new List<IUnlockable>();
        var perkMgr = _perkMgr as IPerkMgr;
        foreach (var up in allPerks) {
          if (perkMgr.IsPerkMini(up.name) && perkMgr.IsPerkVisible(up.name)) {
            _allPico.Add(up);
          }
        }
      }
      return _allPico;
    }
  }

  ReadOnlyCollection<IUnlockable> _allClasses;

  ReadOnlyCollection<IUnlockable> allClasses {
    get {
      return _allClasses ?? (_allClasses = _classMgr.unlockables);
    }
  }

  #endregion // Data

  //----------------------------------------------------------------

  protected override void Start() {
    base.Start();
    _tabCmp = SetupButton(
      style.btn, () => SetState(UnlocksTab.CMP),
      _tabsParent, kObj, "tab_campaign"
    );
    // Each campaign unlock lifts the group for its mode to full opacity. Modes other than hard,
    // advanced and main are ignored.
    var cmpWon = _uMgr.GetUnlocked(UnlockCat.CAMPAIGN);
    for (int i = 0; i < cmpWon.Count; i++) {
      var cmp = (CampaignUnlock)cmpWon[i];
      switch (cmp.mode) {
        case GameMode.CMP_HARD:
          _groupHard.alpha = 1f;
          break;
        case GameMode.CMP_ADV:
          _groupAdv.alpha = 1f;
          break;
        case GameMode.CMP_MAIN:
          _groupMain.alpha = 1f;
          break;
      }
    }
    // Medal counts come from the global RUNS_WON stat for player one, split by game mode. The tag
    // key is the GameMode name as a string.
    var modeStatCat = _statsMgr.GetGlobalStats(StatName.RUNS_WON, PlayerID.ONE).cats[StatCat.MODE];
    StatData stat;
    if (modeStatCat.tags.TryGetValue(GameMode.CMP_FIRST.ToString(), out stat)) {
      // The stat total is a float, so it is rounded first. Any total of 1 or more lights the
      // single intro medal and makes it flash.
      var total = Mathf.RoundToInt(stat.total);
      if (total >= 1) {
        _medalIntro.alpha = 1f;
        _medalIntro.GetComponent<Flasher>()._flashOnStart = true;
      }
    }
    if (modeStatCat.tags.TryGetValue(GameMode.CMP_MAIN.ToString(), out stat)) {
      var total = Mathf.RoundToInt(stat.total);
      // Lights the first `total` main medals and stops at the first one beyond that. For example,
      // a total of 2.4 rounds to 2 and lights medals 0 and 1. A total of 5 with three medals
      // lights all three, because the loop is bounded by the array length.
      for (int i = 0; i < _medalsMain.Length; i++) {
        if (i < total) {
          _medalsMain[i].alpha = 1f;
          _medalsMain[i].GetComponent<Flasher>()._flashOnStart = true;
        } else {
          break;
        }
      }
    }
    if (modeStatCat.tags.TryGetValue(GameMode.CMP_ADV.ToString(), out stat)) {
      var total = Mathf.RoundToInt(stat.total);
      for (int i = 0; i < _medalsAdv.Length; i++) {
        if (i < total) {
          _medalsAdv[i].alpha = 1f;
          _medalsAdv[i].GetComponent<Flasher>()._flashOnStart = true;
        } else {
          break;
        }
      }
    }
    _tabBp = SetupButton(
      style.btn, () => SetState(UnlocksTab.BLUEPRINT),
      _tabsParent, kObj, "tab_blueprint"
    );
    _tabNano = SetupButton(
      style.btn, () => SetState(UnlocksTab.NANOCART),
      _tabsParent, kObj, "tab_nanocart"
    );
    _tabClasses = SetupButton(
      style.btn, () => SetState(UnlocksTab.CLASS),
      _tabsParent, kObj, "tab_class"
    );
    // --- Blueprint Tabs
    _bpTabPrim = SetupButton(
      style.btn, () => SetBpState(ModuleType.PRIMARY),
      _bpTabsParent, kObj, "tab_bp_primary"
    );
    _bpTabSec = SetupButton(
      style.btn, () => SetBpState(ModuleType.SECONDARY),
      _bpTabsParent, kObj, "tab_bp_secondary"
    );
    _bpTabEngine = SetupButton(
      style.btn, () => SetBpState(ModuleType.ENGINE),
      _bpTabsParent, kObj, "tab_bp_engine"
    );
    _bpTabHull = SetupButton(
      style.btn, () => SetBpState(ModuleType.HULL),
      _bpTabsParent, kObj, "tab_bp_hull"
    );

    // Opens the campaign tab last, once every tab button exists.
    SetState(UnlocksTab.CMP);
  }

  /// <summary>
  /// Switches the visible screen first, then fills that screen's tiles on the first visit only.
  /// </summary>
  void SetState(UnlocksTab ut) {
    state = ut;
    // BLUEPRINT is excluded because its tiles are built per module type by SetBpState. Its cache
    // flag therefore never becomes true.
    if (!cachedUnlocks[ut] && ut != UnlocksTab.BLUEPRINT) {
      IEnumerable<IUnlockable> unlocks = null;
      // TEXT is only a placeholder. For tabs with no case below (CMP), unlocks stays null, nothing
      // is filled, and the tab is still marked as cached.
      var uc = UnlockCat.TEXT;
      UnlockTile prefab = null;
      Transform tp = null;
      switch (ut) {
        case UnlocksTab.NANOCART:
          unlocks = allNano;
          uc = UnlockCat.PERK;
          prefab = _tilePerkPrefab;
          tp = _tilesNano;
          break;
        case UnlocksTab.PICOCART:
          unlocks = allPico;
          uc = UnlockCat.PERK;
          prefab = _tilePerkPrefab;
          tp = _tilesPico;
          break;
        case UnlocksTab.CLASS:
          unlocks = allClasses;
          uc = UnlockCat.CLASS;
          prefab = _tileClassPrefab;
          tp = _tilesClass;
          break;
      }
      if (unlocks != null && prefab != null && tp != null) {
        PopulateUnlocks(unlocks, uc, prefab, tp);
      }
      // Set even when nothing was filled, so tabs with no tiles also skip this block on later
      // visits.
      cachedUnlocks[ut] = true;
    }
  }

  /// <summary>
  /// Works like SetState for the blueprint subtabs, with its own cache flag per module type. All
  /// blueprint tiles use the blueprint prefab and the BLUEPRINT unlock category.
  /// </summary>
  void SetBpState(ModuleType mt) {
    bpState = mt;
    if (!cachedModules[mt]) {
      Transform tp = null;
      switch (mt) {
        case ModuleType.PRIMARY:
          tp = _tilesPrim;
          break;
        case ModuleType.SECONDARY:
          tp = _tilesSec;
          break;
        case ModuleType.ENGINE:
          tp = _tilesEngine;
          break;
        case ModuleType.HULL:
          tp = _tilesHull;
          break;
      }
      PopulateUnlocks(allModules[mt], UnlockCat.BLUEPRINT, _tileBpPrefab, tp);
      cachedModules[mt] = true;
    }
  }

  /// <summary>
  /// Adds one tile per unlockable, in list order, so the grid keeps one slot for every item.
  /// Unlocked items get a real tile bound to the unlockable. Locked ones get a dummy tile that
  /// carries no data.
  /// </summary>
  void PopulateUnlocks(IEnumerable<IUnlockable> uls, UnlockCat uc, UnlockTile prefab, Transform tp) {
    foreach (var ul in uls) {
      if (_uMgr.IsUnlocked(uc, ul.guid)) {
        var tile = Instantiate(prefab);
        // Passing false keeps the tile's local transform values instead of its world position, so
        // the prefab's layout sizing holds under the grid parent.
        tile.transform.SetParent(tp, false);
        tile.ul = ul;
      } else {
        var tile = Instantiate(_tileDummyPrefab);
        tile.transform.SetParent(tp, false);
      }
    }
  }
}
