/*
 * Drives the screen shown at the end of a level or a run. Setup records whether the run ended and
 * stores an optional completion callback, and PostOpen then wires the buttons and decides the
 * order of the stats and unlocks panels. At a level end, level unlocks are shown first if there
 * are any, followed by the stats panel, and closing stats invokes the callback. At a run end,
 * stats open first; when they close, any global unlocks are shown, and their Done button, or
 * having none, leads to UI_EndRunMenu. Setup must run before PostOpen, because both branches read
 * _end and _onDone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using strange.extensions.injector.api;
using HSMgr;
using StrangeIoC.scripts;
using System;

public class GuiEndRunScreen : GuiBase
{
    protected override bool _switchable { get { return true; } }
    [SerializeField]
    private GuiInGameStats _statsScreen;
    [Header("Unlocks screen")]

    [SerializeField]
    private GameObject _unlocksScreen;
    [SerializeField]
    private Transform _unlockTilesList;
    [SerializeField]
    UnlockTile _unlockBlueprintTilePrefab;
    [SerializeField]
    UnlockTile _unlockClassTilePrefab;
    [SerializeField]
    UnlockTile _unlockPerkTilePrefab;
    [SerializeField]
    UnlockTile _unlockDataTilePrefab;
    [SerializeField]
    UnlockTile _unlockCampaignTilePrefab;
    [SerializeField]
    UnlockTile _unlockMobTilePrefab;
    [SerializeField]
    UnlockTile _unlockModuleTilePrefab;
    [SerializeField]
    private UIInteractable _unlocksDone;

    [Header("Menu")]
    [SerializeField]
    private GameObject _menu;
    [SerializeField]
    private UIInteractable _restart;
    [SerializeField]
    private UIInteractable _quit;
    [SerializeField]
    private UIInteractable _restartNoTut;
    [Inject]
    public IUnlockMgr _mgr { get; set; }
    [Inject]
    public IGamePrefsMgr _gamePrefs { get; set; }
    [Inject(SGame.bTUTORIAL)]
    public ISetting<bool> _tut { get; set; }
    [Inject]
    public ModeRestartSignal _restartGame { get; set; }
    [Inject]
    public QuitToMenuSignal _quitToMenu { get; set; }

    System.Action _onDone;

    /// <summary>
    /// True when endMode is anything but NONE. It selects the run-end flow over the level flow in
    /// PostOpen.
    /// </summary>
    bool _end;

    public override void SetupInput(IInputReader input)
    {
        base.SetupInput(input);
        _statsScreen.SetupInput(input);
    }

    /// <summary>
    /// killData reaches only the run stats. The restart-without-tutorial button is hidden and made
    /// non-interactable only at a run end with the tutorial setting off; otherwise its state is
    /// left as it is.
    /// </summary>
    public void Setup(IPlayer_Mediator player, EndGameMode endMode, Action onDone = null, DamageEvent killData = null)
    {
        _onDone = onDone;
        _end = endMode != EndGameMode.NONE;
        if (!_end)
        {
            _statsScreen.SetupLevelStats(player, false, true);
        }
        else
        {
            _statsScreen.SetupRunStats(player, endMode, true, killData);
            if (!_tut.val)
            {
                _restartNoTut.gameObject.SetActive(false);
                _restartNoTut.interactable = false;
            }
        }
    }

    protected override void PostOpen()
    {
        base.PostOpen();
        ListenToInteractable(_unlocksDone);
        ListenToInteractable(_restart);
        ListenToInteractable(_quit);
        ListenToInteractable(_restartNoTut);
        // Clearing each button's listeners before adding one keeps repeated opens of this screen
        // from stacking duplicate handlers, which would fire a restart or quit more than once.
        _quit.onBtnClick.RemoveAllListeners();
        _quit.onBtnClick.AddListener(UI_Quit);
        _restart.onBtnClick.RemoveAllListeners();
        _restart.onBtnClick.AddListener(UI_Restart);
        _restartNoTut.onBtnClick.RemoveAllListeners();
        _restartNoTut.onBtnClick.AddListener(UI_RestartWithoutTutorial);
        if (_end)
        {
            _unlocksDone.onBtnClick.RemoveAllListeners();
            _unlocksDone.onBtnClick.AddListener(UI_EndRunMenu);
            // OnStatsSwitch does nothing until the stats panel reports false, so unlocks are
            // evaluated only after the stats are dismissed.
            _statsScreen.onSwitch.AddListener(OnStatsSwitch);
            _statsScreen.Open();
        }
        else
        {
            _statsScreen.onSwitch.AddListener(OnCloseLevelStats);
            _unlocksDone.onBtnClick.RemoveAllListeners();
            // In the level flow, Done hides the unlocks panel and only then opens stats, so
            // unlocks come before stats.
            _unlocksDone.onBtnClick.AddListener(() =>
            {
                _unlocksScreen.SetActive(false);
                _statsScreen.Open();
            });
            // This branch runs only when _end is false, so the argument passed here is always
            // true.
            var ul = _mgr.EvalLevelUnlocks(!_end);
            if (ul != null && ul.Count > 0)
            {
                _unlocksScreen.SetActive(true);
                DrawUnlocks(ul);
                Select(_unlocksDone.gameObject);
                CursorManager.SetActive(true);
            }
            else
            {
                //we wait for stats to close to invoke onDone, so that the dev tile gets selected afterwards and doesn't flash stats
                _statsScreen.onSwitch.AddListener(OnCloseLevelStats);
                _statsScreen.Open();
            }
        }


    }

    /// <summary>
    /// Run-end continuation. With no global unlocks (null or empty list), it goes straight to
    /// UI_EndRunMenu.
    /// </summary>
    void OnStatsSwitch(bool on)
    {
        if (!on)
        {
            var ul = _mgr.EvalGlobalUnlocks();
            if (ul != null && ul.Count > 0)
            {
                _unlocksScreen.SetActive(true);
                DrawUnlocks(ul);
                Select(_unlocksDone.gameObject);
                CursorManager.SetActive(true);
            }
            else
                UI_EndRunMenu();
        }
    }

    /// <summary>
    /// Builds one tile per unlock under _unlockTilesList. Campaign unlocks are moved to the front
    /// and the relative order is otherwise kept: [PERK, CAMPAIGN, DATA, CAMPAIGN] becomes
    /// [CAMPAIGN, CAMPAIGN, PERK, DATA]. Without any campaign unlock, the input list is used
    /// unchanged.
    /// </summary>
    private void DrawUnlocks(List<IUnlockable> iuls)
    {
        //pull campaign unlocks to front of line
        List<IUnlockable> campaignUnlocks = new List<IUnlockable>();
        for (int i = 0; i < iuls.Count; i++)
        {
            if (iuls[i].unlockCat == UnlockCat.CAMPAIGN)
            {
                campaignUnlocks.Add(iuls[i]);
            }
        }
        if (campaignUnlocks.Count > 0)
        {
            for (int i = 0; i < iuls.Count; i++)
            {
                if (iuls[i].unlockCat != UnlockCat.CAMPAIGN)
                    campaignUnlocks.Add(iuls[i]);
            }
        }
        else campaignUnlocks = iuls;

        foreach (var iul in campaignUnlocks)
        {
            UnlockTile tile = null;
            // A category that has no case here leaves tile null, so that unlock gets no tile.
            switch (iul.unlockCat)
            {
                case UnlockCat.BLUEPRINT:
                    tile = Instantiate(_unlockBlueprintTilePrefab);
                    break;
                case UnlockCat.CLASS:
                    tile = Instantiate(_unlockClassTilePrefab);
                    break;
                case UnlockCat.PERK:
                    tile = Instantiate(_unlockPerkTilePrefab);
                    break;
                case UnlockCat.DATA:
                    tile = Instantiate(_unlockDataTilePrefab);
                    break;
                case UnlockCat.CAMPAIGN:
                    tile = Instantiate(_unlockCampaignTilePrefab);
                    break;
                case UnlockCat.MOB:
                    tile = Instantiate(_unlockMobTilePrefab);
                    break;
                case UnlockCat.MODULE:
                    tile = Instantiate(_unlockModuleTilePrefab);
                    break;
            }
            if (tile != null)
            {
                // Passing false keeps the tile's local layout values rather than its world
                // position, so the list arranges it.
                tile.transform.SetParent(_unlockTilesList, false);
                tile.ul = iul;
            }
        }
    }

    /// <summary>
    /// Hides the unlocks panel. With a callback set, control returns to the caller; without one,
    /// the restart and quit menu is shown with restart selected.
    /// </summary>
    void UI_EndRunMenu()
    {

        _unlocksScreen.SetActive(false);
        if (_onDone != null)
            _onDone();
        else
        {
            _menu.SetActive(true);
            Select(_restart.gameObject);
            CursorManager.SetActive(true);
        }
    }

    void OnCloseLevelStats(bool on)
    {
        // Fires the callback only when the stats panel switches off.
        if (!on) _onDone();
    }

    void UI_Quit()
    {
        _quitToMenu.Dispatch(false);
    }

    void UI_Restart()
    {
        _restartGame.Dispatch(new SignalDummy());
    }

    void UI_RestartWithoutTutorial()
    {
        // The preference is changed before the restart signal is dispatched.
        _gamePrefs.tutorial = false;
        UI_Restart();
    }
}
