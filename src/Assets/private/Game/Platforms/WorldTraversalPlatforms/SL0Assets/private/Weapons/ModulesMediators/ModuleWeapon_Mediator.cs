/*
 * An abstract mediator that runs a weapon module's fire cycle. Input handlers either set model
 * flags or call FireRound, StartCharge and EndCharge directly. Update advances the model each
 * frame and starts the FireLoop coroutine when the model says it is firing but no loop is running.
 * Each shot checks the model's readiness and the chassis ammo, expends ammo, asks the view to
 * spawn projectiles and then dispatches outgoing signals. While the model is targeting, Update
 * keeps a cached manual target chosen by closeness to the camera's line of sight, and AutoAim
 * gives that target to later shots.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

using Behave.Runtime;

/**
 * ModuleWeapon_Mediator
 * 
 * Base weapon module mediator, handles fire lifecycle, basic mechanics, and common functionalities.
 **/
public abstract class ModuleWeapon_Mediator<TModel, TView> : Module_Mediator<TModel, TView>, ICraftable, IActor_Mediator, IModule_Mediator, IModuleWeapon_Mediator
	where TModel : IModuleWeapon_Model
	where TView : ModuleWeapon_View
{
	/// <summary>
	/// Layer mask of potential targets, used both by the manual targeting search in Update and by
	/// the per-shot search in AutoAim.
	/// </summary>
	[Inject(SWorld.lAUTOAIM_LAYERS)]
	public ISetting<LayerMask> autoaimLayers { get; set; }

	/// <summary>
	/// Update chooses the solid or plain player projectile layer by view.prjView.solid, while
	/// AutoAim always uses the plain one.
	/// </summary>
	[Inject(SWorld.PROJECTILE_LAYERS)]
	public ISetting<ProjectileLayers> prjLayers { get; set; }

	/// <summary>
	/// Update reads the entry for this module's playerID to get the camera forward for manual
	/// targeting, so that player needs an entry while targeting.
	/// </summary>
	[Inject]
	public ISetting<Dictionary<PlayerID, ICameraController>> playerCams { get; set; }

	[Inject]
	public IAutoAimer _aa { get; set; }

	[Inject]
	public IStatsMgr _statsMgr { get; set; }

	/**
	 * Signals for sending data out to other modules.
	 **/
	protected ShuntCollisionLayerSignal _onShuntCollisionLayer = new ShuntCollisionLayerSignal();
	/// <summary>
	/// Handed to view.FireRound with every normal and charge shot.
	/// </summary>
	public ShuntCollisionLayerSignal onShuntCollisionLayer { get { return _onShuntCollisionLayer; } }

	protected FireSignal _onFire = new FireSignal();
	/// <summary>
	/// Dispatched with STARTED when FireLoop begins, ON for each fired round and ENDED when the
	/// loop exits.
	/// </summary>
	public FireSignal onFire { get { return _onFire; } }

	protected FireSignal _onCharge = new FireSignal();
	/// <summary>
	/// Dispatched with STARTED when a normal charge begins, and with ENDED and no shake when a
	/// charge is released before it has started charging.
	/// </summary>
	public FireSignal onCharge { get { return _onCharge; } }

	protected FireSignal _onChargeFire = new FireSignal();
	public FireSignal onChargeFire { get { return _onChargeFire; } }

	protected Signal<bool> _onOverheat = new Signal<bool>();
	public Signal<bool> onOverheat { get { return _onOverheat; } }

	protected Signal<IModuleWeapon_Mediator> _onDryFire = new Signal<IModuleWeapon_Mediator>();
	/// <summary>
	/// Carries this mediator on each failed attempt: no ammo at autofire start, charge start or
	/// mid-shot.
	/// </summary>
	public Signal<IModuleWeapon_Mediator> onDryFire { get { return _onDryFire; } }

	protected Signal<FloatEvent> _onUpdateHeat = new Signal<FloatEvent>();
	public Signal<FloatEvent> onUpdateHeat { get { return _onUpdateHeat; } }

	protected Signal<bool> _onManualTargeting = new Signal<bool>();
	public Signal<bool> onManualTargeting { get { return _onManualTargeting; } }

	protected Signal<Transform> _onSelectTarget = new Signal<Transform>();
	public Signal<Transform> onSelectTarget { get { return _onSelectTarget; } }

	/// <summary>
	/// True only while FireLoop runs; Update checks it so a second loop is never started on top of
	/// a running one.
	/// </summary>
	protected bool isFiring = false;
	protected bool isPressingFire = false;
	/// <summary>
	/// Holds the previous frame's press state, so the autofire dry-fire signal is sent once when
	/// the button goes down, not on every held frame.
	/// </summary>
	protected bool wasPressingFire = false;
	/// <summary>
	/// Remembers whether the last loop pass was warmed up, so view.OnStartFire runs once on the
	/// transition.
	/// </summary>
	protected bool wasWarmedUp = false;

	// Rigidbody cache.
	private Rigidbody _rb;
	/// <summary>
	/// Looks up the Rigidbody on this object or a parent on first use; its velocity goes with each
	/// shot. If none is found, the lookup repeats on every access.
	/// </summary>
	protected Rigidbody rb { 
		get {
			if (_rb == null) {
				_rb = GetComponentInParent<Rigidbody>();
			}
			return _rb;
		} 
	}

	// Manual targeting cache.
	private Transform _currentManualTarget = null;

	// Stats decorations
	private Dictionary<StatCat, string> _weaponStatsTemp = new Dictionary<StatCat, string>(new StatCatComparer()) { { StatCat.WEAPON, string.Empty } };

	/**
	 * Icon key.
	 **/
	protected override string kIconKey {
		get { return Tools.ToString(ammoType); }
	}

	/**
	 * View properties.
	 **/
	public FireMode fireMode {
		get { return view.fireMode; }
		set { view.fireMode = value; }
	}

	/**
	 * Model properties.
	 **/
	// Ammo.
	public AmmoType ammoType {
		// Returns the first key in the ammo spec's enumeration order, so with several ammo types
		// the order of the spec decides; NONE when there is no spec.
		get {
			if (model.ammoSpec != null) {
				foreach (KeyValuePair<AmmoType, float> kvp in model.ammoSpec) {
					return kvp.Key; // We return the first we see.
				}
			}
			return AmmoType.NONE;
		}
	}

	/// <summary>
	/// Per-shot ammo scaled by dT and the discrete flag; StartCharge passes -1 only to test
	/// affordability.
	/// </summary>
	public AmmoData GetAmmoData(float dT) {
		return new AmmoData(model.ammoSpec, model.prjPerMuzzle, view.ammoCostFactor, dT, model.discrete, false);
	}

	/// <summary>
	/// Charge ammo is always treated as discrete with a dT of 1.
	/// </summary>
	public AmmoData GetChargeAmmoData() {
		return new AmmoData(model.chargeAmmoSpec, model.prjPerMuzzle, view.ammoCostFactor, 1, true, false);
	}

	public int ammoCostFactor {
		// Example: 2 projectiles per muzzle and LINKED mode with 4 muzzles gives 8; in another
		// mode with 2 muzzles per mesh it gives 4.
		get {
			// For 'linker' we cost factor for muzzles across all meshes that are being linked. Other linker types require another mode.
			return model.prjPerMuzzle * ((fireMode == FireMode.LINKED) ? view.muzzleCount : view.muzzlesPerMesh);
		}
	}

	public virtual float fireRate {
		get { return model.fireRate; }
	}

	public float accuracy {
		get { return model.accuracy; }
	}

	public float damage {
		get { return model.damage; }
	}

	// FX.
	protected ShakeEvent shakeOnFire {
		get { return model.shakeOnFire; }
	}

	protected ShakeEvent shakeOnCharge {
		get { return model.shakeOnCharge; }
	}

	protected ShakeEvent shakeOnChargeFire {
		get { return model.shakeOnChargeFire; }
	}

	protected ShakeEvent shakeOnStartFire {
		get { return model.shakeOnStartFire; }
	}

	protected ShakeEvent shakeOnEndfire {
		get { return model.shakeOnEndFire; }
	}

	/**
	 * Callback for shot dmg results from projectiles.
	 **/
	public DamageCallback dmgCallback {
		set { view.dmgCallback = value; }
	}

	/**
	 * Main logic.
	 **/
	protected virtual void Start() {
		// Clearing the flag keeps Update from launching FireLoop before any input arrives.
		model.isFiring = false;
		model.onOverheat.AddListener(OnOverheat);
		model.onUpdateHeat.AddListener(OnUpdateHeat);
		model.onUpdateCharge.AddListener(OnUpdateCharge);
		model.onAutoChargeFire.AddListener(OnAutoChargeFire);
		// Stat Tracking
		view.onShotsFired.AddListener(AddShotStats);
	}

	/// <summary>
	/// model.Update runs first so heat and warmup state are current before the CanFire checks
	/// below.
	/// </summary>
	protected virtual void Update() {
		// Update model data.
		model.Update(time.deltaTime);

		// Autofire.
		if (model.isFiring && !isFiring) {
			// A loop starts only if the fire rate allows and the chassis can pay one frame's worth
			// of ammo.
			if (model.CanFire(view.fireRateFactor)) {
				if (chassisModel.CanExpendAmmo(GetAmmoData(time.deltaTime), 1)) {
					StartCoroutine(FireLoop());
				}

				// If no ammo.
				else {
					if (!wasPressingFire) {
						onDryFire.Dispatch(this);
					}
				}
			}
		}

		// Must run after the dry-fire check, which compares against the previous frame.
		wasPressingFire = isPressingFire;

		// Manual targeting.
		if (model.isTargeting) {
			// Caching.
			Vector3 camFwd = playerCams.val[playerID].fwd;

			// AA Parameters.
			// Range.
			float aaDist = -1;

			// Take the min of the two, unless we lack one or boths bounds.
			if (view.aaDistance <= 0) {
				// Example: a view distance of 0 and a model range of 50 gives 50, and 30 with 50
				// gives 30.
				aaDist = model.manualTargetMaxRange;
			} else if (model.manualTargetMaxRange <= 0) {
				aaDist = view.aaDistance;
			} else {
				aaDist = Mathf.Min(view.aaDistance, model.manualTargetMaxRange);
			}

			// Angle.
			float aaAngle = -1;

			// Take the min of the two, unless we lack one or boths bounds.
			if (view.aaAngle <= 0) {
				aaAngle = model.manualTargetMaxAngle;
			} else if (model.manualTargetMaxAngle <= 0) {
				aaAngle = view.aaAngle;
			} else {
				aaAngle = Mathf.Min(view.aaAngle, model.manualTargetMaxAngle);
			}

			// SHALLOWEST mode searches along the camera forward from this weapon's position and
			// passes the module's root-minus-one transform.
			var targets = _aa.AutoAim(transform.position, 
				                      camFwd, 
				                      aaDist, 
				                      aaAngle,
				                      transform.RootMinusOne(), 
				                      (view.prjView.solid) ? prjLayers.val.playerPrjSolidCol.value : prjLayers.val.playerPrjCol.value,
				                      autoaimLayers.val.value, // Layers of potential targets.
				                      AutoAimMode.SHALLOWEST);
			// Only a non-null first hit that differs from the cached target can replace it.
			if (targets != null && targets.Length > 0 && targets[0] != null && targets[0] != _currentManualTarget) {
				// Make sure we're in FOV & the closest to the cam's line of sight.
				if (Vector3.Angle(transform.forward, targets[0].position - transform.position) < (model.manualTargetMaxAngle > 0 ? model.manualTargetMaxAngle : aaAngle)) {
					bool change = false;

					if (_currentManualTarget != null) {
						// An existing target is replaced only when the new one lies closer to the
						// camera line, for example at 5° against 12°.
						if (Vector3.Angle(camFwd, targets[0].position - transform.position) < Vector3.Angle(camFwd, _currentManualTarget.position - transform.position)) {
							change = true;
						}
					} else {
						change = true;
					}

					if (change) {
						_currentManualTarget = targets[0];
						onSelectTarget.Dispatch(_currentManualTarget);
					}
				}
			} 
		}

		// Target loss.
		if (_currentManualTarget != null) {
			// Loss uses the larger of each pair of bounds, while selection used the smaller, so a
			// target near the edge is not dropped as soon as it is picked.
			if ( Vector3.Distance(transform.position, _currentManualTarget.position) > Mathf.Max(model.manualTargetMaxRange, view.aaDistance)
				||
				Vector3.Angle(transform.forward, _currentManualTarget.position - transform.position) > Mathf.Max(model.manualTargetMaxAngle, view.aaAngle)
				) {
				
				Debug.DrawLine(transform.position, _currentManualTarget.position, Color.red, 0.1f);
				_currentManualTarget = null;
				// Dispatching null tells listeners the target is gone.
				onSelectTarget.Dispatch(_currentManualTarget);
			}
		}

		// Targeting vis.
		if (_currentManualTarget != null) {
			Debug.DrawLine(transform.position, _currentManualTarget.position, Color.red, Time.deltaTime);
		}
	}

	/// <summary>
	/// The coroutine lives as long as model.isFiring; EndFire, OnNoAmmo and OnOverheat end it by
	/// clearing that flag.
	/// </summary>
	protected virtual IEnumerator FireLoop() {
		isFiring = true;

		// Weapons with warmup defer view.OnStartFire until the loop sees model.isWarmedUp.
		if (!model.hasWarmUp) {
			view.OnStartFire(fireRate, model.discrete);
			view.StartWarmupFX();
		}

		// Initial fire.
		onFire.Dispatch(InputState.STARTED, shakeOnStartFire);

		// Reused while waiting for warmup, polling once per fixed step.
		var waitDeltaTime = new WaitForSeconds(time.fixedDeltaTime);

		// Loop firing.
		while (model.isFiring) {
			if (model.hasWarmUp && !wasWarmedUp) {
				if (model.isWarmedUp) {
					view.OnStartFire(fireRate, model.discrete);
				}
			}

			if (!model.hasWarmUp || model.isWarmedUp) {
				wasWarmedUp = true;

				// Calculate basic time.
				// This variable will then modified based on insta fire status.
				float fireTime = model.discrete ? (1.0f / (model.fireRate * view.fireRateFactor)) : time.fixedDeltaTime;

				FireRound(fireTime);

				yield return new WaitForSeconds(fireTime);
			} else {
				wasWarmedUp = false;
				yield return waitDeltaTime;
			}
		}

		// Last fire.
		isFiring = false;
		// isFiring is cleared before ENDED, so a later Update may start a fresh loop.
		onFire.Dispatch(InputState.ENDED, shakeOnEndfire);
	}

	// Handles standard input firing.
	protected void OnFire(InputEvent evt) {
		// For auto-fire weapons a press only raises the model flag, and Update starts the loop; a
		// release stops it.
		if (model.autoFire) {
			if (evt.state == InputState.STARTED) {
				isPressingFire = true;

				if (!model.isFiring) {
					StartFire();
				}
			} else if (evt.state == InputState.ENDED) {
				isPressingFire = false;

				if (model.isFiring) {
					EndFire();
				}
			}
			
			// Handle detonation event for non auto fire weapons.
		} else if (model.detonatable) {
			// Non-auto detonatable weapons fire a round on any event that reaches this handler.
			FireRound();
		}
	}

	// Handles click firing.
	protected void OnFireClick(InputEvent evt) {
		// A click deprimes detonatable weapons and fires a single round for other non-auto
		// weapons.
		if (model.detonatable) {
			view.Deprime();
		} else if (!model.autoFire) {
			FireRound();
		}
	}

	// Handles press hold firing.
	protected void OnFireHold(InputEvent evt) {
		// For non-auto weapons a press starts a charge, and a release finishes the charge,
		// detonates or fires one round.
		if (!model.autoFire) {
			if (evt.state == InputState.STARTED) {
				if (model.chargeable || model.manualTargetCharge) {
					StartCharge();
				}
			}

			if (evt.state == InputState.ENDED) {
				if (model.chargeable || model.manualTargetCharge) {
					EndCharge();
				} else if (model.detonatable) {
					view.Detonate();
				} else {
					FireRound();
				}
			}
		}
	}

	protected virtual void StartFire() {
		// Only auto-fire weapons set the flag; warmup FX play in every case.
		if (model.autoFire) {
			model.isFiring = true;
		}

		view.StartWarmupFX();
	}

	/// <summary>
	/// The forced flag suppresses the release round for plain non-auto weapons, as OnNoAmmo and
	/// OnOverheat need.
	/// </summary>
	protected virtual void EndFire(bool forced = false) {
		if (!model.autoFire) {
			if (model.chargeable || model.manualTargetCharge) {
				EndCharge();
			} else if (!forced) {
				FireRound();
			}
		} else {
			model.isFiring = false;
			view.OnEndFire();
		}
	}

	protected virtual void OnNoAmmo() {
		EndFire(true);
		onDryFire.Dispatch(this);
	}

	protected virtual void OnOverheat(bool overheat) {
		if (overheat) {
			EndFire(true);
		} else {
			// When overheating ends, firing resumes if the button is still held.
			if (isPressingFire) {
				StartFire();
			}
		}

		onOverheat.Dispatch(overheat);
		view.OnOverheat(overheat);
	}

	protected virtual void OnUpdateHeat(FloatEvent h) {
		onUpdateHeat.Dispatch(h);
	}

	protected virtual void OnUpdateCharge(FloatEvent fe) {
		// Each charge step rechecks charge ammo and cancels the charge once it can't be paid.
		if (!chassisModel.CanExpendAmmo(GetChargeAmmoData(), 1)) {
			EndCharge();
		} else {
			view.OnUpdateCharge(fe);
		}
	}

	protected virtual void OnAutoChargeFire(float chargeFactor) {
		// EndCharge then fires the charge shot if charging has started.
		EndCharge();
	}

	protected virtual void OnFireRound() {
		// Blast Thrust.
		onFire.Dispatch(InputState.ON, shakeOnFire);
	}

	protected virtual void OnFireChargeRound(float ammoCost, float chargeFactor) {
		// Blast Thrust.
		onChargeFire.Dispatch(InputState.ON, shakeOnChargeFire);
	}

	// General logic.
	protected virtual void FireRound(float dT = 1f) {
		// Make sure we're warmed up.
		if (model.isWarmedUp && model.CanFire(view.fireRateFactor)) {
			AmmoData ammo = GetAmmoData(dT);
			if (chassisModel.CanExpendAmmo(ammo, 1)) {
				// Model Fire will expend energy based on fireRate.
				model.Fire(ammo.factor);

				// Chassis expends the ammo.
				chassisModel.ExpendAmmo(ammo, this, 1);
			
				// View Fire.
				view.FireRound(dT, model.prjData, this, chassis, rb.velocity, chassisModel.hullColliders, chassisModel.playerID, null, onShuntCollisionLayer, AutoAim());
				OnFireRound();
			} else {
				// Fire signal for empty.
				OnNoAmmo();
			}
		}

		// Charging is cleared whether or not a round was fired.
		model.isCharging = false;
	}

	protected virtual void FireChargeRound(float dT = 1f) {
		// Affordability is checked in StartCharge and OnUpdateCharge rather than here; the charge
		// factor is read before model.Fire runs.
		if (model.CanFire(view.fireRateFactor)) {
			AmmoData ammo = GetChargeAmmoData();
			float chargeFactor = model.chargeFactor;

			// Model fire.
			model.Fire(ammo.factor);

			// Expend charge ammo.
			ammo.usePartial = true;
			chassisModel.ExpendAmmo(ammo, this, 1);

			// View Fire.
			view.FireRound(dT, model.chargePrjData, this, chassis, rb.velocity, chassisModel.hullColliders, chassisModel.playerID, null, onShuntCollisionLayer, AutoAim());

			OnFireChargeRound(ammo.factor, chargeFactor);
		}

		model.isCharging = false;
	}

	protected Transform[] AutoAim() {
		// Returns null when the model disables autoaim; a cached manual target is used before a
		// fresh search from the view's aaLook.
		if (model.autoAim) {
			if (_currentManualTarget != null) {
				return new Transform[1] { _currentManualTarget };
			} else {
				return _aa.AutoAim(view.aaLook.position, 
				                   view.aaLook.forward, 
				                   view.aaDistance, 
				                   view.aaAngle,
				                   transform.RootMinusOne(), 
				                   prjLayers.val.playerPrjCol.value,
				                   autoaimLayers.val.value, // Layers of potential targets.
				                   view.aaMode);
			}
		}

		return null;
	}

	protected virtual void FireStream() {
	}

	/// <summary>
	/// Manual-target weapons enter targeting instead of charging, unless fireAfterTarget is set and
	/// the chassis can't pay a shot.
	/// </summary>
	protected virtual void StartCharge() {
		// Manual targets.
		if (model.manualTargetCharge) {
			// Only go into targeting state if we have a target mechanic, else just start firing charge.
			if (!model.fireAfterTarget || chassisModel.CanExpendAmmo(GetAmmoData(-1f), 1)) {
				model.isTargeting = true;
				onManualTargeting.Dispatch(true);
			} else {
				onDryFire.Dispatch(this);
			}

			return;
		}

		// Normal charge weapons.
		if (chassisModel.CanExpendAmmo(GetChargeAmmoData(), 1)) {
			view.OnStartCharge();
			model.isCharging = true;

			onCharge.Dispatch(InputState.STARTED, shakeOnCharge);
		} else {
			onDryFire.Dispatch(this);
		}
	}

	/// <summary>
	/// While targeting, release leaves targeting, fires at the cached target when fireAfterTarget
	/// is set, then clears it and returns. Otherwise it falls through to normal charge handling.
	/// </summary>
	protected virtual void EndCharge() {
		// Handle manual targeting.
		if (model.manualTargetCharge) {
			if (model.isTargeting) {
				model.isTargeting = false;
				onManualTargeting.Dispatch(false);

				// If we want to immediately fire.
				if (model.fireAfterTarget && _currentManualTarget != null) {
					FireRound();
					_currentManualTarget = null;
					onSelectTarget.Dispatch(_currentManualTarget);
				}

				return;
			}
		}

		// Normal charge weapons.
		view.OnEndCharge(model.chargeFactor);

		// If we don't have enough charge to even fire...
		if (model.hasStartedCharging) {
			FireChargeRound();
		} else {
			model.isCharging = false;
			onCharge.Dispatch(InputState.ENDED, null);
		}
	}

	// Stats.
	private void AddShotStats(RoundData dat)
	{
		// Stats are kept only for players, never for AI or NONE.
		if (playerID != PlayerID.AI && playerID != PlayerID.NONE)
		{
			_weaponStatsTemp[StatCat.WEAPON] = moduleName.ToString();
			_statsMgr.AddStat(StatName.SHOTS_FIRED, dat.shots, playerID, _weaponStatsTemp, true);
			_statsMgr.AddStat(StatName.ROUNDS_FIRED, dat.rounds, playerID, _weaponStatsTemp, true);
		}
	}

	// Views don't have the parent context so they can't reparent. So, the mediator handles this for them.
	public void ReparentMuzzles(Transform newParent = null) {
		view.ReparentMuzzles(newParent);
	}
	public void PrePoolPrj(uint num) {
		// If we have anything, fill the pool for it.
		if (num > 0) {
			Projectile_View.FillPoolAsync(view.prjView, num);
		}
	}

	protected override void UnsubscribeTo(IInputReader ir) {
		// Handle any ending behavior.
		if (model.isFiring) {
			InputEvent evt = new InputEvent();
			evt.dT = 0.02f; // Fixed time.
			evt.state = InputState.ENDED;
			OnFire(evt);
		}
	}
}
