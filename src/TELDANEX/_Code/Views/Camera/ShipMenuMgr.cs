/*
 * Runs one player's in-ship menu screens (inventory, pause menu, perks, stats, end-of-run, text
 * log and the map) as a single state machine. Input events, public open calls and the panels' own
 * onSwitch close events all move the private state property. That setter drives the screen fade,
 * the shared per-player menu-open and ship-pause flags, and the audio mode. SetupPlayer must run
 * before any state change, because the flags are keyed by the player id and the toggle signal is
 * fetched there.
 */
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using UnityEngine;

public class ShipMenuMgr : View, IShipMenuMgr
{
    /// <summary>
    /// Used only in SetupPlayer, to fetch the MenuToggleSignal bound under this player's id.
    /// </summary>
    [Inject] public IInjectionBinder injectionBinder { get; set; }
	[Inject] public FadeSignal _fade { get; set; }
	[Inject] public ISoundMgr _soundMgr { get; set; }
	[Inject] public ITutorialMgr _tutMgr { get; set; }
    /// <summary>
    /// Shared dictionary keyed by player; this manager writes only its own _pid entry, so several
    /// players' managers can share it.
    /// </summary>
    [Inject(SInput.bPAUSE_SHIP)] public ISettingWriter<Dictionary<PlayerID, bool>> _pauseShipInput { get; set; }
    [Inject(GApp.bMENU)] public ISettingWriter<Dictionary<PlayerID, bool>> _isOpen { get; set; }

    /// <summary>
    /// Reading the flag for a player with no entry first adds a false entry, so later reads and
    /// writes find the key.
    /// </summary>
    private bool isOpen {
        get {
            bool isOpen;
            if(!_isOpen.val.TryGetValue(_pid, out isOpen)) {
                _isOpen.val.Add(_pid, false);
                isOpen=false;
            }
            return isOpen;
        }
        // Dispatches onMenuToggled on the first write for this player, even when the value is
        // false, and afterwards only when the stored value actually changes.
        set {
            if (!_isOpen.val.ContainsKey(_pid)) {
                _isOpen.val.Add(_pid, value);
                onMenuToggled.Dispatch(value);
            } else {
                if (_isOpen.val[_pid] != value)
                    onMenuToggled.Dispatch(value);
                _isOpen.val[_pid] = value;
            }
        }
    }
    /// <summary>
    /// Stays null until SetupPlayer assigns it, so the isOpen setter cannot run before then.
    /// </summary>
    protected MenuToggleSignal onMenuToggled;

    /// <summary>
    /// NONE means the normal game view. MAP is the only open state that leaves ship input enabled
    /// and skips the fade.
    /// </summary>
    private enum ShipMenuState { NONE, INV, ESC, MAP, PRK, STS, END, LOG };
    /// <summary>
    /// Cleared while the rebinding menu is open and while the teleport map is shown; every input
    /// handler returns early when it is false.
    /// </summary>
    private bool _listenToInput=true;

    private PlayerID _pid;
    private IPlayer_Mediator _chassis;

    /// <summary>
    /// Makes the map tutorial stage fire at most once for this manager, on the first map opening.
    /// </summary>
    private bool _tut_mapTipDone;

    private ShipMenuState _state;
    private ShipMenuState state {
        get {return _state;}
        // Order matters: the fade compares the old _state before it is overwritten, and isOpen and
        // the pause flag are then derived from the new one.
        set {
            // Fades in only when moving from NONE or MAP to a full menu, and fades out only on the
            // reverse. For example, MAP to INV fades to 0.5, while INV to ESC causes no fade at
            // all.
            if ((_state == ShipMenuState.NONE || _state == ShipMenuState.MAP) && value != ShipMenuState.NONE && value != ShipMenuState.MAP)
                _fade.Dispatch(new FadeStage[] { new FadeStage(0, 0.5f, 0.2f) }, delegate () { }, true);
            else if (_state != ShipMenuState.NONE && _state != ShipMenuState.MAP && (value == ShipMenuState.NONE || value == ShipMenuState.MAP))
                _fade.Dispatch(new FadeStage[] { new FadeStage(.5f, 0, 0.2f) }, delegate () { }, true);
            _state = value;
            // A toggle signal goes out only when crossing between NONE and any other state. For
            // example, INV to ESC dispatches nothing, but INV to NONE dispatches false.
            isOpen = _state != ShipMenuState.NONE;
            // The indexer assignment adds this player's entry if it is missing. The MAP state
            // keeps ship input unpaused.
            _pauseShipInput.val[_pid] = isOpen && _state != ShipMenuState.MAP;
            switch (_state) {
                case ShipMenuState.ESC:
                case ShipMenuState.PRK:
                case ShipMenuState.STS:
                case ShipMenuState.END:
                    _soundMgr.state = AudioState.MENU;
                    break;
                case ShipMenuState.INV:
                case ShipMenuState.LOG:
                    _soundMgr.state = AudioState.INVENTORY;
                    break;
                case ShipMenuState.MAP:
                    _soundMgr.state = AudioState.MAP;
                    break;
                case ShipMenuState.NONE:
                    _soundMgr.state = AudioState.GAME;
                    break;
            }
        }
    }
    /// <summary>
    /// Records PRK or STS when the pause menu is opened on top of them, so OnSwitchMenu can go back
    /// to that panel.
    /// </summary>
    private ShipMenuState _returnTo;

    /// <summary>
    /// Callbacks passed to OpenPerksMenu and OpenLevelStats. Each is called with the chassis when
    /// its panel reports closing.
    /// </summary>
    private Action<IPlayer_Mediator> _onPerksFinished;
    private Action<IPlayer_Mediator> _onStatsFinished;

    [SerializeField] private GuiInventory _inv;
    [SerializeField] private GuiBase _esc;
    [SerializeField] private GuiPerksMenu _prk;
    [SerializeField] private GuiInGameStats _sts;
    [SerializeField] private GuiEndRunScreen _end;
    [SerializeField] private GuiTextLog _log;

    [Header("Map")]
    private MapCam[] _mapcams;
    /// <summary>
    /// Searched once, including inactive children, then cached. Cameras added as children later are
    /// not picked up.
    /// </summary>
    private MapCam[] mapcams
    { get
        {
            if (_mapcams == null)
                _mapcams = GetComponentsInChildren<MapCam>(true);
            return _mapcams;
        }
    }
    private WorldCam[] _worldcams;
    private WorldCam[] worldcams
    { get
        {
            if (_worldcams == null)
                _worldcams = GetComponentsInChildren<WorldCam>(true);
            return _worldcams;
        }
    }
    private GuiCam[] _guicams;
    private GuiCam[] guicams
    { get
        {
            if (_guicams == null)
                _guicams = GetComponentsInChildren<GuiCam>(true);
            return _guicams;
        }
    }
    private GuiMapLegend _mapLegend;
    private GuiMapLegend guiMapLegend
    { get
        {
            // Takes the first legend found among the children, including inactive ones. If there
            // is none, indexing the empty array throws.
            if (_mapLegend == null)
                _mapLegend = GetComponentsInChildren<GuiMapLegend>(true)[0];
            return _mapLegend;
        }
    }

    /// <summary>
    /// Hooks each panel's close/open events to the matching handler. The end-run panel is not
    /// hooked, so nothing here reacts to it closing.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _inv.onSwitch.AddListener(OnSwitchInv);
        _esc.onSwitch.AddListener(OnSwitchMenu);
        _prk.onSwitch.AddListener(OnSwitchPerks);
        _sts.onSwitch.AddListener(OnSwitchStats);
        _log.onSwitch.AddListener(OnSwitchLog);
    }

    /// <summary>
    /// Subscribes the three menu keys and passes the same reader to the map cameras, the legend and
    /// every panel.
    /// </summary>
    public void SetupInput(IInputReader input)
    {
        input.onMenu.AddListener(OnPressMenu);
        input.onInventory.AddListener(OnInventory);
        input.onMap.AddListener(OnMap);
        foreach (MapCam cam in mapcams)
            cam.SetupInput(input);
        guiMapLegend.SetupInput(input);
        _inv.SetupInput(input);
        _prk.SetupInput(input);
        _esc.SetupInput(input);
        _sts.SetupInput(input);
        _end.SetupInput(input);
        _log.SetupInput(input);
    }
    /// <summary>
    /// Must run before the first state change, since isOpen needs _pid and onMenuToggled.
    /// </summary>
    public void SetupPlayer(IPlayer_Mediator chassis, IInventory inventory)
    {
        _pid = chassis.playerID;
        onMenuToggled = injectionBinder.GetInstance<MenuToggleSignal>(_pid);
        _chassis = chassis;
        foreach (MapCam cam in mapcams)
            cam.SetupPlayer(_pid);
        guiMapLegend.SetupPlayer(chassis);
        _inv.SetupPlayerID(_pid);
        _inv.SetupInventory(inventory);
        _inv.SetupChassisModel(_chassis.chassisModel);
        _prk.SetupPlayerID(_pid);
        _prk.SetupChassis(_chassis);
        _esc.SetupPlayerID(_pid);
        _sts.SetupPlayerID(_pid);
        _end.SetupPlayerID(_pid);
        _log.SetupPlayerID(_pid);
    }
    public void SetupCamera(Camera mono, Camera stereo)
    {
        _inv.SetupCamera(mono, stereo);
        _prk.SetupCamera(mono, stereo);
        _esc.SetupCamera(mono, stereo);
        _sts.SetupCamera(mono, stereo);
        _end.SetupCamera(mono, stereo);
        _log.SetupCamera(mono, stereo);
    }

    /// <summary>
    /// While the rebinding menu is open, pause-menu interaction and all input handling here are
    /// turned off; both are restored when it closes.
    /// </summary>
    public void SetupRebindingMenu(TELDANEX.RebindingMenu rbm)
    {
        rbm.onToggle.AddListener(delegate (bool x) { _esc.ToggleInteraction(!x); _listenToInput = !x; });
    }

    private void OnPressMenu(InputEvent evt)
    {
        if (_listenToInput)
            OnMenu(evt,false);
    }

    /// <summary>
    /// With forceClose set, the NONE case just reasserts NONE instead of opening the pause menu.
    /// CloseAll relies on this.
    /// </summary>
    private void OnMenu(InputEvent evt,bool forceClose)
    {
        if (_listenToInput) {
            switch (state) {
                case ShipMenuState.ESC:
                    // For ESC and INV the state is not changed here. It changes when the panel's
                    // onSwitch reports false, which is handled by OnSwitchMenu or OnSwitchInv.
                    _esc.UI_Cancel();
                    break;
                case ShipMenuState.INV:
                    _inv.UI_Cancel();
                    break;
                case ShipMenuState.MAP:
                    ToggleMap(false);
                    state = ShipMenuState.NONE;
                    break;
                case ShipMenuState.PRK:
                    // Opens the pause menu on top of the perks or stats panel rather than closing
                    // it, and remembers where to return.
                    _returnTo = ShipMenuState.PRK;
                    _prk.OnMenuSwitched(true);
                    _esc.Open();
                    state = ShipMenuState.ESC;
                    break;
                case ShipMenuState.STS:
                    _returnTo = ShipMenuState.STS;
                    _sts.OnMenuSwitched(true);
                    _esc.Open();
                    state = ShipMenuState.ESC;
                    break;
                case ShipMenuState.LOG:
                    _log.Close(true);
                    state = ShipMenuState.NONE;
                    break;
                case ShipMenuState.NONE:
                    if (!forceClose) {
                        _esc.Open();
                        state = ShipMenuState.ESC;
                    } else {
                        state = ShipMenuState.NONE;
                    }
                    break;
                    // do nothing for END
            }
        }
    }

    private void OnInventory(InputEvent evt)
    {
        if (_listenToInput) {
            // Reads _state directly, which is the same value the state getter returns.
            switch (_state) {
                case ShipMenuState.ESC:
                case ShipMenuState.PRK:
                case ShipMenuState.STS:
                case ShipMenuState.END:
                case ShipMenuState.LOG:
                    // do nothing, can only get back to inv from other views
                    break;
                // From the map, it hides the map and opens the inventory in one step; the state
                // change then fades in from MAP.
                case ShipMenuState.MAP:
                    ToggleMap(false);
                    _inv.Open();
                    state = ShipMenuState.INV;
                    break;
                case ShipMenuState.INV:
                    _inv.Close(true);
                    state = ShipMenuState.NONE;
                    break;
                case ShipMenuState.NONE:
                    _inv.Open();
                    state = ShipMenuState.INV;
                    break;
            }
        }
    }
    private void OnMap(InputEvent evt)
    {
        if (_listenToInput) {
            switch (state) {
                case ShipMenuState.ESC:
                case ShipMenuState.PRK:
                case ShipMenuState.STS:
                case ShipMenuState.END:
                case ShipMenuState.LOG:
                    break;
                // From the inventory, it closes the panel and shows the map. The setter fades out
                // because the state moves from INV to MAP.
                case ShipMenuState.INV:
                    _inv.Close(true);
                    ToggleMap(true);
                    state = ShipMenuState.MAP;
                    break;
                case ShipMenuState.MAP:
                    ToggleMap(false);
                    state = ShipMenuState.NONE;
                    break;
                case ShipMenuState.NONE:
                    ToggleMap(true);
                    state = ShipMenuState.MAP;
                    break;
            }
        }
    }
    /// <summary>
    /// Unlike the input handlers, this does not check _listenToInput. It opens the log only from
    /// INV, MAP or NONE and ignores the other states.
    /// </summary>
    public void OpenLog(TextLog log)
    {
        switch (state) {
            case ShipMenuState.ESC:
            case ShipMenuState.PRK:
            case ShipMenuState.STS:
            case ShipMenuState.END:
            case ShipMenuState.LOG:
                break;
            case ShipMenuState.INV:
                _inv.Close(true);
                _log.Setup(log);
                _log.Open();
                state = ShipMenuState.LOG;
                break;
            case ShipMenuState.MAP:
                ToggleMap(false);
                _log.Setup(log);
                _log.Open();
                state = ShipMenuState.LOG;
                break;
            case ShipMenuState.NONE:
                _log.Setup(log);
                _log.Open();
                state = ShipMenuState.LOG;
                break;
        }
    }
    /// <summary>
    /// Closes whatever is open first. Calling it while perks, stats or the end screen is showing
    /// throws instead.
    /// </summary>
    public void OpenPerksMenu(int choices, int perks = -1, int nanites = -1, Action<IPlayer_Mediator> onDone = null, bool closeOnDone = true)
    {
        switch (state) {
            case ShipMenuState.ESC:
                _esc.Close(true);
                break;
            case ShipMenuState.PRK:
            case ShipMenuState.STS:
            case ShipMenuState.END:
                throw new Exception("Cannot open perks menu while already in perks/stats menu");
            case ShipMenuState.INV:
                _inv.Close(true);
                break;
            case ShipMenuState.MAP:
                ToggleMap(false);
                break;
        }
        // A later call replaces the stored callback. A null onDone means nothing is called when
        // the panel closes.
        _onPerksFinished = onDone;
        _prk.Setup(choices, perks, nanites, closeOnDone);
        _prk.Open();
        state = ShipMenuState.PRK;
    }
    public void OpenLevelStats(Action<IPlayer_Mediator> onDone = null, bool closeOnDone = true, bool won = false)
    {
        _onStatsFinished = onDone;
        // The state is set before the panel is set up, and any panel already open is not closed
        // here.
        state = ShipMenuState.STS;
        _sts.SetupLevelStats(_chassis,closeOnDone,won);
        _sts.Open();
    }

    public void OpenEndRunScreen(EndGameMode endMode, Action onDone = null, DamageEvent killData = null)
    {
        // After this, the stats panel closing no longer resets the state, so END is not left
        // through OnSwitchStats.
        _sts.onSwitch.RemoveListener(OnSwitchStats);
        state = ShipMenuState.END;
        _end.Setup(_chassis, endMode, onDone, killData);
        _end.Open();
    }

    public void OpenTeleportMap(Action<MapCam> onMapReady)
    {
        // Goes through OnMap, so the map opens only from NONE or INV. If input is already
        // disabled, nothing happens, and the first map camera gets the callback either way.
        OnMap(default(InputEvent));
        mapcams[0].SetZoomCallback(onMapReady);
        mapcams[0].DisableMovement();
        _listenToInput = false;
    }
    public void CloseTeleportMap()
    {
        // Input is re-enabled briefly because OnMenu returns early otherwise. It stays disabled
        // afterwards until PostTeleport.
        _listenToInput = true;
        CloseAll();
        _listenToInput = false;
    }
    public void PostTeleport()
    {
        _listenToInput = true;
    }

    private void OnSwitchInv(bool open)
    {
        if(!open && state == ShipMenuState.INV)
            state = ShipMenuState.NONE;
    }
    /// <summary>
    /// Closing the pause menu returns to the perks or stats panel it was opened over and tells that
    /// panel so. Otherwise it goes back to the game view.
    /// </summary>
    private void OnSwitchMenu(bool open)
    {
        if (!open && state == ShipMenuState.ESC) {
            if(_returnTo == ShipMenuState.PRK) {
                _returnTo = ShipMenuState.NONE;
                _prk.OnMenuSwitched(false);
                state = ShipMenuState.PRK;
            } else if(_returnTo == ShipMenuState.STS) {
                _returnTo = ShipMenuState.NONE;
                _sts.OnMenuSwitched(false);
                state = ShipMenuState.STS;
            } else {
                state = ShipMenuState.NONE;
            }
        }
    }
    /// <summary>
    /// The state is reset to NONE before the callback runs, so the callback can open another menu,
    /// such as a further perks choice, from a clean state.
    /// </summary>
    private void OnSwitchPerks(bool open)
    {
        if (!open && state == ShipMenuState.PRK) {
            state = ShipMenuState.NONE;
            if (_onPerksFinished != null)
                _onPerksFinished(_chassis);
        }
    }
    private void OnSwitchStats(bool open)
    {
        if (!open && state == ShipMenuState.STS) {
            state = ShipMenuState.NONE;
            if (_onStatsFinished != null)
                _onStatsFinished(_chassis);
        }
    }
    private void OnSwitchLog(bool open)
    {
        if (!open && state == ShipMenuState.LOG)
            state = ShipMenuState.NONE;
    }

    /// <summary>
    /// Switches which cameras render. Opening the map turns off the world and GUI cameras and turns
    /// on the map cameras; closing it reverses this in the opposite order.
    /// </summary>
    private void ToggleMap(bool on)
    {
        if (on) {
            if (!_tut_mapTipDone) {
                // The tip is marked done even when the tutorial is off, so it never shows later in
                // the same run.
                if (_tutMgr.tutorial)
                    _tutMgr.ActivateStage(false, TutorialStage.MMAP);
                _tut_mapTipDone = true;
            }
            foreach (WorldCam cam in worldcams)
                cam.Activate(false);
            foreach (GuiCam gui in guicams)
                gui.gameObject.SetActive(false);
            foreach (MapCam cam in mapcams) {
                cam.gameObject.SetActive(true);
                cam.ToggleMap(true);
            }
            // Uses the cached field directly, which is filled once guiMapLegend has been read, as
            // SetupInput and SetupPlayer do.
            _mapLegend.OnActivateMap();
        } else {
            foreach (MapCam cam in mapcams) {
                cam.gameObject.SetActive(false);
                cam.ToggleMap(false);
            }
            foreach (GuiCam gui in guicams)
                gui.gameObject.SetActive(true);
            foreach (WorldCam cam in worldcams)
                cam.Activate(true);
        }
        guiMapLegend.mapOpen = on;
    }

    /// <summary>
    /// Takes the same path as the menu key with forceClose set. It closes the map and log directly;
    /// ESC and INV close through their panels' events, and END is left as it is.
    /// </summary>
    public void CloseAll()
    {
        OnMenu(default(InputEvent), true);
    }

    /// <summary>
    /// Explicit interface implementation that exposes this component's GameObject through
    /// IShipMenuMgr.
    /// </summary>
    GameObject IShipMenuMgr.gameObject
    {
        get { return gameObject; }
    }
}
