/*
 * Mediates the local player's ship: it connects input, inventory, pickups, useables, the HUD and
 * ship menus, stats and map visibility. Awake finds the GUI interfaces among child objects, and
 * OnRegister hooks the model's health, ammo and drop events. PostSetupInput subscribes input,
 * stores this player's transform, mediator and camera controller in shared dictionaries keyed by
 * playerID, wires the GUI and inventory equip/dequip listeners, and then polls the inventory.
 * PostGenerate dispatches the start signal and enables stat recording. Each FixedUpdate chooses a
 * targeted useable or pickup from the camera's view angle, updates the model and casts one
 * map-visibility ray.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Player_Mediator : Chassis_Mediator<IPlayer_Model, Player_View>, IPlayer_Mediator {
    private Light[] _lights;
    /// <summary>
    /// Built on first access from the lights that are enabled at that moment and cached from then
    /// on, so lights enabled, disabled or destroyed later are not reflected.
    /// </summary>
    Light[] lights {
        get {
            if (_lights == null) {
                List<Light> tempLights = new List<Light>();

                foreach (Light l in FindObjectsOfType<Light>()) {
					if(l.enabled) {
                    	tempLights.Add(l);
					}
                }

                _lights = tempLights.ToArray();
            }
            return _lights;
        }
    }

    [Inject]
    public IWorldFactorMgr _wfMgr { get; set; }

    [Inject]
    public IMusicMgr _music { get; set; }

    [Inject]
    public ILevelMgr _levelMgr { get; set; }

    [Inject]
    public ITutorialMgr _tutMgr { get; set; }

    [Inject]
    public IStatsMgr _statsMgr { get; set; }

    [Inject]
    public ISettingWriter<Dictionary<PlayerID, ICameraController>> camCtrls { get; set; }

    [Inject]
    public ISettingWriter<Dictionary<PlayerID, IPlayer_Mediator>> playerMediators { get; set; }

    [Inject]
    public PopulateChassisSignal populateChassis { get; set; }

    [Inject]
    public OnPlayerStartSignal onPlayerStart { get; set; }

    [Inject]
    public KillPlayerSignal onPlayerDeath { get; set; }

    /// <summary>
    /// Fetched from the injection binder for this playerID in PostSetupInput; null before that.
    /// </summary>
    protected IGPlayerTransformsWriter playerTransformWriter;

    protected IEnumerable<IGuiPickups> guiPickups;
    protected IGuiHud guiHud;
    protected IShipMenuMgr guiShipMenuMgr;

    /// <summary>
    /// The targeted useable and pickup are the single candidates chosen in FixedUpdate from the
    /// touching lists below; OnUse and OnEquip act only on them.
    /// </summary>
    protected IUseable targetedUseable;
    protected ItemPickup targetedPickup;

    /// <summary>
    /// Candidate lists. Useables are added and removed through OnTouchUseable. Pickups are added as
    /// a side effect of CanPickUp(module, pickup) and removed by PickupOutOfRange or when they
    /// become null.
    /// </summary>
    protected List<IUseable> touchingUseables = new List<IUseable>();
    protected List<ItemPickup> touchingPickups = new List<ItemPickup>();

    /// <summary>
    /// Set in PostGenerate. Until then health, ammo and perk changes are not recorded as stats.
    /// </summary>
    private bool _hasStarted = false;
    /// <summary>
    /// Becomes true only when the onPlayerStart signal invokes the callback passed in PostGenerate,
    /// which may be later than _hasStarted.
    /// </summary>
    private bool _isReady = false;

    public override bool isReady {
        get { return _isReady; }
    }

    public void OpenTeleportMap(System.Action<MapCam> onMapReady) {
        guiShipMenuMgr.OpenTeleportMap(onMapReady);
    }

    public void CloseTeleportMap() {
        guiShipMenuMgr.CloseTeleportMap();
    }

    public void OnTeleport() {
        view.OnTeleport();
    }

    public void PostTeleport() {
        guiShipMenuMgr.PostTeleport();
    }

    //TUT START
    bool _tut_firstModulePickup = true;
    /// <summary>
    /// One-shot tutorial flags. Each is cleared on the first matching pickup even when the tutorial
    /// is inactive, so its stages are never triggered afterwards in this mediator's lifetime.
    /// </summary>
    bool _tut_firstHealthPickup = true;
    bool _tut_firstAmmoPickup = true;
    //TUT END

    #region MapVis
    [SerializeField, Header("MapVis")]
    float _mapVisRange = 200f;

    /// <summary>
    /// Grid A uses density + 1 rays per side and grid B uses density rays per side. Density must be
    /// at least 2, otherwise ConstructMapVisGrid(1) divides by zero.
    /// </summary>
    [SerializeField]
    int _mapVisRayDensity = 3;

    [SerializeField]
    int _mapVisRayAngle = 70;

    [Inject((object)SInput.fTARGET_ANGLE)]
    public ISetting<float> targetAngle { get; set; }

    [Inject((object)SWorld.lMAP_VIS_LAYERS)]
    public ISetting<LayerMask> mapVisLayers { get; set; }

    [Inject((object)SWorld.lMAP_CHECK_LAYERS)]
    public ISetting<LayerMask> mapCheckLayers { get; set; }

    [Inject((object)SPerf.fDRAW_DISTANCE)]
    public ISetting<float> drawDistance { get; set; }

    /// <summary>
    /// Two ray grids used in turn. With density 3, grid A holds 4x4 = 16 directions and grid B
    /// holds 3x3 = 9, so a full sweep of both takes 25 FixedUpdates.
    /// </summary>
    Vector3[,] _visRayDirsA;
    Vector3[,] _visRayDirsB;
    Vector3[,] visRayDirsA {
        get {
            if (_visRayDirsA == null) {
                _visRayDirsA = ConstructMapVisGrid(_mapVisRayDensity + 1);
            }
            return _visRayDirsA;
        }
    }

    Vector3[,] visRayDirsB {
        get {
            if (_visRayDirsB == null) {
                _visRayDirsB = ConstructMapVisGrid(_mapVisRayDensity);
            }
            return _visRayDirsB;
        }
    }

    int _visRayIndex = 0;
    bool _useVisRaysA = true;
    public bool mapVis = true;

    /// <summary>
    /// Reading this property advances the sweep, so each read returns the next direction. Reading
    /// it twice in one step skips a ray.
    /// </summary>
    Vector3 visRayDir {
        get {
            int dim = 0;
            if (_useVisRaysA) {
                dim = _mapVisRayDensity + 1;
            } else {
                dim = _mapVisRayDensity;
            }

            Vector3 dir;
            // Row-major index into the square grid. With dim 4, index 5 gives x = 1 and y = 1.
            int x = _visRayIndex / dim;
            int y = _visRayIndex % dim;

            dir = _useVisRaysA ? visRayDirsA[x, y] : visRayDirsB[x, y];

            _visRayIndex++;
            // After the last cell of the current grid, switch to the other grid and restart at
            // cell 0.
            if (_visRayIndex == dim * dim) {
                _useVisRaysA = !_useVisRaysA;
                _visRayIndex = 0;
            }
            return dir;
        }
    }

    /// <summary>
    /// Row i sets the pitch and column j sets the yaw, both in degrees, and each is applied to
    /// Vector3.forward. The result is a local-space direction that MapVis turns into world space.
    /// </summary>
    Vector3[,] ConstructMapVisGrid(int dim) {
        Vector3[,] dirs = new Vector3[dim, dim];
        // Integer arithmetic: with an angle of 70, start is -35.
        float start = -(_mapVisRayAngle / 2);
        // Integer division truncates the step. With dim 4 the size is 23, so the angles are -35,
        // -12, 11 and 34. With dim 3 the size is 35, so the angles are -35, 0 and 35 and grid B
        // fills in around grid A's spacing.
        float size = _mapVisRayAngle / (dim - 1);
        for (int i = 0; i < dim; i++) {
            for (int j = 0; j < dim; j++) {
                dirs[i, j] = Quaternion.Euler(start + size * i, start + size * j, 0f) * Vector3.forward;
            }
        }
        return dirs;
    }
    #endregion

    public override void OnRegister() {
        base.OnRegister();

        model.onDropAmmo.AddListener(OnDropAmmo);
        // Invulnerability starts from the view's setting, and difficulty is copied once from the
        // level manager when the mediator registers.
        model.isInvulnerable = view.invulnerableOnStart;

        model.onUpdateHealth.AddListener(OnUpdateHealth);
        model.onUpdateAmmo.AddListener(OnUpdateAmmo);

        model.difficulty = _levelMgr.difficulty;
    }

    protected override void Awake() {
        base.Awake();
        guiPickups = gameObject.GetInterfacesInChildren<IGuiPickups>(true);
        guiHud = gameObject.GetInterfaceInChildren<IGuiHud>(true);
        guiShipMenuMgr = gameObject.GetInterfaceInChildren<IShipMenuMgr>(true);
    }

    #region setup

    /// <summary>
    /// Sounds and stat recording turn on here, straight after dispatch. _isReady waits for the
    /// signal's callback.
    /// </summary>
    public void PostGenerate() {
        onPlayerStart.Dispatch(playerID, () => {
            _isReady = true;
        });
        view.allowSounds = true;
        _hasStarted = true;
    }

    protected override void PostSetupInput() {
        base.PostSetupInput();

        // Input listeners are added here and are later removed and re-added by PauseInput when the
        // menu toggles.
        Subscribe();

        guiShipMenuMgr.SetupInput(input);

        // The menu toggle signal for this playerID pauses gameplay input while the menu is open.
        injectionBinder.GetInstance<MenuToggleSignal>(playerID).AddListener(PauseInput);

        playerTransformWriter = injectionBinder.GetInstance<IGPlayerTransformsWriter>(playerID);

        // Copied into a local because TransformReader takes it by ref.
        Transform trans = transform;
        if (playerTransformWriter.val.ContainsKey(playerID)) {
            // Each shared dictionary is overwritten or added for this playerID, so running setup
            // again replaces the old entry instead of throwing on a duplicate key.
            playerTransformWriter.val[playerID] = new TransformReader(ref trans);
        } else {
            playerTransformWriter.val.Add(playerID, new TransformReader(ref trans));
        }

        if (!playerMediators.val.ContainsKey(playerID)) {
            playerMediators.val.Add(playerID, this);
        } else {
            playerMediators.val[playerID] = this;
        }

        // A camera controller must exist among the children, because it is used straight away
        // below and again by FixedUpdate and EnterRoom through camCtrls.
        ICameraController cc = gameObject.GetInterfaceInChildren<ICameraController>(false);

        if (camCtrls.val.ContainsKey(playerID)) {
            camCtrls.val[playerID] = cc;
        } else {
            camCtrls.val.Add(playerID, cc);
        }

        cc.SetupChassis(model, inventory);
        guiShipMenuMgr.SetupPlayer(this, inventory);
        guiShipMenuMgr.SetupCamera(cc.camGuiMono, cc.camGuiStereo);

        // Every pickup GUI receives the same mono and stereo GUI cameras, plus this mediator and
        // model as its chassis.
        foreach (IGuiPickups gp in guiPickups) {
            gp.SetupCamera(cc.camGuiMono, cc.camGuiStereo);
            gp.SetupChassis(this, model);
        }

        //View
        guiHud.SetupPlayerID(playerID);
        guiHud.SetupCamera(cc.camGuiMono, cc.camGuiStereo);
        guiHud.SetupInventory(inventory);
        guiHud.SetupChassis(model, this);

        //Hook up equip signals
        inventory.onEquipPrimary.AddListener(OnEquipWeapon);
        // Primary and secondary equips share OnEquipWeapon, which hooks the weapon's damage
        // callback to OnDamageOther.
        inventory.onEquipSecondary.AddListener(OnEquipWeapon);
        inventory.onEquipHull.AddListener(OnEquipHull);
        inventory.onEquipEngine.AddListener(OnEquipEngine);

        //Handle Equipping Modules
        inventory.onEquipPrimary.AddListener(view.OnEquipPrimary);
        // The view gets its own listeners for each slot, alongside the mediator's listeners.
        inventory.onEquipSecondary.AddListener(view.OnEquipSecondary);
        inventory.onEquipEngine.AddListener(view.OnEquipEngine);
        inventory.onEquipHull.AddListener(view.OnEquipHull);

        //Add Post Equip Callback
        inventory.postEquipHull.AddListener(PostEquipModule);
        // The post-equip hooks drive comparison updates. Hull and engine always refresh; primary
        // and secondary refresh only when the module sits in the active slot.
        inventory.postEquipEngine.AddListener(PostEquipModule);
        inventory.postEquipPrimary.AddListener(PostEquipPrimary);
        inventory.postEquipSecondary.AddListener(PostEquipSecondary);

        //Hook up dequip signals
        inventory.onDequipPrimary.AddListener(OnDequipWeapon);
        // Weapons detach on the dequip event, but the hull detaches on postDequipHull, after the
        // dequip has finished.
        inventory.onDequipSecondary.AddListener(OnDequipWeapon);
        inventory.postDequipHull.AddListener(OnDequipHull);

        //Handle Dequipping Modules
        inventory.onDequipPrimary.AddListener(view.OnDequipPrimary);
        inventory.onDequipSecondary.AddListener(view.OnDequipSecondary);
        inventory.onDequipEngine.AddListener(view.OnDequipEngine);

        //Handle Unsubscribes in Post. Incase player events happen on dequip (perks, players, whatever);
        inventory.onDequipEngine.AddListener(OnDequipEngine);
        // The view also handles hull dequip on the post event.
        inventory.postDequipHull.AddListener(view.OnDequipHull);

        // Called last, after every listener is attached, so any equip events it raises reach them.
        inventory.PollInventory();
    }

    void PostEquipModule(IModule_Mediator mod, int slot, bool hullEquipping) {
        onChangeComparison.Dispatch(mod);
    }

    void PostEquipPrimary(IModule_Mediator mod, int slot, bool hullEquipping) {
        // Equipping into a hardpoint that is not the active one leaves the current comparison
        // unchanged, so nothing is dispatched.
        if (mod != null && inventory.activePrimary != null && mod.currentSlot == inventory.activePrimary.currentSlot) {
            onChangeComparison.Dispatch(mod);
        }
    }

    void PostEquipSecondary(IModule_Mediator mod, int slot, bool hullEquipping) {
        if (mod != null && inventory.activeSecondary != null && mod.currentSlot == inventory.activeSecondary.currentSlot) {
            onChangeComparison.Dispatch(mod);
        }
    }

    void Subscribe() {
        input.onUse.AddListener(OnUse);
        input.onQEquip.AddListener(OnEquip);
        input.onItem.AddListener(OnItem);

		input.onNextItem.AddListener(OnNextItem);
		input.onPrevItem.AddListener(OnPrevItem);

        input.onHealth.AddListener(OnHealth);
    }

    void Unsubscribe() {
        input.onUse.RemoveListener(OnUse);
        input.onQEquip.RemoveListener(OnEquip);
        input.onItem.RemoveListener(OnItem);

		input.onNextItem.RemoveListener(OnNextItem);
		input.onPrevItem.RemoveListener(OnPrevItem);

        input.onHealth.RemoveListener(OnHealth);
    }
    /// <summary>
    /// Pause removes the listeners at once. Unpause re-adds them one frame later, so input raised
    /// in the frame that unpauses is not received.
    /// </summary>
    void PauseInput(bool pause) {
        if (input != null) {
            if (pause) {
                Unsubscribe();
            } else {
                StartCoroutine(DelayUnpauseInput());
            }
        }
    }

    IEnumerator DelayUnpauseInput() {
        yield return null;
        Subscribe();
    }
    #endregion

    #region pickups
    public override bool CanPickUp(AmmoType ammoType, float ammo, bool test = false) {
        // Passes true for the third argument and forwards the test flag to the model.
        return model.CanAddAmmo(ammoType, ammo, true, test);
    }
    /// <summary>
    /// Also registers the pickup as touching, which is how pickups become candidates for
    /// FixedUpdate targeting.
    /// </summary>
    public override bool CanPickUp(IModule_View module, ItemPickup pickup) {
        if (!touchingPickups.Contains(pickup)) {
            touchingPickups.Add(pickup);
        }
        return CanPickUp(module);
    }
    protected bool CanPickUp(IModule_View module) {
        return inventory.CanAddModule(module);
    }
    /// <summary>
    /// Accepts any amount while health is below maximum; the amount itself is not checked.
    /// </summary>
    public override bool CanPickUp(float health) {
        return model.health < model.maxHealth;
    }
    public override bool CanPickUp(float health, bool delayed) {
        return model.CanAddHealth(health, delayed);
    }
    public override bool CanPickUp(DoorKey key) {
        return true;
    }
    /// <summary>
    /// Removes the pickup from the candidates and drops the target if it was the targeted pickup,
    /// which dispatches detarget and clears the comparison.
    /// </summary>
    public override void PickupOutOfRange(ItemPickup pickup) {
        if (touchingPickups.Contains(pickup)) {
            touchingPickups.Remove(pickup);
        }
        if (targetedPickup == pickup) {
            OnTargetPickup(targetedPickup, null);
        }
    }
    public override void PickUp(AmmoType ammoType, float ammo, bool delayed = false) {
        base.PickUp(ammoType, ammo, delayed);
        model.AddAmmo(ammoType, ammo, delayed);
        view.OnPickupAmmo(ammoType, ammo);

        if (_tut_firstAmmoPickup) {//TUTORIAL//
			if(_tutMgr.tutorial) {
				_tutMgr.ActivateStage(true, TutorialStage.MLOOT);
			}
            _tut_firstAmmoPickup = false;
        }//TUTORIAL//
    }

    public override void PickUp(float health, bool delayed) {
        base.PickUp(health, delayed);
        // Health is always added as delayed health, whatever the delayed flag says.
        model.AddDelayedHealth(health);
        view.OnPickupItem();
    }

    public override void PickUp(ItemPickup ip) {
        base.PickUp(ip);

        // ITEM pickups play the item feedback, other types play the module feedback, and NONE
        // plays neither.
        if (ip.module.moduleType == ModuleType.ITEM) {
            view.OnPickupItem();
        } else if (ip.module.moduleType != ModuleType.NONE) {
            view.OnPickupModule();
        }

        onPickup.Dispatch(ip, ip.transform);

        bool isModuleNotItem = true;

        // Only the first ITEM pickup clears isModuleNotItem. Every other pickup can trigger the
        // first-module stages below while that flag is still set.
        if (_tut_firstHealthPickup && ip.module.moduleType == ModuleType.ITEM) {//TUTORIAL//
            isModuleNotItem = false;
			if(_tutMgr.tutorial) {
				_tutMgr.ActivateStage(false, TutorialStage.MHEALTH);
				_tutMgr.ActivateStage(true, TutorialStage.MHEALTHPACKS);
			}
            _tut_firstHealthPickup = false;
        }//END TUTORIAL//

        if (isModuleNotItem && _tut_firstModulePickup) {//TUTORIAL//
			if(_tutMgr.tutorial) {
				_tutMgr.ActivateStage(false, TutorialStage.MPICKUP);
				_tutMgr.ActivateStage(true, TutorialStage.WEAPONS);
				// The last two stages pass a 5-second argument to the tutorial manager.
				_tutMgr.ActivateStage(true, TutorialStage.INVENTORY, 5f);
				_tutMgr.ActivateStage(true, TutorialStage.MINVENTORY, 5f);
			}
            _tut_firstModulePickup = false;
        }//END TUTORIAL//
    }

    public override void PickUp(DoorKey key) {
        base.PickUp(key);
        view.OnPickupKey(key);
        onPickupKey.Dispatch(key, key.transform);
    }

    public void PickUp(TextLog log) {
        onPickupLog.Dispatch(log);
		// Records the log through the signal, then opens it in the ship menu.
		guiShipMenuMgr.OpenLog(log);
    }

    #endregion

    #region Usable
    /// <summary>
    /// Leaving a useable also detargets it when it was the target. Adding checks for duplicates, so
    /// each useable appears at most once.
    /// </summary>
    public override void OnTouchUseable(IUseable useable, bool touch) {
        base.OnTouchUseable(useable, touch);
        if (touch) {
            if (!touchingUseables.Contains(useable)) {
                touchingUseables.Add(useable);
            }
        } else {
            if (touchingUseables.Contains(useable)) {
                touchingUseables.Remove(useable);
                if (useable == targetedUseable) {
                    OnTargetUseable(useable, null);
                }
            }
        }
    }
    #endregion

    #region Room
    public override void EnterRoom(Room room) {
        // RoomEntered on the new room runs before RoomExited on the old one, and neither runs when
        // the room has not changed. model.room is compared before base.EnterRoom runs.
        if (model.room != room) {
            room.RoomEntered(this);
            if (model.room != null) {
                model.room.RoomExited(this);
            }
        }
        base.EnterRoom(room);

        _music.inCorridor = room.isClusterCorridor;

        // Corridors update only the music's corridor flag. The camera biome and music biome keep
        // the previous room's values.
        if (!room.isClusterCorridor) {
            ICameraController cc = camCtrls.val[playerID];
            cc.SetBiome(room.biome);
            _music.biome = room.biome;
        }
    }
    #endregion

    public override void SetFactor(WorldFactor stat, float val, bool add, float dur) {
        // Goes to the world factor manager, and dur is not passed on.
        _wfMgr.SetFactor(stat, val, add);
    }

    #region Updates
    void FixedUpdate() {

        if (touchingUseables.Count > 0) {
            IUseable newUseable = null;
            // 999 is above any angle Vector3.Angle can return (at most 180), so the first
            // candidate inside its threshold always passes the angle test.
            float smallestAngle = 999f;

            _useablesToRemove.Clear();
            for (int i = 0; i < touchingUseables.Count; i++) {
                IUseable useable = touchingUseables[i];
                if (useable == null || !useable.canUse) {
                    _useablesToRemove.Add(useable);
                } else {

                    ICameraController cc = camCtrls.val[playerID];

                    // The angle is measured between the camera's forward vector and the direction
                    // from the camera to the useable.
                    float ang = Vector3.Angle(cc.fwd, useable.transform.position - cc.pos);
                    float tgtAng = view.useTargetAngleMin;
                    if (useable.range > 0f) {
                        float dist = Vector3.Distance(cc.pos, useable.transform.position);
                        // The threshold narrows with distance, and Mathf.Lerp clamps t to the
                        // range 0 to 1. For example, with a max of 30, a min of 10 and a range of
                        // 4, a distance of 2 gives t = 0.5 and a threshold of 20. Anything at or
                        // beyond the range uses the min.
                        tgtAng = Mathf.Lerp(view.useTargetAngleMax, view.useTargetAngleMin, dist / useable.range);
                    }

                    if (ang < tgtAng && (targetedUseable == null || ang < smallestAngle)) {
                        newUseable = useable;
                        smallestAngle = ang;
                    }
                }
            }

            // When no candidate qualifies, newUseable is null and the current target is
            // detargeted.
            OnTargetUseable(targetedUseable, newUseable);
        }

        // A targeted useable takes priority: any targeted pickup is dropped, and pickups are only
        // considered while no useable is targeted. Pickups have no angle threshold.
        if (targetedUseable != null) {
            if (targetedPickup != null) {
                OnTargetPickup(targetedPickup, null);
            }
        } else if (touchingPickups.Count > 0) {
            ItemPickup newPickup = null;
            float smallestAngle = 999f;

            _tempPickupsToRemove.Clear();
            for (int i = 0; i < touchingPickups.Count; i++) {
                ItemPickup pickup = touchingPickups[i];
                if (pickup == null) {
                    _tempPickupsToRemove.Add(pickup);
                } else {
                    float ang = Vector3.Angle(camCtrls.val[playerID].fwd, pickup.transform.position - camCtrls.val[playerID].pos);
                    if (targetedPickup == null || ang < smallestAngle) {
                        newPickup = pickup;
                        smallestAngle = ang;
                    }
                }
            }

            OnTargetPickup(targetedPickup, newPickup);

            // Null pickups are removed only after targeting, so a null entry is never chosen but
            // stays in the list until this point.
            for (int i = 0; i < _tempPickupsToRemove.Count; i++) {
                touchingPickups.Remove(_tempPickupsToRemove[i]);
            }
        }

        // The model advances by the fixed time step, and MapVis casts exactly one ray per physics
        // step.
        model.Update(time.fixedDeltaTime);

		MapVis();
    }
    #endregion

    /// <summary>
    /// Reused buffers. RaycastNonAlloc stores at most as many hits as the array holds, so at most
    /// 100 hits per ray.
    /// </summary>
    private List<IUseable> _useablesToRemove = new List<IUseable>();
    private List<ItemPickup> _tempPickupsToRemove = new List<ItemPickup>();
    private RaycastHit[] _tempMapHits = new RaycastHit[100];

    /// <summary>
    /// Marks at most one visnode as seen per step. It casts the next sweep direction, turned into
    /// world space, against the visibility layers.
    /// </summary>
    void MapVis() {
        if (mapVis) {
            Vector3 visDir = visRayDir;

            int hitCount = Physics.RaycastNonAlloc(transform.position, transform.TransformDirection(visDir), _tempMapHits, _mapVisRange, mapVisLayers.val);
            if (hitCount > 0) {
                //sort
                {
                    // RaycastNonAlloc does not order its results, so an insertion sort puts the
                    // hits in ascending distance.
                    RaycastHit t;
                    int j;
                    for (int i = 1; i < hitCount; i++) {
                        t = _tempMapHits[i];
                        j = i;
                        while (j > 0 && _tempMapHits[j - 1].distance >= t.distance) {
                            _tempMapHits[j] = _tempMapHits[j - 1];
                            j--;
                        }
                        _tempMapHits[j] = t;
                    }
                }

                // nodeCol counts the nearest hits tagged Visnodes before the first untagged
                // collider, which blocks everything behind it. For example, sorted hits [node A at
                // 5, node B at 9, wall at 12, node C at 20] give nodeCol 2, and C is ignored.
                int nodeCol = hitCount;
                for (int i = 0; i < hitCount; i++) {
                    if (!_tempMapHits[i].collider.CompareTag("Visnodes")) {
                        nodeCol = i;
                        break;
                    }
                }

                if (nodeCol > 0) {
                    for (int j = 0; j < nodeCol; j++) {
                        RaycastHit line;
                        // Each candidate node is confirmed with a linecast against the check
                        // layers. A clear line, or a first hit on the node's room's main collider,
                        // marks it seen and stops the loop; any other blocker moves on to the next
                        // node. Tagged colliders must carry a Visnode component.
                        if (Physics.Linecast(transform.position, _tempMapHits[j].collider.transform.position, out line, mapCheckLayers.val)) {
                            Visnode vn = _tempMapHits[j].collider.GetComponent<Visnode>();
                            if (line.collider == vn.room.mainCol) {
                                vn.OnSeen(this);
                                break;
                            }
                        } else {
                            _tempMapHits[j].collider.GetComponent<Visnode>().OnSeen(this);
                            break;
                        }
                    }
                }
            }
        }
    }
    #region target
    /// <summary>
    /// Dispatches only on change. Switching straight from one useable to another dispatches target
    /// for the new one, with no detarget for the old one.
    /// </summary>
    void OnTargetUseable(IUseable oldUseable, IUseable newUseable) {
        if (oldUseable != newUseable) {
            if (newUseable == null) {
                onDetargetUseable.Dispatch(oldUseable);
            } else {
                onTargetUseable.Dispatch(newUseable);
            }
            targetedUseable = newUseable;
        }
    }

    /// <summary>
    /// Targeting a pickup also dispatches a comparison with the active module of the same type.
    /// ITEM and NONE pickups dispatch no comparison, and detargeting clears it with null.
    /// </summary>
    void OnTargetPickup(ItemPickup oldPickup, ItemPickup newPickup) {
        if (oldPickup != newPickup) {
            if (newPickup == null) {
                onDetargetPickup.Dispatch(oldPickup, oldPickup.guiParent);
                onCompare.Dispatch(null);
            } else {
                onTargetPickup.Dispatch(newPickup, newPickup.guiParent);
                switch (newPickup.module.moduleType) {
                    case ModuleType.ENGINE:
                        onCompare.Dispatch(inventory.activeEngine);
                        break;
                    case ModuleType.HULL:
                        onCompare.Dispatch(inventory.activeHull);
                        break;
                    case ModuleType.PRIMARY:
                        onCompare.Dispatch(inventory.activePrimary);
                        break;
                    case ModuleType.SECONDARY:
                        onCompare.Dispatch(inventory.activeSecondary);
                        break;
                }
            }
            targetedPickup = newPickup;
        }
    }
    #endregion

    #region inputEvents

    void OnDropAmmo(AmmoType ammoType, float ammo) {
        AmmoPickup.Drop(ammoType, ammo, transform.position, transform.rotation, 1f, true, true);
    }

    /// <summary>
    /// A usable target takes precedence. Otherwise the targeted pickup is taken if the inventory
    /// can hold its module, and a failure signal is dispatched if it cannot.
    /// </summary>
    void OnUse(InputEvent evt) {
        if (!UseUsable()) {
            if (targetedPickup != null) {
                if (CanPickUp(targetedPickup.view)) {
                    targetedPickup.PickUp(this);
                } else {
                    onPickupItemFail.Dispatch(targetedPickup);
                }
            }
        }
    }

    /// <summary>
    /// Here the order is reversed: the pickup is tried first, and the useable is used only when no
    /// pickup is targeted.
    /// </summary>
    void OnEquip(InputEvent evt) {
        if (targetedPickup != null) {
            targetedPickup.PickUpAndEquip(this);
        } else {
            UseUsable();
        }
    }

    /// <summary>
    /// Use, the use signal and PostUse run in that order. A useable that can no longer be used
    /// afterwards is removed from the candidates and detargeted.
    /// </summary>
    bool UseUsable() {
        if (targetedUseable != null && targetedUseable.canUse) {
            targetedUseable.Use(this);
            onUseUseable.Dispatch(targetedUseable);
            targetedUseable.PostUse();
            if (!targetedUseable.canUse) {
                touchingUseables.Remove(targetedUseable);
                OnTargetUseable(targetedUseable, null);
                targetedUseable = null;
            }
            return true;
        }
        return false;
    }


    void OnNextItem(InputEvent evt) {
        inventory.NextItem();
    }

    void OnPrevItem(InputEvent evt) {
        inventory.PrevItem();
    }

    void OnItem(InputEvent evt) {
        inventory.UseItem();
    }

    void OnHealth(InputEvent evt) {
        inventory.UseHealth();
    }
    #endregion


    #region stats
    /// <summary>
    /// Every ammo type that reaches OnUpdateAmmo, other than NONE, needs an entry in both maps,
    /// otherwise the indexer throws.
    /// </summary>
    private Dictionary<AmmoType, StatName> AMMO_GAIN_TO_STAT = new Dictionary<AmmoType, StatName>(new AmmoTypeComparer()){
        {AmmoType.ADVANCED, StatName.ADVANCED_GAINED},
        {AmmoType.BULLET, StatName.BULLETS_GAINED},
        {AmmoType.DART, StatName.DARTS_GAINED},
        {AmmoType.ENERGY, StatName.ENERGY_GAINED},
        {AmmoType.MISSILE, StatName.MISSILES_GAINED},
        {AmmoType.NANITES, StatName.NANITES_GAINED},
        {AmmoType.PLASMA, StatName.PLASMA_GAINED},
    };

    private Dictionary<AmmoType, StatName> AMMO_USE_TO_STAT = new Dictionary<AmmoType, StatName>(new AmmoTypeComparer()){
        {AmmoType.ADVANCED, StatName.ADVANCED_USED},
        {AmmoType.BULLET, StatName.BULLETS_USED},
        {AmmoType.DART, StatName.DARTS_USED},
        {AmmoType.ENERGY, StatName.ENERGY_USED},
        {AmmoType.MISSILE, StatName.MISSILES_USED},
        {AmmoType.NANITES, StatName.NANITES_USED},
        {AmmoType.PLASMA, StatName.PLASMA_USED},
    };
    /// <summary>
    /// The same instance is passed on every call, with its value overwritten just before use. The
    /// damage dictionaries below are handled the same way.
    /// </summary>
    Dictionary<StatCat, string> _ammoStatsTemp = new Dictionary<StatCat, string>(new StatCatComparer()){
        {StatCat.MODULE, string.Empty},
    };

    protected override void OnUpdateHealth(FloatEvent he, PlayerID pid) {
        if (_hasStarted) {
            // Only increases are recorded. For example, going from 40 to 55 adds 15 to
            // HEALTH_GAINED, and drops are ignored.
            float diff = he.newValue - he.oldValue;
            if (diff > 0f) {
                _statsMgr.AddStat(StatName.HEALTH_GAINED, diff, playerID, null, true);
            }
        }
        base.OnUpdateHealth(he, pid);
    }

    void OnUpdateAmmo(AmmoEvent a, PlayerID pid, IModule_Mediator expender) {
        if (_hasStarted && a.ammoType != AmmoType.NONE) {
            // A positive change is a gain. Anything else, including zero, is recorded as use with
            // the sign flipped: going from 30 to 27 records 3 used.
            float diff = a.newAmmo - a.oldAmmo;
            if (diff > 0f) {
                _statsMgr.AddStat(AMMO_GAIN_TO_STAT[a.ammoType], diff, playerID, null, true);
            } else {
                Dictionary<StatCat, string> dict = null;
                if (expender != null) {
                    _ammoStatsTemp[StatCat.MODULE] = expender.moduleName.ToString();
                    dict = _ammoStatsTemp;
                }
                _statsMgr.AddStat(AMMO_USE_TO_STAT[a.ammoType], -diff, playerID, dict, true);
                // Energy, bullet and plasma stamp the first fire time; dart, missile and advanced
                // stamp the second. Nanites stamp neither.
                switch (a.ammoType) {
                    case AmmoType.ENERGY:
                    case AmmoType.BULLET:
                    case AmmoType.PLASMA:
                        lastTimeFired1 = time.time;
                        break;
                    case AmmoType.DART:
                    case AmmoType.MISSILE:
                    case AmmoType.ADVANCED:
                        lastTimeFired2 = time.time;
                        break;
                }
            }
        }
    }

    Dictionary<StatCat, string> _damageEnemyStatsTemp = new Dictionary<StatCat, string>(new StatCatComparer()){
        {StatCat.ENEMY, string.Empty},
        {StatCat.WEAPON, string.Empty },
        {StatCat.AMMO, string.Empty },
        {StatCat.MODULE_TYPE, string.Empty },
    };
    Dictionary<StatCat, string> _damageSelfStatsTemp = new Dictionary<StatCat, string>(new StatCatComparer()){
        {StatCat.WEAPON, string.Empty },
    };
    Dictionary<StatCat, string> _damagedStatsTemp = new Dictionary<StatCat, string>(new StatCatComparer()){
        {StatCat.ENEMY, string.Empty},
        {StatCat.WEAPON, string.Empty },
    };
    /// <summary>
    /// The cast result is dereferenced directly, so any module equipped in a weapon slot must
    /// implement IModuleWeapon_Mediator.
    /// </summary>
    void OnEquipWeapon(IModule_Mediator mod, int slot, bool hullEquipping) {
        (mod as IModuleWeapon_Mediator).dmgCallback = OnDamageOther;
    }

    void OnDequipWeapon(IModule_Mediator mod, int slot, bool hullEquipping) {
        (mod as IModuleWeapon_Mediator).dmgCallback = null;
    }

    /// <summary>
    /// Hull listeners forward damage to OnDamaged and hardpoint switches to comparison updates.
    /// OnDequipHull removes the same three listeners.
    /// </summary>
    void OnEquipHull(IModule_Mediator mod, int slot, bool hullEquipping) {
        IModuleHull_Mediator hull = mod as IModuleHull_Mediator;
        hull.onDamaged.AddListener(OnDamaged);
        hull.hardpoints.primaries.onSwitch.AddListener(OnSwitchPrim);
        hull.hardpoints.secondaries.onSwitch.AddListener(OnSwitchSec);
    }

    void OnDequipHull(IModule_Mediator mod, int slot, bool hullEquipping) {
        IModuleHull_Mediator hull = mod as IModuleHull_Mediator;
        hull.onDamaged.RemoveListener(OnDamaged);
        hull.hardpoints.primaries.onSwitch.RemoveListener(OnSwitchPrim);
        hull.hardpoints.secondaries.onSwitch.RemoveListener(OnSwitchSec);
    }

    void OnEquipEngine(IModule_Mediator mod, int slot, bool hullEquipping) {
        IModuleEngine_Mediator eng = mod as IModuleEngine_Mediator;
        eng.onThrust.AddListener(OnEngineThrust);
        eng.onTorque.AddListener(OnEngineTorque);
    }

    void OnDequipEngine(IModule_Mediator mod, int slot, bool hullEquipping) {
        IModuleEngine_Mediator eng = mod as IModuleEngine_Mediator;
        eng.onThrust.RemoveListener(OnEngineThrust);
        eng.onTorque.RemoveListener(OnEngineTorque);
    }

    void OnSwitchPrim(IModule_Mediator mod) {
        onChangeComparison.Dispatch(mod);
    }

    void OnSwitchSec(IModule_Mediator mod) {
        onChangeComparison.Dispatch(mod);
    }

    void OnEngineTorque(Vector3 torque) {
        view.OnTorque(torque);
    }

    void OnEngineThrust(Vector3 thrust) {
        view.OnThrust(thrust);
    }

    public override void OnDamageOther(DamageEvent damage, bool dead = false) {
        // Stats are recorded only when the damaged target has a player ID other than NONE. A
        // killing hit adds 1 to KILLS instead of adding its damage to DMG_DONE. The signal is
        // dispatched in every case.
        if (damage.damagedPlayer != PlayerID.NONE) {
            _damageEnemyStatsTemp[StatCat.ENEMY] = damage.damagedName;
            _damageEnemyStatsTemp[StatCat.WEAPON] = damage.weaponName;
            _damageEnemyStatsTemp[StatCat.AMMO] = Tools.ToString(damage.damager.ammoType);
            _damageEnemyStatsTemp[StatCat.MODULE_TYPE] = Tools.ToString(damage.damager.moduleType);
            if (!dead) {
                _statsMgr.AddStat(StatName.DMG_DONE, damage.damage, playerID, _damageEnemyStatsTemp, true);
            } else {
                _statsMgr.AddStat(StatName.KILLS, 1, playerID, _damageEnemyStatsTemp, true);
            }
        }
        
        onDamageOther.Dispatch(damage, dead);
    }

    void OnDamaged(DamageEvent de, ShakeEvent? se) {
        // Damage caused by this player is counted as self damage, and all other damage is counted
        // as damage taken.
        if (de.damagerPlayer == playerID) {
            _damageSelfStatsTemp[StatCat.WEAPON] = de.weaponName;
            _statsMgr.AddStat(StatName.DMG_SELF, de.damage, playerID, _damageSelfStatsTemp, true);
        } else {
            _damagedStatsTemp[StatCat.ENEMY] = de.damagerName;
            _damagedStatsTemp[StatCat.WEAPON] = de.weaponName;
            _statsMgr.AddStat(StatName.DMG_TAKEN, de.damage, playerID, _damagedStatsTemp, true);
        }
        view.OnDamaged(de);
    }

    protected override void Die() {
        // The model is marked dead before the death stat, menu close, death signal and view death
        // run. The death stat is attributed from the model's last damage event.
        model.isAlive = false;

        _damagedStatsTemp[StatCat.ENEMY] = model.lastDamage.damagerName;
        _damagedStatsTemp[StatCat.WEAPON] = model.lastDamage.weaponName;
        _statsMgr.AddStat(StatName.DEATHS, 1, playerID, _damagedStatsTemp, true);

        guiShipMenuMgr.CloseAll();

        onPlayerDeath.Dispatch(this, model.lastDamage);
        view.OnDie();
    }

    public void ShowLevelStats(System.Action<IPlayer_Mediator> onDone = null, bool closeOnDone = true, bool won = false) {
		guiShipMenuMgr.OpenLevelStats(onDone, closeOnDone, won);
    }

    public void SelectPerks(bool endOfLevel = false, System.Action<IPlayer_Mediator> onDone = null, bool closeOnDone = true) {
        // Three perks are offered. maxPerks of -1 and nanites of -1 are passed when the menu opens
        // outside the end of a level, and there closeOnDone is forced to true.
        int levelPerks = 3;
        int maxPerks = -1;
        if (endOfLevel) {
            int nanitesGained = (int)_statsMgr.GetLevelStats(StatName.NANITES_GAINED, playerID).totals.total;
            int totalRunNanitesGained = (int)_statsMgr.GetRunStats(StatName.NANITES_GAINED, playerID).totals.total;
            // The perks earned come from this level's nanites and the run's total nanites. When
            // none are earned, the menu is skipped and onDone is called straight away.
            maxPerks = _levelMgr.PerksEarned(nanitesGained, totalRunNanitesGained);
            if (maxPerks > 0) {
                guiShipMenuMgr.OpenPerksMenu(levelPerks, maxPerks, nanitesGained, onDone, closeOnDone);
            } else if (onDone != null) {
                onDone(this);
            }
        } else {
            guiShipMenuMgr.OpenPerksMenu(levelPerks, maxPerks, -1, onDone, true);
        }
    }

    public void ShowEndLevelScreen(EndGameMode endMode, System.Action onDone = null, DamageEvent killData = null) {
        guiShipMenuMgr.OpenEndRunScreen(endMode, onDone, killData);
    }

    public void IncrementMission() {
        model.mission++;
    }
    #endregion
    #region AllPerks

    [Inject]
    public PopulateChassisSignal loadModules { get; set; }

    /// <summary>
    /// After the model is restored, its saved modules and perk IDs are dispatched to rebuild the
    /// chassis.
    /// </summary>
    protected override void PostModelDeserialized() {
        base.PostModelDeserialized();
        loadModules.Dispatch(this, model.modules, model.perkIDs);
    }


    public override void PostRegisterPerk(IPerk perk) {
        base.PostRegisterPerk(perk);
        // Perks registered before PostGenerate are not counted in PERKS_GAINED.
        if (_hasStarted) {
            _statsMgr.AddStat(StatName.PERKS_GAINED, 1f, playerID, new Dictionary<StatCat, string>() { { StatCat.MODULE, perk.perkName.ToString() } }, true);
        }
    }
    #endregion
}
