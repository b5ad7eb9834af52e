/*
 * Drives the player's heads-up display: health, nanite and ammo bars, weapon panels, key icons,
 * pickup messages, target brackets and the FMOD loops and one-shots that go with them.
 * SetupChassis, SetupInventory and PostSetupPlayerID subscribe its handlers to chassis, player,
 * inventory and settings events, and the equip handlers then attach and detach per-module
 * listeners as hulls, engines and weapons change. Handlers write into cached ammo totals and HUD
 * widgets and reset the fade timers. Update then moves target brackets, times the hit indicator,
 * positions sounds, fades idle bars and ends the health warning loop. _ammoBarPrim,
 * _primWepDisplay and their secondary twins are aliases for the left or right widgets, chosen by
 * the weapons layout, and the handlers write through them.
 */
using OSVR.ClientKit;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using FMOD.Studio;

public class GuiHud : GuiBase, IGuiHud, IGuiOpenable, IMsgReceiver {
    /// <summary>
    /// Per-player layout setting fetched in PostSetupPlayerID; its value decides which side of the
    /// HUD shows the primary weapon.
    /// </summary>
    ISetting<HudWeaponsLayout> _hudWeaponsLayout;

    [SerializeField, Header("Bars")]
    protected HUDElement _healthBar;
    /// <summary>
    /// Cache filled on first use of healthFlash.
    /// </summary>
    Flasher _healthFlash;
    [SerializeField]
    protected HUDElement _nanitesBar;
    Flasher _nanitesFlash;
    /// <summary>
    /// Nanite totals bracketing the current perk step; the nanite bar shows progress inside this
    /// span, so a total of 150 between bounds 100 and 200 gives val 50 of max 100.
    /// </summary>
    int _nextPerkBound, _prevPerkBound;
    [SerializeField]
    protected Transform _perkAddedIconList;
    [SerializeField]
    protected GameObject _perkAddedIconPrefab;
    [SerializeField]
    protected HUDElement _ammoBarLeft, _ammoBarRight;
    /// <summary>
    /// Aliases to _ammoBarLeft or _ammoBarRight, set in Awake and swapped by OnChangeWeaponLayout.
    /// </summary>
    HUDElement _ammoBarPrim, _ammoBarSec;
    /// <summary>
    /// Last known amount per ammo type, kept for every type and not just equipped ones, so
    /// SetPrimary and SetSecondary can show the right value as soon as a weapon of that type is
    /// switched in.
    /// </summary>
    Dictionary<AmmoType, float> _ammos = new Dictionary<AmmoType, float>(new AmmoTypeComparer());
    /// <summary>
    /// Maximum per ammo type; Awake seeds each type with 1 and OnMaxAmmoUpdated overwrites it.
    /// </summary>
    Dictionary<AmmoType, float> _maxAmmos = new Dictionary<AmmoType, float>(new AmmoTypeComparer());
    /// <summary>
    /// Bar tint per ammo type, read by SetPrimary and SetSecondary when a weapon is shown.
    /// </summary>
    Dictionary<AmmoType, Color> _ammoColors = new Dictionary<AmmoType, Color>(new AmmoTypeComparer()) {
        {AmmoType.ENERGY, Color.cyan},
        {AmmoType.BULLET, new Color(1, 0.4f, 0)},
        {AmmoType.PLASMA, Color.blue},
        {AmmoType.DART, Color.yellow},
        {AmmoType.MISSILE, Color.red},
        {AmmoType.ADVANCED, Color.magenta},
        {AmmoType.NONE, Color.clear}
    };
    [SerializeField]
    protected HUDElement _boostOverheatBar;
    [SerializeField]
    protected HUDElement _primOverheatBar;
    [SerializeField]
    LangText _primOverheatWarn, _boostOverheatWarn;
    [SerializeField, Header("Bars: Flash settings")]
    float _healthBarFlashTime = 1;
    [SerializeField]
    float _healthBarFlashRate = 3;
    [SerializeField]
    float _ammoBarFlashTime = 1;
    [SerializeField]
    float _ammoBarFlashRate = 3;
    [SerializeField]
    float _nanitesBarFlashTime = 1;
    [SerializeField]
    float _nanitesBarFlashRate = 3;
    [SerializeField]
    HUDElement _healthPacksCount;

    [SerializeField, Header("Targeting")]
    GameObject _bracketPrimaryPrefab, _bracketSecondaryPrefab;
    [SerializeField]
    GuiPulser _reticlePrimaryTargeting, _reticleSecondaryTargeting;
    [SerializeField]
    GuiPulser _bracketPrimaryTargeting, _bracketSecondaryTargeting;

    [SerializeField, Header("Sticky")]
    protected GuiSticky _stickyGui;
    [SerializeField]
    protected HUDDmgIndCtrl _screenDmgIndCtrl;

    [SerializeField, Header("Weapons")]
    protected HUDWepDisplay _leftWepDisplay;
    [SerializeField]
    protected HUDWepDisplay _rightWepDisplay;
    HUDWepDisplay _primWepDisplay, _secWepDisplay;

    [SerializeField, Header("Misc")]
    protected GameObject _hitIndicator;
    /// <summary>
    /// Seconds left before the hit indicator hides; OnDamageOther sets it to _hitIndicatorLifetime
    /// and Update counts it down.
    /// </summary>
    float _hitIndicatorTime = -1;
    [SerializeField]
    float _hitIndicatorLifetime = 0.05f;
    [SerializeField]
    protected HUDSensor _sensor;
    [SerializeField]
    Image _keyBlue, _keyYellow, _keyRed;
    [SerializeField]
    protected GameObject _messages;
    /// <summary>
    /// Cache behind msgInstances; BumpMsgs clears it so the child rows are fetched again.
    /// </summary>
    GuiHudMsg[] _msgInstances;
    bool _receiveMsgs;
    [SerializeField]
    GameObject _useablePrompt, _useableDetails;
    [SerializeField]
    LangText _useableName, _useableInfo;
    [SerializeField]
    Flasher _newCraftNote, _pickupFailNote;

    [SerializeField, Header("Fading")]
    bool _uiFade = true;
    [SerializeField]
    float _healthFadeTime = 10;
    [SerializeField]
    protected float _ammoFadeTime = 10;
    /// <summary>
    /// Seconds since the last health-relevant event; handlers set it to 0 to keep the health bar
    /// visible, and Update fades the bar once it passes _healthFadeTime.
    /// </summary>
    float _timeSinceHealth;
    /// <summary>
    /// True while the health bar is faded; while set, Update stops adding to _timeSinceHealth and
    /// waits for a handler to reset it to exactly 0.
    /// </summary>
    bool _healthFaded;
    float _timeSinceAmmo;
    bool _ammoFaded;

    [SerializeField, Header("Tutorial")]
    GameObject[] _tutHullGOs;
    [SerializeField]
    GameObject[] _tutEngGOs;
    [SerializeField]
    GameObject[] _tutBoostGOs;
    [SerializeField]
    GameObject[] _tutPickupsGOs;
    [SerializeField]
    GameObject[] _tutWepsGOs;
    [SerializeField]
    GameObject[] _tutLootGOs;
    [SerializeField]
    GameObject[] _tutInvGOs;
    [SerializeField]
    GameObject[] _tutHealthPickupGOs;
    [SerializeField]
    GameObject[] _tutHealthPackGOs;
    [SerializeField]
    GameObject[] _tutMapGOs;

    [SerializeField, Header("Sound: One Shot"), EventRef]
    string _switchPrimarySound;
    [SerializeField, EventRef]
    string _switchSecondarySound;
    [SerializeField, EventRef]
    string _switchItemSound;
    [SerializeField, EventRef]
    string _useHealthSound;
    [SerializeField, EventRef]
    string _useItemSound;
    [SerializeField, EventRef]
    string _switchFireModeSound;
    [SerializeField, EventRef]
    string _dryFireSound;
    [SerializeField, EventRef]
    string _overheatWeaponSound;
    [SerializeField, EventRef]
    string _overheatEngineSound;
    [SerializeField, EventRef]
    string _targetAcquired;
    [SerializeField, EventRef]
    string _targetLost;
    [SerializeField, EventRef]
    string _targetModeStarted;
    [SerializeField, EventRef]
    string _pickupKeySound;
    [SerializeField, EventRef]
    string _useCrateSound;
    [SerializeField, EventRef]
    string _pickupLogSound;

    [SerializeField, Header("Sound: Looping"), EventRef]
    string _healthAddLoop;
    [SerializeField, EventRef]
    string _healthSound;
    [SerializeField, EventRef]
    string _ammoSound;
    [SerializeField, EventRef]
    string _targetModeSound;
    /// <summary>
    /// Seconds the health warning loop keeps playing after the last PlayHealthSoundLoop call before
    /// Update stops it.
    /// </summary>
    [SerializeField]
    float _healthWarningSustainTime = 7.5f;

    /// <summary>
    /// Health warning loop, created on first access through healthSoundEvt.
    /// </summary>
    EventInstance _healthSoundEvt;
    ParameterInstance _healthSoundHealth;
    float _timeLastHealthWarn;
    /// <summary>
    /// Ammo loop created and started in SetupInventory; its "ammo" parameter gets the latest ammo
    /// fraction from OnAmmoUpdated.
    /// </summary>
    EventInstance _ammoSoundEvt;
    ParameterInstance _ammoSoundAmmo;
    /// <summary>
    /// Creates the looping instances used here and is asked to clean them up in PreDestroy.
    /// </summary>
    EventInstanceStorage _evtStore = new EventInstanceStorage();
    EventInstance _healthAddLoopInstance;
    EventInstance _targetModeSoundEvt;

    /// <summary>
    /// Slot 0 and slot 1 weapons per hardpoint group, plus the current hull, engine and item; the
    /// equip handlers keep these current so the previous module's listeners can be removed.
    /// </summary>
    protected IModule_Mediator _prim1, _prim2, _sec1, _sec2, _hull, _engine, _item;
    /// <summary>
    /// Slot index of the weapon shown for each group; equip and dequip events for other slots only
    /// update references and listeners.
    /// </summary>
    int _activePrimarySlot, _activeSecondarySlot;
    AmmoType _primAmmoType, _secAmmoType;
    Transform _targetPrimary;
    Collider _targetPrimaryCol;
    Transform _targetSecondary;
    Collider _targetSecondaryCol;
    GameObject[] _bracketsPrimary, _bracketsSecondary;
    /// <summary>
    /// Set by OnEquipHull and consumed by the next Update, which then reapplies the slot 0 weapons
    /// to the HUD.
    /// </summary>
    bool _hullEquippedThisFrame;

    [Inject]
    public IMsgMgr msgMgr { get; set; }
    [Inject]
    public ILevelMgr levelMgr { get; set; }
    [Inject]
    public IStatsMgr statsMgr { get; set; }

    /// <summary>
    /// Language object keys used when setting HUD, ammo, icon and message text.
    /// </summary>
    string kHudObj { get { return LangObjs.HUD; } }
    string kAmmoObj { get { return LangObjs.AMMOTYPE; } }
    string kAmmoIconObj { get { return LangObjs.ICONS_AMMO; } }
    string kMsgObj { get { return LangObjs.MESSAGES; } }

    protected override bool _switchable { get { return false; } }
    protected Flasher healthFlash {
        get {
            if(_healthFlash == null) {
                _healthFlash = _healthBar.GetComponent<Flasher>();
            }
            return _healthFlash;
        }
    }
    protected Flasher nanitesFlash {
        get {
            if(_nanitesFlash == null) {
                _nanitesFlash = _nanitesBar.GetComponentInChildren<Flasher>();
            }
            return _nanitesFlash;
        }
    }
    /// <summary>
    /// Not cached, so it always follows whichever bar _ammoBarPrim aliases after a layout change.
    /// </summary>
    protected Flasher ammoBarPrimFlash { get { return _ammoBarPrim.GetComponent<Flasher>(); } }
    protected Flasher ammoBarSecFlash { get { return _ammoBarSec.GetComponent<Flasher>(); } }

    /// <summary>
    /// Includes inactive children, so hidden message rows still take part in shifting.
    /// </summary>
    GuiHudMsg[] msgInstances {
        get {
            if(_msgInstances == null) {
                _msgInstances = _messages.GetComponentsInChildren<GuiHudMsg>(true);
            }
            return _msgInstances;
        }
    }
    public bool receiveMsgs { get { return _receiveMsgs; } set { _receiveMsgs = value; } }

    /// <summary>
    /// Created on first access through _evtStore, so callers such as StopHealthSoundLoop may be the
    /// ones that create the instance.
    /// </summary>
    EventInstance healthSoundEvt {
        get {
            if(_healthSoundEvt == null) {
                _healthSoundEvt = _evtStore.CreateInstance(_healthSound);
            }
            return _healthSoundEvt;
        }
    }
    /// <summary>
    /// Looked up once from the health loop under the parameter name "health"; OnHealthUpdated feeds
    /// it the health fraction.
    /// </summary>
    ParameterInstance healthSoundHealth {
        get {
            if(_healthSoundHealth == null) {
                healthSoundEvt.getParameter("health", out _healthSoundHealth);
            }
            return _healthSoundHealth;
        }
    }

    /// <summary>
    /// Stamps the time of the latest warning for Update to compare against
    /// _healthWarningSustainTime. The event is started only when it is not already playing or
    /// starting, so repeated hits extend the warning without restarting it.
    /// </summary>
    void PlayHealthSoundLoop() {
        _timeLastHealthWarn = time.time;
        PLAYBACK_STATE playbackState;
        healthSoundEvt.getPlaybackState(out playbackState);
        if(playbackState != PLAYBACK_STATE.PLAYING && playbackState != PLAYBACK_STATE.STARTING) {
            healthSoundEvt.start();
        }
    }
    /// <summary>
    /// Stops with fade-out unless the event is already stopping or stopped, so Update can call this
    /// every frame without reissuing the stop.
    /// </summary>
    void StopHealthSoundLoop() {
        PLAYBACK_STATE playbackState;
        healthSoundEvt.getPlaybackState(out playbackState);
        if(playbackState != PLAYBACK_STATE.STOPPING && playbackState != PLAYBACK_STATE.STOPPED) {
            healthSoundEvt.stop(STOP_MODE.ALLOWFADEOUT);
        }
    }

    #region Init
    /// <summary>
    /// Seeds every AmmoType with 0 ammo and max 1, so the dictionary lookups in SetPrimary and
    /// SetSecondary find each enum value. Widgets start in the mouse arrangement, with the primary
    /// on the left, until PostSetupPlayerID applies the player's setting.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        foreach(AmmoType t in Enum.GetValues(typeof(AmmoType))) {
            _ammos.Add(t, 0);
            _maxAmmos.Add(t, 1);
        }
        _primWepDisplay = _leftWepDisplay;
        _secWepDisplay = _rightWepDisplay;
        _ammoBarPrim = _ammoBarLeft;
        _ammoBarSec = _ammoBarRight;
        // Eight brackets per target, one for each box corner placed by UpdateTargetBrackets.
        _bracketsPrimary = new GameObject[8];
        for(int i = 0; i < 8; ++i) {
            _bracketsPrimary[i] = Instantiate(_bracketPrimaryPrefab);
        }
        _bracketsSecondary = new GameObject[8];
        for(int i = 0; i < 8; ++i) {
            _bracketsSecondary[i] = Instantiate(_bracketSecondaryPrefab);
        }
    }
    /// <summary>
    /// SetPrimary(null) and SetSecondary(null) rely on Awake having set the bar and display
    /// aliases. They run before base.Start, so the bars begin in their empty state.
    /// </summary>
    protected override void Start() {
        //init bars to have null set
        SetPrimary(null);
        SetSecondary(null);
        base.Start();
        // Created here rather than lazily; Update sets its 3D attributes without a null check, so
        // it expects Start to have run.
        _healthAddLoopInstance = _evtStore.CreateInstance(_healthAddLoop);
    }
    #endregion
    #region Setup
    /// <summary>
    /// mod must also be an IPlayer_Model, because the nanite total is read through a direct cast
    /// that throws otherwise. The refresh calls come after the listeners are added, so whatever
    /// they raise reaches this HUD.
    /// </summary>
    public void SetupChassis(IChassis_Model mod, IPlayer_Mediator med) {
        mod.onUpdateAmmo.AddListener(OnAmmoUpdated);
        mod.onUpdateMaxAmmo.AddListener(OnMaxAmmoUpdated);
        mod.onUpdateHealth.AddListener(OnHealthUpdated);
        mod.RefreshAmmo();
        mod.RefreshHealth();

        //listen for events
        med.onDamageOther.AddListener(OnDamageOther);
        med.onTargetUseable.AddListener(OnTargetUseable);
        med.onDetargetUseable.AddListener(OnDetargetUseable);
        med.onUseUseable.AddListener(OnUseUseable);
        med.onPickupLog.AddListener(OnPickupLog);
        med.onTargetPickup.AddListener(OnTargetPickup);
        med.onDetargetPickup.AddListener(OnDetargetPickup);
        med.onPickup.AddListener(OnPickupItem);
        med.onPickupKey.AddListener(OnPickupKey);
        med.onAddHealth.AddListener(OnAddHealth);
        med.onPickupItemFail.AddListener(OnPickupItemFail);

        //init perkadds
        int nanis = ((IPlayer_Model)mod).totalNanites;
        // Derives the perk span for the current total and shows progress within it; OnAmmoUpdated
        // moves the span when the total passes _nextPerkBound.
        levelMgr.PerkBounds(nanis, out _prevPerkBound, out _nextPerkBound);
        _nanitesBar.val = nanis - _prevPerkBound;
        _nanitesBar.max = _nextPerkBound - _prevPerkBound;
    }
    /// <summary>
    /// Subscribes to equip, dequip, item and crafting events, then starts the ammo loop with its
    /// "ammo" parameter at 1; the parameter step is skipped if the event does not expose it.
    /// </summary>
    public void SetupInventory(IInventory inv) {
        inv.postEquipHull.AddListener(OnEquipHull);
        inv.postEquipEngine.AddListener(OnEquipEngine);
        inv.postEquipPrimary.AddListener(OnEquipPrimary);
        inv.postEquipSecondary.AddListener(OnEquipSecondary);
        inv.onDequipPrimary.AddListener(OnDequipPrimary);
        inv.onDequipSecondary.AddListener(OnDequipSecondary);
        inv.onUpdateItems.AddListener(OnUpdateItems);
        inv.onUseItem.AddListener(OnUseItem);
        inv.onItemUseFail.AddListener(OnItemUseFail);
        inv.onUpdateCraftables.AddListener(OnUpdateCraftables);

        _ammoSoundEvt = _evtStore.CreateInstance(_ammoSound);
        _ammoSoundEvt.getParameter("ammo", out _ammoSoundAmmo);
        if(_ammoSoundAmmo != null) {
            _ammoSoundAmmo.setValue(1);
        }
        _ammoSoundEvt.start();
        // Only created here; the manual targeting handlers start and stop it, so they need
        // SetupInventory to have run.
        _targetModeSoundEvt = _evtStore.CreateInstance(_targetModeSound);
    }

    void OnUpdateCraftables(Dictionary<IBlueprint, List<List<IModule_Mediator>>> craftables, bool delta) {
        // Flashes the note only when the update reports a change, not on a full refresh.
        if(delta) {
            _newCraftNote.Flash(1, 4, true, false, -1, 1, 2);
        }
    }

    void OnPickupItemFail(ItemPickup ip) {
        _pickupFailNote.Flash(1, 4, true, false, -1, 1, 2);
    }

    /// <summary>
    /// Registers for routed messages, then applies the player's layout at once and again on every
    /// later change.
    /// </summary>
    protected override void PostSetupPlayerID(PlayerID pid) {
        base.PostSetupPlayerID(pid);
        msgMgr.RegisterPlayer(this, pid);
        _hudWeaponsLayout = injectionBinder.GetInstance<ISetting<HudWeaponsLayout>>(pid);
        _hudWeaponsLayout.onChange.AddListener(OnChangeWeaponLayout);
        OnChangeWeaponLayout(_hudWeaponsLayout.val);
    }

    void OnPickupItem(ItemPickup pu, Transform t) {
    }

    /// <summary>
    /// The message gets the colour name and a composed door-key language key as fields. Only blue,
    /// yellow and red light an icon; any other colour just shows the message.
    /// </summary>
    void OnPickupKey(DoorKey key, Transform t) {
        OnReceiveMsg(kMsgObj, "pickup_key", new string[] { key.colour.ToString(), LangText.ToCompKey(LangObjs.DOORKEYS, key.colour.ToString()) });
        Play(_pickupKeySound);
        switch(key.colour) {
            case DoorKeyColour.BLUE:
            _keyBlue.enabled = true;
            break;
            case DoorKeyColour.YELLOW:
            _keyYellow.enabled = true;
            break;
            case DoorKeyColour.RED:
            _keyRed.enabled = true;
            break;
        }
    }


    /// <summary>
    /// Points the sticky GUI at the camera chosen after the stereo switch.
    /// </summary>
    protected override void PostSwitchStereo() {
        base.PostSwitchStereo();
        _stickyGui.cam = _cam.transform;
    }
    #endregion
    #region HUD Callbacks
    /// <summary>
    /// A positive change is merged into the first message row that accepts it through
    /// TryUpdateHealth; otherwise all rows shift down and row 0 gets a new message. The bar and
    /// sound change only when the value or max differs. For example, 30 of 120 sets the sound
    /// parameter to 0.25. A drop starts the warning loop, and anything else flashes the bar.
    /// </summary>
    protected void OnHealthUpdated(FloatEvent health, PlayerID pid) {
        if(receiveMsgs) {
            float change = health.newValue - health.oldValue;
            if(change > 0) {
                bool found = false;
                foreach(GuiHudMsg msg in msgInstances) {
                    if(msg.TryUpdateHealth(change)) {
                        found = true;
                        break;
                    }
                }
                if(!found) {
                    BumpMsgs();
                    msgInstances[0].SetHealthMsg(kMsgObj, "pickup_ammo", change, string.Empty);
                }
            }
        }
        // Skipping identical updates means a repeated event neither resets the fade timer nor
        // flashes the bar.
        if(_healthBar.val != health.newValue || _healthBar.max != health.maxValue) {
            _healthBar.val = health.newValue;
            _healthBar.max = health.maxValue;
            healthSoundHealth.setValue(health.newValue / health.maxValue);
            if(health.newValue < health.oldValue) {
                PlayHealthSoundLoop();
                _timeSinceAmmo = 0;
            } else {
                healthFlash.Flash(_healthBarFlashTime, _healthBarFlashRate, false, false, -1, -1, -1);
            }
            _timeSinceHealth = 0;
        }
    }

    /// <summary>
    /// Stores the amount for every type, then updates the primary and secondary bars independently,
    /// since both weapons can share a type. Nanite events also move the perk bar. A rise from 10.4
    /// to 12.6 rounds to a delta of 2 and posts or merges a pickup message, while auto-regenerated
    /// ammo never posts one.
    /// </summary>
    protected void OnAmmoUpdated(AmmoEvent ammo, PlayerID pid, IModule_Mediator expender) {
        _ammos[ammo .ammoType] = ammo.newAmmo;
        if(ammo.ammoType == _primAmmoType) {
            _ammoBarPrim.val = ammo.newAmmo;
            if(ammo.newAmmo > ammo.oldAmmo) {
                ammoBarPrimFlash.Flash(_ammoBarFlashTime, _ammoBarFlashRate, true, false, -1, -1, -1);
            }
        }
        if(ammo.ammoType == _secAmmoType) {
            _ammoBarSec.val = ammo.newAmmo;
            if(ammo.newAmmo > ammo.oldAmmo) {
                ammoBarSecFlash.Flash(_ammoBarFlashTime, _ammoBarFlashRate, true, false, -1, -1, -1);
            }
        }
        // Nanite progress needs the chassis model to read totalNanites, so events without an
        // expender or chassis model leave the perk bar as it was.
        if(ammo.ammoType == AmmoType.NANITES && expender != null && expender.chassisModel != null) {
            int nanis = ((IPlayer_Model)expender.chassisModel).totalNanites;
            // Crossing the upper bound fetches the next span, flashes the bar and adds one perk
            // icon; the bounds are recomputed only here, not when the total falls.
            if(nanis > _nextPerkBound) {
                levelMgr.PerkBounds(nanis, out _prevPerkBound, out _nextPerkBound);
                _nanitesBar.max = _nextPerkBound - _prevPerkBound;
                nanitesFlash.Flash(_nanitesBarFlashTime, _nanitesBarFlashRate, true, false, -1, -1, -1);
                Instantiate(_perkAddedIconPrefab).transform.SetParent(_perkAddedIconList, false);
            }
            _nanitesBar.val = nanis - _prevPerkBound;
        }
        if(_ammoSoundAmmo != null) {
            // Uses the fraction of whichever type this event carries, not only the type of a shown
            // weapon.
            _ammoSoundAmmo.setValue(ammo.newAmmo / ammo.maxAmmo);
        }
        if(receiveMsgs && !ammo.autoRegen) {
            // Rounding keeps small fractional gains from producing messages; a gain of 0.4 rounds
            // to 0 and posts nothing.
            float delta = Mathf.Round(ammo.newAmmo - ammo.oldAmmo);
            if(delta > 0) {
                bool found = false;
                foreach(GuiHudMsg msg in msgInstances) {
                    if(msg.TryUpdateAmmo(ammo.ammoType, delta)) {
                        found = true;
                        break;
                    }
                }
                if(!found) {
                    BumpMsgs();
                    msgInstances[0].SetAmmoMsg(kMsgObj, "pickup_ammo", ammo.ammoType, delta, string.Empty);
                }
            }
        }
        if(ammo.oldAmmo > ammo.newAmmo) {
            _timeSinceHealth = 0;
        }
        _timeSinceAmmo = 0;
    }
    /// <summary>
    /// Records the new max for the type and applies it to any bar currently showing that type.
    /// </summary>
    protected void OnMaxAmmoUpdated(AmmoEvent ammo, PlayerID pid, IModule_Mediator updatedBy) {
        _maxAmmos[ammo.ammoType] = ammo.maxAmmo;
        if(ammo.ammoType == _primAmmoType) {
            _ammoBarPrim.max = ammo.maxAmmo;
        }
        if(ammo.ammoType == _secAmmoType) {
            _ammoBarSec.max = ammo.maxAmmo;
        }
        _timeSinceAmmo = 0;
    }
    /// <summary>
    /// Fire mode changes only reach the primary weapon display.
    /// </summary>
    protected void OnSwitchFireMode(FireMode fm) {
        Play(_switchFireModeSound);
        _primWepDisplay.OnSwitchFireMode(fm);
    }

    /// <summary>
    /// Switching weapons resets the ammo fade timer so the bars reappear.
    /// </summary>
    protected void OnSwitchPrimary(IModule_Mediator mod) {
        Play(_switchPrimarySound);
        SetPrimary(mod);
        _timeSinceAmmo = 0;
    }
    protected void OnSwitchSecondary(IModule_Mediator mod) {
        Play(_switchSecondarySound);
        SetSecondary(mod);
        _timeSinceAmmo = 0;
    }
    /// <summary>
    /// Captures the shown weapons before the aliases are reassigned, then reapplies them so they
    /// appear on their new sides; a side with no weapon is not reapplied. Layout values other than
    /// MOUSE and CONTROLLER leave the aliases unchanged.
    /// </summary>
    private void OnChangeWeaponLayout(HudWeaponsLayout layout) {
        IModuleWeapon_Mediator priWep = _primWepDisplay.weapon;
        IModuleWeapon_Mediator secWep = _secWepDisplay.weapon;
        switch(layout) {
            case HudWeaponsLayout.MOUSE:
            _primWepDisplay = _leftWepDisplay;
            _secWepDisplay = _rightWepDisplay;
            _ammoBarPrim = _ammoBarLeft;
            _ammoBarSec = _ammoBarRight;
            break;
            case HudWeaponsLayout.CONTROLLER:
            _primWepDisplay = _rightWepDisplay;
            _secWepDisplay = _leftWepDisplay;
            _ammoBarPrim = _ammoBarRight;
            _ammoBarSec = _ammoBarLeft;
            break;
        }
        if(priWep != null) {
            SetPrimary(priWep);
        }
        if(secWep != null) {
            SetSecondary(secWep);
        }
    }
    protected void OnBuffHull(BuffData bd) {
    }
    protected void OnBuffDamage(BuffData bd) {
    }
    /// <summary>
    /// Resets both fade timers so the health and ammo bars show after a hit.
    /// </summary>
    protected void OnDamaged(DamageEvent de, ShakeEvent? se) {
        _screenDmgIndCtrl.OnDamage(de);
        _sensor.OnDamage(de);
        _timeSinceAmmo = 0;
        _timeSinceHealth = 0;
    }
    /// <summary>
    /// Shows the hit indicator and restarts its countdown, so steady hits keep it lit until
    /// _hitIndicatorLifetime passes with none.
    /// </summary>
    protected void OnDamageOther(DamageEvent de, bool dead) {
        _hitIndicator.SetActive(true);
        _hitIndicatorTime = _hitIndicatorLifetime;
    }

    /// <summary>
    /// Only toggles the warning; the heat bar itself is driven by OnUpdateEngineHeat.
    /// </summary>
    protected void OnOverheatEngine(bool overheat) {
        if(overheat) {
            Play(_overheatEngineSound);
            _boostOverheatWarn.gameObject.SetActive(true);
        } else {
            _boostOverheatWarn.gameObject.SetActive(false);
        }
    }
    protected void OnUpdateEngineHeat(FloatEvent h) {
        _boostOverheatBar.max = h.maxValue;
        _boostOverheatBar.val = h.newValue;
    }

    protected void OnOverheatPrimary(bool overheat) {
        if(overheat) {
            Play(_overheatWeaponSound);
            _primOverheatWarn.gameObject.SetActive(true);
        } else {
            _primOverheatWarn.gameObject.SetActive(false);
        }
        _timeSinceAmmo = 0;
    }
    /// <summary>
    /// Also resets the ammo fade timer, so the ammo bars show while the primary weapon's heat
    /// changes.
    /// </summary>
    protected void OnUpdatePrimaryHeat(FloatEvent h) {
        _primOverheatBar.max = h.maxValue;
        _primOverheatBar.val = h.newValue;
        _timeSinceAmmo = 0;
    }
    #endregion
    #region Useable 
    /// <summary>
    /// The prompt is always shown; name and details appear only when the useable provides info.
    /// </summary>
    protected void OnTargetUseable(IUseable u) {
        _useablePrompt.SetActive(true);
        if(u.info != null) {
            _useableDetails.SetActive(true);
            _useableName.Set(u.label, null);
            _useableInfo.Set(u.info, null);
        }
    }
    /// <summary>
    /// Hides both prompt and details, whichever useable was left.
    /// </summary>
    protected void OnDetargetUseable(IUseable u) {
        _useablePrompt.SetActive(false);
        _useableDetails.SetActive(false);
    }
    /// <summary>
    /// Only crate useables play a sound here.
    /// </summary>
    protected void OnUseUseable(IUseable u) {
        if(u.type == UseableType.CRATE) {
            Play(_useCrateSound);
        }
    }

    protected void OnPickupLog(TextLog log) {
        Play(_pickupLogSound);
    }
    #endregion
    #region Pickups
    protected void OnTargetPickup(ItemPickup pu, Transform trans) {
        
    }
    protected void OnDetargetPickup(ItemPickup pu, Transform trans) {
    }
    #endregion
    #region Targeting
    /// <summary>
    /// Starts the target-mode loop unless it is already starting, and stops it with fade-out when
    /// targeting ends; the secondary handler shares the same loop instance.
    /// </summary>
    void OnManualTargetingPrimary(bool on) {
        if(on) {
            _reticlePrimaryTargeting.gameObject.SetActive(true);
            PLAYBACK_STATE state;
            _targetModeSoundEvt.getPlaybackState(out state);
            if(state != PLAYBACK_STATE.STARTING) {
                _targetModeSoundEvt.start();
            }
            Play(_targetModeStarted);
        } else {
            _reticlePrimaryTargeting.gameObject.SetActive(false);
            _targetModeSoundEvt.stop(STOP_MODE.ALLOWFADEOUT);
        }
        _timeSinceAmmo = 0;
    }
    void OnManualTargetingSecondary(bool on) {
        if(on) {
            _reticleSecondaryTargeting.gameObject.SetActive(true);
            PLAYBACK_STATE state;
            _targetModeSoundEvt.getPlaybackState(out state);
            if(state != PLAYBACK_STATE.STARTING) {
                _targetModeSoundEvt.start();
            }
            Play(_targetModeStarted);
        } else {
            _reticleSecondaryTargeting.gameObject.SetActive(false);
            _targetModeSoundEvt.stop(STOP_MODE.ALLOWFADEOUT);
        }
        _timeSinceAmmo = 0;
    }
    /// <summary>
    /// A non-null target gets its first child collider, and the brackets are placed at once and
    /// shown only if a collider exists. A null target plays the lost sound and leaves the marker
    /// and brackets for Update to hide on its next frame.
    /// </summary>
    void OnManualSelectTargetPrimary(Transform t) {
        _targetPrimary = t;
        if(t != null) {
            _targetPrimaryCol = t.GetComponentInChildren<Collider>();
            UpdateTargetBrackets(_bracketsPrimary, _targetPrimaryCol);
            ActivateTargetBrackets(_bracketsPrimary, _targetPrimaryCol != null);
            _bracketPrimaryTargeting.gameObject.SetActive(true);
            _reticlePrimaryTargeting.Pulse();
            Play(_targetAcquired);
        } else {
            Play(_targetLost);
        }
        _timeSinceAmmo = 0;
    }
    /// <summary>
    /// Same flow as the primary handler, with the secondary marker and reticle both pulsed.
    /// </summary>
    void OnManualSelectTargetSecondary(Transform t) {
        _targetSecondary = t;
        if(t != null) {
            _targetSecondaryCol = t.GetComponentInChildren<Collider>();
            UpdateTargetBrackets(_bracketsSecondary, _targetSecondaryCol);
            ActivateTargetBrackets(_bracketsSecondary, _targetSecondaryCol != null);
            _bracketSecondaryTargeting.gameObject.SetActive(true);
            _bracketSecondaryTargeting.Pulse();
            _reticleSecondaryTargeting.Pulse();
            Play(_targetAcquired);
        } else {
            Play(_targetLost);
        }
        _timeSinceAmmo = 0;
    }
    #endregion
    #region Tutorial
    /// <summary>
    /// Turns every object in the array on or off.
    /// </summary>
    void ActivateTutGOs(GameObject[] gos, bool on) {
        foreach(GameObject go in gos) {
            go.SetActive(on);
        }
    }
    /// <summary>
    /// Lets _evtStore clean up the sound instances it created before the object goes away.
    /// </summary>
    protected override void PreDestroy() {
        base.PreDestroy();
        _evtStore.Cleanup();
    }
    #endregion

    /// <summary>
    /// For null, resets the bar to 0 against max 9999 with white colour, a blank label, no weapon
    /// and a hidden overheat warning. Otherwise mod must be an IModuleWeapon_Mediator, and its ammo
    /// type selects the cached amount, max and colour.
    /// </summary>
    private void SetPrimary(IModule_Mediator mod) {
        //would like to check for prim1 nulls but there's no good place where the hud & mod are both ready
        if(mod == null) {
            _ammoBarPrim.val = 0;
            _ammoBarPrim.max = 9999;
            _ammoBarPrim.col = Color.white;
            _ammoBarPrim.SetLabel(" ", " ", null, null);
            _primWepDisplay.weapon = null;
            _primOverheatBar.val = 0;
            _primOverheatWarn.gameObject.SetActive(false);
        } else {

            IModuleWeapon_Mediator prim1 = mod as IModuleWeapon_Mediator;
            //ammo type
            _primAmmoType = prim1.ammoType;
            _ammoBarPrim.val = _ammos[_primAmmoType];
            _ammoBarPrim.max = _maxAmmos[_primAmmoType];
            _ammoBarPrim.col = _ammoColors[_primAmmoType];
            _ammoBarPrim.SetLabel(kAmmoIconObj, Tools.ToString(_primAmmoType));
            //overheating
            //remove old listener
            if(_activePrimarySlot == 0 && _prim1 != null) {
                (_prim1 as IModuleWeapon_Mediator).onUpdateHeat.RemoveListener(OnUpdatePrimaryHeat);
            } else if(_activePrimarySlot == 1 && _prim2 != null) {
                (_prim2 as IModuleWeapon_Mediator).onUpdateHeat.RemoveListener(OnUpdatePrimaryHeat);
            }
            // Just before this, the heat listener is removed from the weapon in the slot that was
            // active until now, which works because _activePrimarySlot is only updated at the end
            // of this branch.
            prim1.onUpdateHeat.AddListener(OnUpdatePrimaryHeat);
            _primOverheatBar.col = Color.white;
            _primOverheatBar.val = 0;
            // The warning text names the weapon's ammo type through a composed icon key.
            _primOverheatWarn.Set(kHudObj, "overheat_weapon", new string[] { LangText.ToCompKey(kAmmoIconObj, Tools.ToString(prim1.ammoType)) }, string.Empty);
            _primOverheatWarn.gameObject.SetActive(false);
            //weapon
            _primWepDisplay.weapon = prim1;
            //active slot. this allows us to keep track of the level of the weapon in this slot between upgrades. 
            _activePrimarySlot = mod.currentSlot;
        }
    }
    /// <summary>
    /// Mirrors SetPrimary for the secondary group without overheat handling; null clears the bar
    /// and the display.
    /// </summary>
    private void SetSecondary(IModule_Mediator mod) {
        if(mod == null) {
            _ammoBarSec.val = 0;
            _ammoBarSec.max = 9999;
            _ammoBarSec.col = Color.white;
            _ammoBarSec.SetLabel(" ", " ", null, null);
            _secWepDisplay.weapon = null;
        } else {
            IModuleWeapon_Mediator sec = mod as IModuleWeapon_Mediator;
            _secAmmoType = sec.ammoType;
            _ammoBarSec.val = _ammos[_secAmmoType];
            _ammoBarSec.max = _maxAmmos[_secAmmoType];
            _ammoBarSec.col = _ammoColors[_secAmmoType];
            _ammoBarSec.SetLabel(kAmmoIconObj, Tools.ToString(_secAmmoType));
            _secWepDisplay.weapon = mod as IModuleWeapon_Mediator;
            //active slot. this allows us to keep track of the level of the weapon in this slot between upgrades. 
            _activeSecondarySlot = mod.currentSlot;
        }
    }
    /// <summary>
    /// A previous, different hull loses this HUD's listeners before the new one gains them, so
    /// damage and switch events come from the equipped hull. mod must be an IModuleHull_Mediator.
    /// The shown weapons are refreshed on the next Update through _hullEquippedThisFrame.
    /// </summary>
    protected void OnEquipHull(IModule_Mediator mod, int slotID, bool hullActivating) {
        //clean up old hull
        if(_hull != null && mod != _hull) {
            IModuleHull_Mediator _h = (_hull as IModuleHull_Mediator);
            _h.onDamaged.RemoveListener(OnDamaged);
            _h.hardpoints.primaries.onSwitchFireMode.RemoveListener(OnSwitchFireMode);
            _h.hardpoints.primaries.onSwitch.RemoveListener(OnSwitchPrimary);
            _h.hardpoints.secondaries.onSwitch.RemoveListener(OnSwitchSecondary);
        }
        IModuleHull_Mediator hull = mod as IModuleHull_Mediator;
        hull.onDamaged.AddListener(OnDamaged);
        hull.hardpoints.primaries.onSwitchFireMode.AddListener(OnSwitchFireMode);
        hull.hardpoints.primaries.onSwitch.AddListener(OnSwitchPrimary);
        hull.hardpoints.secondaries.onSwitch.AddListener(OnSwitchSecondary);
        _hull = hull;
        _healthBar.max = hull.maxHealth;
        _hullEquippedThisFrame = true;
    }
    /// <summary>
    /// Unlike the hull, the old engine's listeners are removed even when the same engine is
    /// equipped again, then added back.
    /// </summary>
    protected void OnEquipEngine(IModule_Mediator mod, int slotID, bool hullActivating) {
        IModuleEngine_Mediator engine = mod as IModuleEngine_Mediator;
        if(_engine != null) {
            //clean up old engine
            IModuleEngine_Mediator _e = (_engine as IModuleEngine_Mediator);
            _e.onOverheat.RemoveListener(OnOverheatEngine);
            _e.onUpdateHeat.RemoveListener(OnUpdateEngineHeat);
        }
        _engine = mod;
        engine.onOverheat.AddListener(OnOverheatEngine);
        engine.onUpdateHeat.AddListener(OnUpdateEngineHeat);
        _boostOverheatBar.val = 0;
        _boostOverheatWarn.gameObject.SetActive(false);
        _boostOverheatWarn.Set(kHudObj, "overheat_boost", null, string.Empty);
    }
    /// <summary>
    /// slotID 0 fills _prim1 and any other value fills _prim2. A different weapon previously in
    /// that slot loses all five listeners and the new one gains them. The new weapon is shown only
    /// when its slot is the active one.
    /// </summary>
    protected void OnEquipPrimary(IModule_Mediator mod, int slotID, bool hullActivating) {
        IModuleWeapon_Mediator oldMod = null;
        //assign references
        if(slotID == 0) {
            //clean up old weapon
            if(_prim1 != null && mod != _prim1) {
                oldMod = _prim1 as IModuleWeapon_Mediator;
            }
            _prim1 = mod;
        } else {
            //clean up old weapon
            if(_prim2 != null && mod != _prim2) {
                oldMod = _prim2 as IModuleWeapon_Mediator;
            }
            _prim2 = mod;
        }
        if(oldMod != null) {
            oldMod.onOverheat.RemoveListener(OnOverheatPrimary);
            oldMod.onManualTargeting.RemoveListener(OnManualTargetingPrimary);
            oldMod.onSelectTarget.RemoveListener(OnManualSelectTargetPrimary);
            oldMod.onUpdateHeat.RemoveListener(OnUpdatePrimaryHeat);
            oldMod.onDryFire.RemoveListener(OnDryFire);
        }

        //new weapon setup

        IModuleWeapon_Mediator newMod = mod as IModuleWeapon_Mediator;
        newMod.onManualTargeting.AddListener(OnManualTargetingPrimary);
        newMod.onSelectTarget.AddListener(OnManualSelectTargetPrimary);
        //overheat bar
        newMod.onOverheat.AddListener(OnOverheatPrimary);
        newMod.onUpdateHeat.AddListener(OnUpdatePrimaryHeat);
        newMod.onDryFire.AddListener(OnDryFire);
        //if this is the active slot, apply it
        if(slotID == _activePrimarySlot) {
            SetPrimary(mod);
        }
        _timeSinceAmmo = 0;
    }
    /// <summary>
    /// Removes the overheat and targeting listeners; when the slot is the active one,
    /// SetPrimary(null) clears the primary bar and display.
    /// </summary>
    protected void OnDequipPrimary(IModule_Mediator mod, int slotID, bool hullActivating) {
        //remove unneeded listeners on current assignment
        IModuleWeapon_Mediator prim = mod as IModuleWeapon_Mediator;

        prim.onOverheat.RemoveListener(OnOverheatPrimary);
        prim.onManualTargeting.RemoveListener(OnManualTargetingPrimary);
        prim.onSelectTarget.RemoveListener(OnManualSelectTargetPrimary);
        //if this is the active slot, clear out our status
        if(slotID == _activePrimarySlot) {
            SetPrimary(null);
        }
    }
    /// <summary>
    /// Same slot rule as OnEquipPrimary, using _sec1 and _sec2, with only the targeting and
    /// dry-fire listeners.
    /// </summary>
    protected void OnEquipSecondary(IModule_Mediator mod, int slotID, bool hullActivating) {
        IModuleWeapon_Mediator oldMod = null;
        //assign references
        if(slotID == 0) {
            //clean up old weapon
            if(_sec1 != null && mod != _sec1) {
                oldMod = _sec1 as IModuleWeapon_Mediator;
            }
            _sec1 = mod;
        } else {
            //clean up old weapon
            if(_sec2 != null && mod != _sec2) {
                oldMod = _sec2 as IModuleWeapon_Mediator;
            }
            _sec2 = mod;
        }
        if(oldMod != null) {
            oldMod.onManualTargeting.RemoveListener(OnManualTargetingSecondary);
            oldMod.onSelectTarget.RemoveListener(OnManualSelectTargetSecondary);
            oldMod.onDryFire.RemoveListener(OnDryFire);
        }

        //new weapon setup
        IModuleWeapon_Mediator newMod = mod as IModuleWeapon_Mediator;
        newMod.onManualTargeting.AddListener(OnManualTargetingSecondary);
        newMod.onSelectTarget.AddListener(OnManualSelectTargetSecondary);
        newMod.onDryFire.AddListener(OnDryFire);
        //if this is the active slot, apply it
        if(slotID == _activeSecondarySlot) {
            SetSecondary(mod);
        }
        _timeSinceAmmo = 0;
    }
    protected void OnDequipSecondary(IModule_Mediator mod, int slotID, bool hullActivating) {
        //remove unneeded listeners on current assignment
        IModuleWeapon_Mediator sec = mod as IModuleWeapon_Mediator;

        sec.onManualTargeting.RemoveListener(OnManualTargetingSecondary);
        sec.onSelectTarget.RemoveListener(OnManualSelectTargetSecondary);
        //if this is the active slot, clear out our status
        if(slotID == _activeSecondarySlot) {
            SetSecondary(null);
        }
    }
    /// <summary>
    /// Plays at this HUD's transform; primary and secondary weapons share this handler.
    /// </summary>
    void OnDryFire(IModuleWeapon_Mediator wep) {
        Sound.PlayLocal(_dryFireSound, transform, null, 0);
    }

    /// <summary>
    /// Health items skip the use sound here, since their feedback comes through OnAddHealth.
    /// </summary>
    protected void OnUseItem(IModuleItem_Mediator item) {
        item.onUpdate.AddListener(OnItemUpdate);
        item.onExpire.AddListener(OnItemExpire);
        if(!item.isHealth) {
            Play(_useItemSound);
        }
    }
    /// <summary>
    /// Mode 0 plays a one-shot, 1 starts the add-health loop if it is not already playing or
    /// starting, and -1 stops it with fade-out; any other value does nothing.
    /// </summary>
    protected void OnAddHealth(int mode) {

        switch(mode) {
            case 0:
            Play(_useHealthSound);
            break;
            case 1:
            PLAYBACK_STATE playbackState;
            _healthAddLoopInstance.getPlaybackState(out playbackState);
            if(playbackState != PLAYBACK_STATE.PLAYING && playbackState != PLAYBACK_STATE.STARTING) {
                _healthAddLoopInstance.start();
            }
            break;
            case -1:
            _healthAddLoopInstance.getPlaybackState(out playbackState);
            if(playbackState != PLAYBACK_STATE.STOPPING && playbackState != PLAYBACK_STATE.STOPPED) {
                _healthAddLoopInstance.stop(STOP_MODE.ALLOWFADEOUT);
            }
            break;
        }

    }
    /// <summary>
    /// Counts health items across the whole list regardless of the current index and mode; an empty
    /// list shows 0.
    /// </summary>
    protected void OnUpdateItems(List<IModuleItem_Mediator> items, int current, UpdateItemMode mode) {
        //count health packs
        int count = 0;
        foreach(IModuleItem_Mediator item in items) {
            if(item.isHealth) {
                count++;
            }
        }
        _healthPacksCount.val = count;
    }
    protected void OnItemUpdate(IModuleItem_Mediator item, FloatEvent data) {
    }
    protected void OnItemExpire(IModuleItem_Mediator item) {
    }
    protected void OnItemUseFail(IModuleItem_Mediator item) {

    }

    /// <summary>
    /// Ignored while receiveMsgs is false; otherwise the rows shift down and the new message goes
    /// into row 0.
    /// </summary>
    public void OnReceiveMsg(string obj, string key, string[] fields) {
        if(receiveMsgs) {
            BumpMsgs();
            msgInstances[0].SetMiscMsg(obj, key, fields, null, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Refetches the rows, then copies each row into the next one, working from the end so no row
    /// is overwritten before it is copied. With three rows, row 2 takes row 1 and row 1 takes row
    /// 0, leaving row 0 for the caller. The oldest message is dropped.
    /// </summary>
    private void BumpMsgs() {
        _msgInstances = null;
        for(int i = msgInstances.Length - 1; i > 0; --i) {
            msgInstances[i].CopyMsg(msgInstances[i - 1]);
        }
    }
    private void ActivateTargetBrackets(GameObject[] brackets, bool active) {
        for(int i = 0; i < 8; ++i) {
            brackets[i].SetActive(active);
        }
    }
    /// <summary>
    /// A BoxCollider uses its local center and half sizes, turned into world points by
    /// TransformPoint so the target's rotation and scale apply. Any other collider uses its world
    /// axis-aligned bounds and the world axes. A null collider leaves the brackets where they were.
    /// </summary>
    private void UpdateTargetBrackets(GameObject[] brackets, Collider tgtCol) {
        if(tgtCol == null) {
            return;
        }
        BoxCollider col = tgtCol as BoxCollider;
        Vector3 center;
        float width, height, length;
        Transform userT = null;
        Vector3 f_forward, f_right, f_up;

        if(col != null) {
            center = col.center;
            width = col.size.x / 2;
            height = col.size.y / 2;
            length = col.size.z / 2;
            userT = col.transform;
            f_forward = userT.forward;
            f_right = userT.right;
            f_up = userT.up;
        } else {
            Bounds bounds = tgtCol.bounds;
            center = bounds.center;
            width = bounds.extents.x;
            height = bounds.extents.y;
            length = bounds.extents.z;
            f_forward = Vector3.forward;
            f_right = Vector3.right;
            f_up = Vector3.up;
        }

        // For a box of size (2, 4, 6) the half sizes are 1, 2 and 3, so this first corner is
        // center plus (-1, 2, 3). Corners 1 to 4 lie on the +length face and 5 to 8 on the -length
        // face, and each rotation is built from the same axes so the brackets turn with the
        // target.
        Vector3 pos1 = center + new Vector3(-width, height, length);
        if(userT) {
            pos1 = userT.TransformPoint(pos1);
        }
        Quaternion rot1 = Quaternion.LookRotation(-f_forward, -f_up);

        Vector3 pos2 = center + new Vector3(width, height, length);
        if(userT) {
            pos2 = userT.TransformPoint(pos2);
        }
        Quaternion rot2 = Quaternion.LookRotation(-f_right, -f_up);

        Vector3 pos3 = center + new Vector3(width, -height, length);
        if(userT) {
            pos3 = userT.TransformPoint(pos3);
        }
        Quaternion rot3 = Quaternion.LookRotation(-f_forward, f_up);

        Vector3 pos4 = center + new Vector3(-width, -height, length);
        if(userT) {
            pos4 = userT.TransformPoint(pos4);
        }
        Quaternion rot4 = Quaternion.LookRotation(f_right, f_up);

        Vector3 pos5 = center + new Vector3(-width, height, -length);
        if(userT) {
            pos5 = userT.TransformPoint(pos5);
        }
        Quaternion rot5 = Quaternion.LookRotation(f_right, -f_up);

        Vector3 pos6 = center + new Vector3(width, height, -length);
        if(userT) {
            pos6 = userT.TransformPoint(pos6);
        }
        Quaternion rot6 = Quaternion.LookRotation(f_forward, -f_up);

        Vector3 pos7 = center + new Vector3(width, -height, -length);
        if(userT) {
            pos7 = userT.TransformPoint(pos7);
        }
        Quaternion rot7 = Quaternion.LookRotation(-f_right, f_up);

        Vector3 pos8 = center + new Vector3(-width, -height, -length);
        if(userT) {
            pos8 = userT.TransformPoint(pos8);
        }
        Quaternion rot8 = Quaternion.LookRotation(f_forward, f_up);


        // Bracket i receives corner i+1, so the array order must match the corner order above.
        brackets[0].transform.position = pos1;
        brackets[0].transform.rotation = rot1;

        brackets[1].transform.position = pos2;
        brackets[1].transform.rotation = rot2;

        brackets[2].transform.position = pos3;
        brackets[2].transform.rotation = rot3;

        brackets[3].transform.position = pos4;
        brackets[3].transform.rotation = rot4;

        brackets[4].transform.position = pos5;
        brackets[4].transform.rotation = rot5;

        brackets[5].transform.position = pos6;
        brackets[5].transform.rotation = rot6;

        brackets[6].transform.position = pos7;
        brackets[6].transform.rotation = rot7;

        brackets[7].transform.position = pos8;
        brackets[7].transform.rotation = rot8;
    }

    void Update() {
        //targeting
        if(_targetPrimary != null) {
            // Marker and brackets follow the target every frame; without a target, both are
            // hidden.
            _bracketPrimaryTargeting.transform.position = _targetPrimary.position;
            _bracketPrimaryTargeting.transform.LookAt(transform.position, transform.up); //must call after position is determined
            UpdateTargetBrackets(_bracketsPrimary, _targetPrimaryCol);
        } else {
            _bracketPrimaryTargeting.gameObject.SetActive(false);
            ActivateTargetBrackets(_bracketsPrimary, false);
        }
        if(_targetSecondary != null) {
            _bracketSecondaryTargeting.transform.position = _targetSecondary.position;
            _bracketSecondaryTargeting.transform.LookAt(transform.position, transform.up); //must call after position is determined
            UpdateTargetBrackets(_bracketsSecondary, _targetSecondaryCol);
        } else {
            _bracketSecondaryTargeting.gameObject.SetActive(false);
            ActivateTargetBrackets(_bracketsSecondary, false);
        }
        //hit indicator flicker
        if(_hitIndicator.activeSelf) {
            _hitIndicatorTime -= time.deltaTime;
            if(_hitIndicatorTime <= 0) {
                _hitIndicator.SetActive(false);
            }
        }
        // Keeps the FMOD instances at the HUD's position so the loops follow the player; the
        // health and target-mode instances may not exist yet, hence the checks.
        if(_healthSoundEvt != null) {
            _healthSoundEvt.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
        }
        if(_ammoSoundEvt != null) {
            _ammoSoundEvt.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
        }
        if(_targetModeSoundEvt != null) {
            _targetModeSoundEvt.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
        }
        _healthAddLoopInstance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));

        // Once a bar is faded its counter stops growing, so only a handler resetting it to exactly
        // 0 brings the bar back. With _healthFadeTime 10, the health bar fades 10 s after the last
        // health event and returns on the frame after the next one.
        if(_uiFade) {
            if(!_healthFaded) {
                _timeSinceHealth += time.deltaTime;
                if(_timeSinceHealth > _healthFadeTime) {
                    _healthFaded = true;
                    _healthBar.Fade(false);
                }
            } else if(_timeSinceHealth == 0) {
                _healthFaded = false;
                _healthBar.Fade(true);
            }
            if(!_ammoFaded) {
                _timeSinceAmmo += time.deltaTime;
                if(_timeSinceAmmo > _ammoFadeTime) {
                    _ammoFaded = true;
                    _ammoBarPrim.Fade(false);
                    _ammoBarSec.Fade(false);
                }
            } else if(_timeSinceAmmo == 0) {
                _ammoFaded = false;
                _ammoBarPrim.Fade(true);
                _ammoBarSec.Fade(true);
            }
        }
        // A warning at t = 20 with the default 7.5 s sustain stops the loop on the first frame
        // after t = 27.5.
        if(time.time > _timeLastHealthWarn + _healthWarningSustainTime) {
            StopHealthSoundLoop();
        }
        // Reapplies the slot 0 weapons one frame after a hull equip; the flag is then cleared
        // every frame.
        if(_hullEquippedThisFrame) {
            SetPrimary(_prim1);
            SetSecondary(_sec1);
        }
        _hullEquippedThisFrame = false;
    }
}
