/*
 * Turns one player's Rewired input into the game and UI callbacks of InputReader. The Init method
 * runs after injection, finds the Rewired player, fills the static action-id table (only the first
 * instance does this), builds the click/hold helpers and subscribes to this player's menu toggle.
 * Each frame ReadInputGame drives thrust, rotation, weapons, boost, items and map, and ReadInputUI
 * drives menus, inventory and UI navigation. ReadInputUI also advances the tutorial switches and
 * swaps on-screen prompts to the last used controller. During a tutorial, groups of controls stay
 * off until their stage's switch turns on, and a short wait after each menu toggle holds some
 * inputs back.
 */
using UnityEngine;
using Rewired;
using System.Collections.Generic;
using strange.extensions.injector.api;

public class PlayerInput : InputReader {

    /// <summary>
    /// Seconds of unscaled time after a menu toggle during which use/item input and UI navigation
    /// are held back.
    /// </summary>
    private const float MENU_TRANSITION_WAIT = 0.3f;

    private IPlayerCtrlMgr _ctrlMgr;
    private ITutorialMgr _tutMgr;

    /// <summary>
    /// The previous frame's value is kept so ProcessThrust and ProcessRotation get both the new and
    /// the old reading.
    /// </summary>
    private InputThrust thrust;
    private InputThrust lastThrust;

    private InputRotate rotate;
    private InputRotate lastRotate;

    /// <summary>
    /// Each pairs one button with a click callback and a hold callback, using a hold time of
    /// _fireHold (0.15) for fire buttons and _btnHold (0.25) for item and use.
    /// </summary>
    private HeldInput _fire1_alt;
    private HeldInput _fire2_alt;
    private HeldInput _item_health;
    private HeldInput _use_equip;

    private Rewired.Player player;
    private Rewired.Player joy2;

    /// <summary>
    /// -1 while the menu is open and 0 once it is closed, set by OnMenuToggle together with the
    /// unscaled time of the toggle.
    /// </summary>
    float _menuState;
    float _menuLastTransitioned;

    /// <summary>
    /// One switch per tutorial-gated control group; each starts inactive and only matters while a
    /// tutorial is running.
    /// </summary>
    TutStageSwitch _activeEngine = new TutStageSwitch();
    TutStageSwitch _activeBoost = new TutStageSwitch();
    TutStageSwitch _activeWeapons = new TutStageSwitch();
    TutStageSwitch _activeInv = new TutStageSwitch();
    TutStageSwitch _activeMap = new TutStageSwitch();

    /// <summary>
    /// Recent mouse samples with timestamps, kept for the smoothing window in ReadInputGame.
    /// </summary>
    List<MouseValue> mouseValues = new List<MouseValue>();

    float _fireHold = 0.15f;
    float _btnHold = 0.25f;

    /// <summary>
    /// Static, so every PlayerInput shares one id table; it is filled once, guarded by _idsSetup.
    /// </summary>
    static InputIds IIDS;

    public PlayerInput(PlayerID pID) {
        playerID = pID;
    }

    static bool _idsSetup = false;

    [Inject]
    public IInjectionBinder injectionBinder { get; set; }

    /// <summary>
    /// Each assignment adds a listener that routes stage activation to the matching switch. The
    /// delays are 1 for ENGINE, 1.5 for WEAPONS and 0 for the other stages.
    /// </summary>
    [Inject]
    public ITutorialMgr tutMgr {
        set {
            _tutMgr = value;

            _tutMgr.onActivateStage.AddListener((TutorialStage ts, bool b) => {
                switch (ts) {
                    case TutorialStage.ENGINE:
                        _activeEngine.Switch(b, 1);
                        break;
                    case TutorialStage.BOOST:
                        _activeBoost.Switch(b, 0);
                        break;
                    case TutorialStage.WEAPONS:
                        _activeWeapons.Switch(b, 1.5f);
                        break;
                    case TutorialStage.INVENTORY:
                        _activeInv.Switch(b, 0);
                        break;
                    case TutorialStage.MAP:
                        _activeMap.Switch(b, 0);
                        break;
                }
            });
        }
    }

    /// <summary>
    /// Each gate is open whenever no tutorial is running; during a tutorial it follows the switch's
    /// delayed active flag.
    /// </summary>
    bool activeEngine { get { return !_tutMgr.tutorial || _activeEngine.active; } }
    bool activeBoost { get { return !_tutMgr.tutorial || _activeBoost.active; } }
    bool activeWeapons { get { return !_tutMgr.tutorial || _activeWeapons.active; } }
    bool activeInv { get { return !_tutMgr.tutorial || _activeInv.active; } }
    bool activeMap { get { return !_tutMgr.tutorial || _activeMap.active; } }

    /// <summary>
    /// Delays a change of active after Switch is called. The countdown starts at the delay and
    /// loses dT/delay on each Update, so it takes delay² seconds. For example, a delay of 1.5 takes
    /// 2.25 s and a delay of 1 takes 1 s. The flag flips on the first Update after the countdown
    /// reaches zero, and a delay of 0 flips on the next Update. A value of -1 means nothing is
    /// pending.
    /// </summary>
    class TutStageSwitch {
        ITutorialMgr _mgr;
        float _delay;
        float _timeToSwitch = -1;

        public TutStageSwitch() {
            active = false;
        }

        public bool active { get; private set; }
        public bool activate { get; private set; }

        public void Switch(bool on, float delay = 0) {
            // A negative delay keeps the previous one. Calling Switch again while a countdown is
            // running restarts it with the new target.
            if (delay >= 0) _delay = delay;
            _timeToSwitch = _delay;
            activate = on;
        } 

        public void Update(float dT) {
            if (_timeToSwitch > -1) {
                if (_timeToSwitch > 0) {
                    _timeToSwitch -= dT / _delay;
                } else {
                    active = activate;
                    _timeToSwitch = -1;
                }
            }
        }
    }

    #region Setting Injection
    /// <summary>
    /// The per-player settings are indexed by playerID in the read methods, so each dictionary
    /// needs an entry for this player or the lookup throws.
    /// </summary>
    [Inject(SInput.bMOUSE_INVERT_Y)]
    public ISetting<Dictionary<PlayerID,bool>> mInvertY { get; set; }
    [Inject(SInput.bCTRL_INVERT_Y)]
    public ISetting<Dictionary<PlayerID,bool>> cInvertY { get; set; }
    [Inject(SInput.fSMOOTH_TIME)]
    public ISetting<Dictionary<PlayerID,float>> smoothTime { get; set; }
    [Inject(SInput.fMOUSE_SENSITIVITY)]
    public ISetting<Dictionary<PlayerID, float>> mouseSensitivity { get; set; }
    [Inject(SInput.fMOUSE_ACCEL)]
    public ISetting<Dictionary<PlayerID, float>> mouseAccel { get; set; }
    [Inject(SInput.fCTRL_AIM_ACCEL)]
    public ISetting<Dictionary<PlayerID, float>> aimSensitivity { get; set; }
    [Inject(SInput.fCTRL_MOVE_ACCEL)]
    public ISetting<Dictionary<PlayerID, float>> moveSensitivity { get; set; }
    [Inject(SInput.bSMOOTH_MOUSE)]
    public ISetting<Dictionary<PlayerID, bool>> smoothMouse { get; set; }
    [Inject(SInput.bPAUSE_ALL)]
    public ISetting<bool> pauseInput { get; set; }
    [Inject(SInput.bPAUSE_PLAYER)]
    public ISetting<Dictionary<PlayerID, bool>> pauseMyInput { get; set; }
    [Inject(SInput.bPAUSE_SHIP)]
    public ISetting<Dictionary<PlayerID, bool>> pauseShipInput { get; set; }
    [Inject(SInput.bAUTO_SWITCH_PROMPTS)]
    public ISetting<Dictionary<PlayerID, bool>> autoSwitchPrompts { get; set; }
    #endregion

    public PlayerID playerID { get; protected set; }

    [PostConstruct]
    public void Init() {
        // The PlayerID value minus one is the Rewired player index, so value 1 maps to Rewired
        // player 0.
        player = ReInput.players.GetPlayer((int)playerID - 1);

        // Action names are resolved to ids once for all instances, so later reads compare integers
        // instead of looking up names.
        if(!_idsSetup) {
            IIDS.DEV_MENU = ReInput.mapping.GetAction(INAMES.DEV_MENU).id;
            IIDS.MENU = ReInput.mapping.GetAction(INAMES.MENU).id;
            IIDS.UI_X = ReInput.mapping.GetAction(INAMES.UI_X).id;
            IIDS.UI_Y = ReInput.mapping.GetAction(INAMES.UI_Y).id;
            IIDS.UI_CONFIRM = ReInput.mapping.GetAction(INAMES.UI_CONFIRM).id;
            IIDS.UI_CANCEL = ReInput.mapping.GetAction(INAMES.UI_CANCEL).id;
            IIDS.UI_NEXTPAGE = ReInput.mapping.GetAction(INAMES.UI_NEXTPAGE).id;
            IIDS.UI_PREVPAGE = ReInput.mapping.GetAction(INAMES.UI_PREVPAGE).id;

            IIDS.MOVE_X = ReInput.mapping.GetAction(INAMES.MOVE_X).id;
            IIDS.MOVE_Y = ReInput.mapping.GetAction(INAMES.MOVE_Y).id;
            IIDS.MOVE_Z = ReInput.mapping.GetAction(INAMES.MOVE_Z).id;
            IIDS.PITCH = ReInput.mapping.GetAction(INAMES.PITCH).id;
            IIDS.PITCH_M = ReInput.mapping.GetAction(INAMES.PITCH_M).id;
            IIDS.YAW = ReInput.mapping.GetAction(INAMES.YAW).id;
            IIDS.YAW_M = ReInput.mapping.GetAction(INAMES.YAW_M).id;
            IIDS.ROLL = ReInput.mapping.GetAction(INAMES.ROLL).id;
            IIDS.SWAP_ROLL = ReInput.mapping.GetAction(INAMES.SWAP_ROLL).id;
            IIDS.SWAP_VERT = ReInput.mapping.GetAction(INAMES.SWAP_VERT).id;

            IIDS.BOOST = ReInput.mapping.GetAction(INAMES.BOOST).id;
            IIDS.FIRE_1 = ReInput.mapping.GetAction(INAMES.FIRE_1).id;
            IIDS.FIRE_2 = ReInput.mapping.GetAction(INAMES.FIRE_2).id;
            IIDS.SWITCH_1 = ReInput.mapping.GetAction(INAMES.SWITCH_1).id;
            IIDS.SWITCH_2 = ReInput.mapping.GetAction(INAMES.SWITCH_2).id;
            IIDS.FIREMODE_1 = ReInput.mapping.GetAction(INAMES.FIREMODE_1).id;
            IIDS.NEXTITEM = ReInput.mapping.GetAction(INAMES.NEXTITEM).id;
            IIDS.PREVITEM = ReInput.mapping.GetAction(INAMES.PREVITEM).id;
            IIDS.MAP = ReInput.mapping.GetAction(INAMES.MAP).id;

            IIDS.INVENTORY = ReInput.mapping.GetAction(INAMES.INVENTORY).id;
            IIDS.USE = ReInput.mapping.GetAction(INAMES.USE).id;
            IIDS.ITEM = ReInput.mapping.GetAction(INAMES.ITEM).id;
            IIDS.INV_DROP = ReInput.mapping.GetAction(INAMES.INV_DROP).id;

            _idsSetup = true;
        }

        // These are built after the id table because they capture IIDS ids. State is passed so
        // they read button phases the same way as the rest of this class.
        _fire1_alt = new HeldInput(onFire1Click, onFire1Hold, State, IIDS.FIRE_1, _fireHold, true);
        _fire2_alt = new HeldInput(onFire2Click, onFire2Hold, State, IIDS.FIRE_2, _fireHold, true);
        _item_health = new HeldInput(onItem, onHealth, State, IIDS.ITEM, _btnHold, false);
        _use_equip = new HeldInput(onUse, onQEquip, State, IIDS.USE, _btnHold, false);

        // The signal and the controller manager are bound by playerID, so each player gets its own
        // instance.
        injectionBinder.GetInstance<MenuToggleSignal>(playerID as object).AddListener(OnMenuToggle);
        _ctrlMgr = injectionBinder.GetInstance<IPlayerCtrlMgr>(playerID as object);
    }

    void OnMenuToggle(bool menuState) {
        _menuState = menuState ? -1 : 0;
        _menuLastTransitioned = Time.unscaledTime;
    }
       
    /// <summary>
    /// Nothing runs while any of the three pauses is set. Next/previous item is not gated by a
    /// tutorial stage.
    /// </summary>
    public override void ReadInputGame(float dT, float time, float uTime) {
        if (!pauseInput.val && !pauseMyInput.val[playerID] && !pauseShipInput.val[playerID]) {
            // The swap buttons are read once up front; they change how the movement and stick-yaw
            // axes are routed further down.
            bool swapRoll = player.GetButton(IIDS.SWAP_ROLL);
            bool swapVert = player.GetButton(IIDS.SWAP_VERT);

            //Boost
            if (activeBoost) {
                ProcessButton(State(IIDS.BOOST), onBoost, dT);
            }

            //Weapons
            if (activeWeapons) {
                ProcessButton(State(IIDS.FIRE_1), onFire1, dT);
                ProcessButton(State(IIDS.FIRE_2), onFire2, dT);
                ProcessButtonDown(State(IIDS.SWITCH_1), onSwitch1, dT);
                ProcessButtonDown(State(IIDS.SWITCH_2), onSwitch2, dT);
                ProcessButtonDown(State(IIDS.FIREMODE_1), onFireMode1, dT);


                // The alternate click/hold fire helpers only advance while weapons are enabled.
                _fire1_alt.Update(dT);
                _fire2_alt.Update(dT);
            }

            //Items
            ProcessButtonDown(State(IIDS.NEXTITEM), onNextItem, dT);
            ProcessButtonDown(State(IIDS.PREVITEM), onPrevItem, dT);

            //Map
            if (activeMap) {
                ProcessButtonDown(State(IIDS.MAP), onMap, dT);
            }

            //Dead wait
            if (_menuState == 0 && uTime < _menuLastTransitioned + MENU_TRANSITION_WAIT) {
                _use_equip.Reset();
                _item_health.Reset();
            } else {

                _use_equip.Update(dT);
                _item_health.Update(dT);

                //Movement
                if (activeEngine) {
                    // Mouse sensitivity is kept within 0.1–2. Controller aim sensitivity is made
                    // positive because it is passed to Ramp as an exponent term.
                    float mSensitivity = Mathf.Clamp(mouseSensitivity.val[playerID], 0.1f, 2f);
                    float mAccel = mouseAccel.val[playerID];
                    float cSensitivity = Mathf.Abs(aimSensitivity.val[playerID]);
                    float moveSens = moveSensitivity.val[playerID];

                    // The old value is saved before the new axes overwrite the struct.
                    lastThrust = thrust;
                    thrust.x = Mathf.Clamp(Ramp(Axis(IIDS.MOVE_X), moveSens), -1f, 1f);
                    // With vertical swap, the MOVE_Z axis drives y and z is forced to zero.
                    if (swapVert) {
                        thrust.y = Mathf.Clamp(Ramp(Axis(IIDS.MOVE_Z), moveSens), -1, 1);
                        thrust.z = 0;
                    } else {
                        thrust.y = Mathf.Clamp(Ramp(Axis(IIDS.MOVE_Y), moveSens), -1, 1);
                        thrust.z = Mathf.Clamp(Ramp(Axis(IIDS.MOVE_Z), moveSens), -1, 1);
                    }
                    ProcessThrust(ref thrust, lastThrust, dT);

                    lastRotate = rotate;
                    rotate.pitch = 0;
                    rotate.yaw = 0;
                    rotate.roll = 0;
                    float mouseYaw = 0f;
                    float mousePitch = 0f;
                    // The new sample, scaled by sensitivity, is stored first. Samples older than
                    // smoothTime are then dropped, and the rest are averaged with weights (i+1)²
                    // so newer ones count most. For three samples the weights are 1, 4 and 9, with
                    // a total of 14. With a non-negative smoothTime the sample just added always
                    // survives, so totalWeight is at least 1.
                    if (smoothMouse.val[playerID]) {
                        MouseValue mV = new MouseValue();
                        mV.x = Axis(IIDS.YAW_M) * mSensitivity;
                        mV.y = Axis(IIDS.PITCH_M) * mSensitivity;
                        mV.timestamp = time;

                        mouseValues.Add(mV);

                        float lastSignificantTime = time - smoothTime.val[playerID];
                        for (int i = 0; i < mouseValues.Count; i++) {
                            if (mouseValues[i].timestamp < lastSignificantTime) {
                                mouseValues.RemoveAt(i);
                                // The index steps back because RemoveAt shifts the next sample
                                // into slot i.
                                i--;
                            }
                        }

                        int totalWeight = 0;
                        for (int i = 0; i < mouseValues.Count; i++) {
                            int weight = (int)Mathf.Pow(i + 1, 2);
                            mouseYaw += mouseValues[i].x * weight;
                            mousePitch += mouseValues[i].y * weight;
                            totalWeight += weight;
                        }

                        mouseYaw = mouseYaw / totalWeight;
                        mousePitch = mousePitch / totalWeight;

                        // The per-frame mouse delta becomes a per-second rate and is then scaled
                        // down by 400 before Ramp.
                        mouseYaw = mouseYaw / dT;
                        mousePitch = mousePitch / dT;

                        mouseYaw = mouseYaw / 400;
                        mousePitch = mousePitch / 400;
                    } else {
                        mouseYaw = Axis(IIDS.YAW_M) / dT / 400;
                        mousePitch = Axis(IIDS.PITCH_M) / dT / 400;
                    }

                    // Roll from the stick is inverted.
                    rotate.roll = -Ramp(Axis(IIDS.ROLL), cSensitivity);

                    float yawVal = Ramp(mouseYaw, mAccel);
                    yawVal = Mathf.Clamp(yawVal, -1, 1);
                    rotate.yaw = yawVal;
                    // With roll swap, stick yaw is subtracted into roll; otherwise it is added to
                    // mouse yaw. The sum is clamped to -1..1 in both cases.
                    if (swapRoll) {
                        rotate.roll -= Ramp(Axis(IIDS.YAW), cSensitivity);
                        rotate.roll = Mathf.Clamp(rotate.roll, -1, 1);
                    } else {
                        rotate.yaw += Ramp(Axis(IIDS.YAW), cSensitivity);
                        rotate.yaw = Mathf.Clamp(rotate.yaw, -1, 1);
                    }

                    float pitchVal = Ramp(Axis(IIDS.PITCH), cSensitivity);
                    float mousePitchVal = Ramp(mousePitch, mAccel);
                    mousePitchVal = Mathf.Clamp(mousePitchVal, -1, 1);

                    // Mouse and stick pitch are each flipped unless their invert setting is on.
                    // They are clamped separately, so their sum in rotate.pitch can reach -2..2.
                    if (!mInvertY.val[playerID]) {
                        mousePitchVal = -mousePitchVal;
                    }

                    pitchVal = Mathf.Clamp(pitchVal, -1, 1);

                    if (!cInvertY.val[playerID]) {
                        pitchVal = -pitchVal;
                    }

                    rotate.pitch = pitchVal + mousePitchVal;
                    ProcessRotation(ref rotate, lastRotate, dT);

                    // Fired only when engine input was processed this frame.
                    onEndInputs.Dispatch();
                } else {
                    // When engines are disabled, zero thrust and rotation with this frame's dT are
                    // still passed on, so downstream code sees the ship's input stop.
                    lastThrust = thrust;
                    lastRotate = rotate;

                    thrust.dT = rotate.dT = dT;
                    thrust.x = thrust.y = thrust.z = rotate.pitch = rotate.yaw = rotate.roll = 0;

                    ProcessThrust(ref thrust, lastThrust, dT);
                    ProcessRotation(ref rotate, lastRotate, dT);
                }
            }
        }
    }

    /// <summary>
    /// Menu, dev menu and inventory obey both the global and the player pause. UI navigation obeys
    /// only the player pause, and while the menu is open it waits 0.3 s after the toggle.
    /// </summary>
    public override void ReadInputUI(float dT, float time, float uTime) {
        if (!pauseInput.val && !pauseMyInput.val[playerID]) {
            ProcessButtonDown(State(IIDS.DEV_MENU), onDevMenu, dT);
            ProcessButtonDown(State(IIDS.MENU), onMenu, dT);

            //Inventory controls
            if (activeInv) {
                ProcessButtonDown(State(IIDS.INVENTORY), onInventory, dT);
                ProcessButtonDown(State(IIDS.INV_DROP), onDrop, dT);
            }
        }

        if (!pauseMyInput.val[playerID]) {
            //Dead wait
            if (_menuState == 0 || uTime > _menuLastTransitioned + MENU_TRANSITION_WAIT) {
                //UI controls
                ProcessButtonDown(State(IIDS.UI_NEXTPAGE), onUINextPage, dT);
                ProcessButtonDown(State(IIDS.UI_PREVPAGE), onUIPrevPage, dT);
                ProcessButtonDown(State(IIDS.UI_CONFIRM), onUIConfirm, dT);
                ProcessButtonDown(State(IIDS.UI_CANCEL), onUICancel, dT);
                ProcessUIAxis(Axis(IIDS.UI_X), onUIX, dT);
                ProcessUIAxis(Axis(IIDS.UI_Y), onUIY, dT);
            }
        }

        // Tutorial switches advance here, so their countdowns run whenever UI input is read,
        // including while game input is paused.
        _activeEngine.Update(dT);
        _activeBoost.Update(dT);
        _activeWeapons.Update(dT);
        _activeInv.Update(dT);
        _activeMap.Update(dT);

        // Moving between keyboard and mouse keeps the current prompts. Any change that involves
        // another kind of controller switches them and sets the HUD layout. For example, going
        // from keyboard to a gamepad selects CONTROLLER, and going from a gamepad to the mouse
        // selects MOUSE.
        if (autoSwitchPrompts.val[playerID]) {
            var activeController = player.controllers.GetLastActiveController();
            if (activeController != null) {
                var currentCtrl = _ctrlMgr.currentCtrl;

                if(activeController != currentCtrl) {
                    bool ctrlIsKB = activeController.type == ControllerType.Keyboard || activeController.type == ControllerType.Mouse;
                    bool curIsKB = currentCtrl.type == ControllerType.Keyboard || currentCtrl.type == ControllerType.Mouse;

                    if(!ctrlIsKB || !curIsKB) {
                        _ctrlMgr.SetController(activeController);
                        _ctrlMgr.hudWeaponsLayout = ctrlIsKB ? HudWeaponsLayout.MOUSE : HudWeaponsLayout.CONTROLLER;
                    }
                }
            }
        }
    }

    InputState State(int controlId) {
        InputState state = State(controlId, player);

        return state;
    }

    /// <summary>
    /// Held and pressed this frame gives STARTED, held gives ON, released this frame gives ENDED,
    /// and anything else gives OFF.
    /// </summary>
    InputState State(int controlId, Rewired.Player p) {
        if(p.GetButton(controlId)) {
            if(p.GetButtonDown(controlId)) {
                return InputState.STARTED;
            } else {
                return InputState.ON;
            }
        } else if(p.GetButtonUp(controlId)) {
            return InputState.ENDED;
        } else {
            return InputState.OFF;
        }
    }

    float Axis(int axisId) {
        float ret = player.GetAxis(axisId);

        return ret;
    }

    /// <summary>
    /// Raises the magnitude, capped at 1, to the power accel+1 (kept within 1..5) and restores the
    /// sign. For example, input -0.5 with accel 1 gives -0.25, and accel 0 leaves the input linear.
    /// </summary>
    float Ramp(float input, float accel) {
		float exp = Mathf.Clamp(accel + 1f, 1f, 5f);
        float sign = Mathf.Sign(input);

        return sign * Mathf.Pow(Mathf.Clamp(Mathf.Abs(input), 0, 1), exp);
    }
}
