/*
 * Holds a weapon module's configuration and its live fire, charge, heat and warm-up state. Combat
 * stats come from the base class's module factors, with damage also scaled by a chassis factor.
 * Callers step the state with Update(dT) each tick and record shots with Fire, then read the
 * results through CanFire, the stat properties and the signals Update dispatches. Copy duplicates
 * the serialized configuration only, so a copy starts cool, uncharged and with fresh signals.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using strange.extensions.signal.impl;

[System.Serializable]
public class ModuleWeapon_Model : Module_Model, IModuleWeapon_Model
{
	/// <summary>
	/// Each instance creates its own signals; the copy constructor does not pass listeners on.
	/// </summary>
	private Signal<FloatEvent> _onUpdateHeat = new Signal<FloatEvent>();
	private Signal<bool> _onOverheat = new Signal<bool>();
	private Signal<FloatEvent> _onUpdateCharge = new Signal<FloatEvent>();
	private Signal<float> _onAutoChargeFire = new Signal<float>();

	[JsonIgnore]
	public Signal<FloatEvent> onUpdateHeat { get { return _onUpdateHeat; } }
	[JsonIgnore]
	public Signal<bool> onOverheat { get { return _onOverheat; } }

	[JsonIgnore]
	public Signal<FloatEvent> onUpdateCharge { get { return _onUpdateCharge; } }
	[JsonIgnore]
	public Signal<float> onAutoChargeFire { get { return _onAutoChargeFire; } }

	public ModuleWeapon_Model():base() { }
	protected ModuleWeapon_Model (ModuleWeapon_Model m):base(m)
	{
		// Ammo dictionaries are copied into new instances so changing a copy's specs leaves the
		// source untouched. A null source dictionary stays null.
		if(m.ammoSpec != null) ammoSpec = new Dictionary<AmmoType, float>(m.ammoSpec);
		if(m.chargeAmmoSpecMax != null) chargeAmmoSpecMax = new Dictionary<AmmoType, float>(m.chargeAmmoSpecMax);
		if(m.chargeAmmoSpecMin != null) chargeAmmoSpecMin = new Dictionary<AmmoType, float>(m.chargeAmmoSpecMin);	
		_chargeAccuracyFactorMin = m._chargeAccuracyFactorMin;
		_chargeAccuracyFactorMax = m._chargeAccuracyFactorMax;
		_chargeDamageFactorMin = m._chargeDamageFactorMin;
		_chargeDamageFactorMax = m._chargeDamageFactorMax;
		_chargeSplashMin = m._chargeSplashMin;
		_chargeSplashMax = m._chargeSplashMax;
		_chargeStunChanceFactorMin = m._chargeStunChanceFactorMin;
		_chargeStunChanceFactorMax = m._chargeStunChanceFactorMax;
		_chargeStunMinFactorMin = m._chargeStunMinFactorMin;
		_chargeStunMinFactorMax = m._chargeStunMinFactorMax;
		_chargeStunMaxFactorMin = m._chargeStunMaxFactorMin;
		_chargeStunMaxFactorMax = m._chargeStunMaxFactorMax;
		_discrete = m._discrete;
		_autoFire = m._autoFire;
		_detonatable = m._detonatable;
		_chargeable = m._chargeable;
		_autoAim = m._autoAim;
		_manualTargetCharge = m._manualTargetCharge;
		_fireAfterTarget = m._fireAfterTarget;
		_manualTargetMaxRange = m._manualTargetMaxRange;
		_manualTargetMaxAngle = m._manualTargetMaxAngle;
		_autoChargeFire = m._autoChargeFire;
		_chargeTimeMin = m._chargeTimeMin;
		_chargeTimeMax = m._chargeTimeMax;
		warmupTime = m.warmupTime;
		_shakeOnFire = m._shakeOnFire;
		_shakeOnCharge = m._shakeOnCharge;
		_shakeOnChargeFire = m._shakeOnChargeFire;
		_shakeOnStartFire = m._shakeOnStartFire;
		_shakeOnEndFire = m._shakeOnEndFire;
		_heatAdded = m._heatAdded;
		_heatThreshold = m._heatThreshold;
	}

	public override IActor_Model Copy ()
	{
		return new ModuleWeapon_Model(this);
	}

	[JsonProperty, SerializeField]
	private float _chargeSplashMin;
	[JsonProperty, SerializeField]
	private float _chargeSplashMax;

	[JsonProperty, SerializeField]
	protected bool _detonatable = false;
	[JsonProperty, SerializeField]
	protected bool _chargeable = false;
	[JsonProperty, SerializeField]
	protected bool _autoAim = false;
	[JsonProperty, SerializeField]
	protected bool _manualTargetCharge = false;
	[JsonProperty, SerializeField]
	protected bool _autoChargeFire = false;

	[JsonProperty, SerializeField]
	protected float _chargeTimeMin;
	[JsonProperty, SerializeField]
	protected float _chargeTimeMax;

	/// <summary>
	/// Grows only while isCharging is set, and Update resets it to zero on the first tick after
	/// charging stops.
	/// </summary>
	protected float _timeSinceCharge;

	[JsonProperty]
	private float warmupTime;
	/// <summary>
	/// Starts at 0, so a new model counts as warmed up until it has been idle. Idle ticks raise it
	/// toward warmupTime and firing ticks lower it again.
	/// </summary>
	private float timeTilWarm;

	[JsonProperty, SerializeField]
	private ShakeEvent _shakeOnFire;
	[JsonProperty, SerializeField]
	private ShakeEvent _shakeOnCharge;
	[JsonProperty, SerializeField]
	private ShakeEvent _shakeOnChargeFire;
	[JsonProperty, SerializeField]
	private ShakeEvent _shakeOnStartFire;
	[JsonProperty, SerializeField]
	private ShakeEvent _shakeOnEndFire;

	[JsonIgnore]
	public ProjectileData prjData
	{ get {
			// A new ProjectileData snapshot is built on every read, so it reflects the current
			// factors, charge and heat.
			return new ProjectileData(
				damage,
				splash,
				fireCone,
				ammoSpec,
				fireRate,
				stunChance,
				stunTimeMin,
				stunTimeMax,
				discrete,
				prjPerMuzzle,
				chargeFactor,
				heat
				);
		} }
	[JsonIgnore]
	public ProjectileData chargePrjData
	{ get {
			// Uses the charge-scaled stats, with 1 passed where prjData passes fireRate.
			return new ProjectileData(
				chargeDamage,
				chargeSplash,
				chargeFireCone,
				chargeAmmoSpec,
				1,
				chargeStunChance,
				chargeStunMin,
				chargeStunMax,
				discrete,
				prjPerMuzzle,
				chargeFactor,
				heat
				);
		} }

	[JsonIgnore]
	public float damage
	{
		get {
			// Only the first entry enumerated from ammoSpec picks the chassis multiplier. An empty
			// dictionary, or a type without a case below, leaves dmg at the module factor.
			float dmg = GetFactor (ModuleFactor.DAMAGE);
			if(ammoSpec != null){
				AmmoType type = AmmoType.NONE;
				foreach(KeyValuePair<AmmoType, float> kvp in ammoSpec){
					type = kvp.Key;
					break;
				}
				switch(type){
				case AmmoType.ENERGY:
					dmg *= chassisModel.GetFactor(ModuleFactor.DAMAGE_ENERGY);
					break;
				case AmmoType.BULLET:
					dmg *= chassisModel.GetFactor(ModuleFactor.DAMAGE_BULLET);
					break;
				case AmmoType.PLASMA:
					dmg *= chassisModel.GetFactor(ModuleFactor.DAMAGE_PLASMA);
					break;
				}
			}
			return dmg;
		}
	}
	[JsonIgnore]
	public float damageFactor
	{
		get  {
			return GetPlainFactor (ModuleFactor.DAMAGE);
		}
	}

	[JsonProperty, SerializeField]
	private float _chargeAccuracyFactorMin = 1;
	[JsonProperty, SerializeField]
	private float _chargeAccuracyFactorMax = 1;
	[JsonProperty, SerializeField]
	private float _chargeDamageFactorMin = 1;
	[JsonProperty, SerializeField]
	private float _chargeDamageFactorMax = 1;
	[JsonProperty, SerializeField]
	private float _chargeStunChanceFactorMin = 1;
	[JsonProperty, SerializeField]
	private float _chargeStunChanceFactorMax = 1;
	[JsonProperty, SerializeField]
	private float _chargeStunMinFactorMin = 1;
	[JsonProperty, SerializeField]
	private float _chargeStunMinFactorMax = 1;
	[JsonProperty, SerializeField]
	private float _chargeStunMaxFactorMin = 1;
	[JsonProperty, SerializeField]
	private float _chargeStunMaxFactorMax = 1;

	[JsonIgnore]
	public float splash
	{ get { return GetFactor(ModuleFactor.SPLASH); } }
	[JsonIgnore]
	public float splashFactor
	{ get { return GetPlainFactor (ModuleFactor.SPLASH); } }
	[JsonIgnore]
	public float fireRate
	{ get { return GetFactor(ModuleFactor.FIRE_RATE); } }
	[JsonIgnore]
	public float fireRateFactor
	{ get { return GetPlainFactor (ModuleFactor.FIRE_RATE); } }
	/// <summary>
	/// Accuracy factor 0.8 gives 45 * 0.2 = 9. Any factor of 1 or more gives 0, never a negative
	/// cone.
	/// </summary>
	[JsonIgnore]
	public float fireCone
	{ get { return Mathf.Max(45 * (1 - GetFactor(ModuleFactor.ACCURACY)), 0); } }
	/// <summary>
	/// Factor 0.8 gives 80, and the result is capped at 100.
	/// </summary>
	[JsonIgnore]
	public float accuracy
	{ get { return Mathf.Min(100*GetFactor(ModuleFactor.ACCURACY), 100); } }
	[JsonIgnore]
	public float accuracyFactor
	{ get { return GetPlainFactor (ModuleFactor.ACCURACY); } }
	[JsonIgnore]
	public int prjPerMuzzle
	{ get { return (int)Mathf.Round(GetFactor(ModuleFactor.PROJECTILES)); } }
	[JsonIgnore]
	public float prjFactor
	{ get { return GetPlainFactor (ModuleFactor.PROJECTILES); } }
	[JsonIgnore]
	public float dmgPrjFactor
	{ get { return hasVariablePrj ? (damageFactor+prjFactor)/2 : damageFactor; } }
	[JsonIgnore]
	public bool hasVariablePrj
	{ get { return CanVary(ModuleFactor.PROJECTILES, true); } }

	[JsonProperty, SerializeField]
	public Dictionary<AmmoType, float> ammoSpec { get; private set; }
	[JsonProperty, SerializeField]
	protected Dictionary<AmmoType, float> chargeAmmoSpecMax { get; private set; }
	[JsonProperty, SerializeField]
	protected Dictionary<AmmoType, float> chargeAmmoSpecMin { get; private set; }
	private Dictionary<AmmoType, float> dummyChargeAmmoSpec;
	[JsonIgnore]
	public Dictionary<AmmoType, float> chargeAmmoSpec
	{ 
		get { 
			// Without both min and max specs, a copy of ammoSpec is rebuilt on every read and
			// returned.
			if(chargeAmmoSpecMax == null || chargeAmmoSpecMin == null) {
				dummyChargeAmmoSpec = new Dictionary<AmmoType, float>();
				foreach(var kvp in ammoSpec){
					dummyChargeAmmoSpec.Add(kvp.Key, kvp.Value);
				}
			}
			// Once the fallback copy exists, it is returned on every later read.
			if(dummyChargeAmmoSpec != null) return dummyChargeAmmoSpec;
			// Each value is interpolated between min and max by chargeFactor, so min 10, max 30
			// and charge 0.5 give 20. Every key in the min spec must also be in the max spec, or
			// the indexer throws.
			Dictionary<AmmoType, float> dict = new Dictionary<AmmoType, float> (new AmmoTypeComparer()); 
			foreach(var kvp in chargeAmmoSpecMin){
				dict.Add(kvp.Key, Mathf.Lerp(kvp.Value, chargeAmmoSpecMax[kvp.Key], chargeFactor)); 
			}
			return dict;
		} }

	[JsonIgnore]
	public float chargeAccuracy { get { return accuracy * Mathf.Lerp (_chargeAccuracyFactorMin, _chargeAccuracyFactorMax, chargeFactor); } }
	/// <summary>
	/// The interpolation runs from Max to Min, the reverse of chargeAccuracy. With min 1 and max 2,
	/// the cone multiplier moves from 2 at no charge to 1 at full charge.
	/// </summary>
	[JsonIgnore]
	public float chargeFireCone { get { return fireCone * Mathf.Lerp (_chargeAccuracyFactorMax, _chargeAccuracyFactorMin, chargeFactor); } }
	[JsonIgnore]
	public float chargeDamage { get { return damage * Mathf.Lerp (_chargeDamageFactorMin, _chargeDamageFactorMax, chargeFactor); } }
	/// <summary>
	/// This and the three stun values return the interpolated field itself, with no base splash or
	/// stun stat multiplied in.
	/// </summary>
	[JsonIgnore]
	public float chargeSplash { get { return Mathf.Lerp (_chargeSplashMin, _chargeSplashMax, chargeFactor); } }
	[JsonIgnore]
	public float chargeStunChance { get { return Mathf.Lerp (_chargeStunChanceFactorMin, _chargeStunChanceFactorMax, chargeFactor); } }
	[JsonIgnore]
	public float chargeStunMin { get { return Mathf.Lerp (_chargeStunMinFactorMin, _chargeStunMinFactorMax, chargeFactor); } }
	[JsonIgnore]
	public float chargeStunMax { get { return Mathf.Lerp (_chargeStunMaxFactorMin, _chargeStunMaxFactorMax, chargeFactor); } }

	[JsonProperty, SerializeField]
	protected bool _discrete = true;
	[JsonIgnore]
	public bool discrete
	{ get { return _discrete; } }
	[JsonProperty, SerializeField]
	protected bool _autoFire = true;
	[JsonIgnore]
	public bool autoFire
	{ get { return _autoFire; } }

	[JsonProperty, SerializeField]
	protected bool _fireAfterTarget = true;
	[JsonProperty, SerializeField]
	protected float _manualTargetMaxRange = -1;
	[JsonProperty, SerializeField]
	protected float _manualTargetMaxAngle = -1;

	[JsonIgnore]
	public bool detonatable
	{ get { return _detonatable; } }
	[JsonIgnore]
	public bool chargeable
	{ get { return _chargeable; } }
	[JsonIgnore]
	public bool autoAim
	{ get { return _autoAim; } }
	[JsonIgnore]
	public bool manualTargetCharge
	{ get { return _manualTargetCharge; } }
	[JsonIgnore]
	public bool fireAfterTarget
	{ get { return _fireAfterTarget; } }
	[JsonIgnore]
	public float manualTargetMaxRange
	{ get { return _manualTargetMaxRange; } }
	[JsonIgnore]
	public float manualTargetMaxAngle
	{ get { return _manualTargetMaxAngle; } }
	[JsonIgnore]
	public float chargeFactor
	{ get {	return _chargeable && isCharging ? Mathf.Clamp((_timeSinceCharge-_chargeTimeMin)/(_chargeTimeMax-_chargeTimeMin),0,1) : -1; } }

	[JsonIgnore]
	public bool isFiring { get; set; }
	[JsonIgnore]
	public bool isCharging { get; set; }
	[JsonIgnore]
	public bool isTargeting { get; set; }
	[JsonIgnore]
	public bool hasStartedCharging { get; private set; }

	[JsonIgnore]
	public bool isWarmedUp { get { return timeTilWarm <= 0; } }
	[JsonIgnore]
	public bool hasWarmUp 
	{ get { return warmupTime > 0; } }

	[JsonIgnore]
	public ShakeEvent shakeOnFire { get { return _shakeOnFire; } }
	[JsonIgnore]
	public ShakeEvent shakeOnCharge { get { return _shakeOnCharge; } }
	[JsonIgnore]
	public ShakeEvent shakeOnChargeFire { get { return _shakeOnChargeFire; } }
	[JsonIgnore]
	public ShakeEvent shakeOnStartFire { get { return _shakeOnStartFire; } }
	[JsonIgnore]
	public ShakeEvent shakeOnEndFire { get { return _shakeOnEndFire; } }

	[JsonProperty, SerializeField]
	protected float _heatAdded;
	[JsonProperty, SerializeField]
	private float _heatThreshold = 0.5f;
	private float _heat;
	/// <summary>
	/// Update uses this field for the cooling rate and the overheat limit, while maxHeat returns
	/// the literal 1 for events.
	/// </summary>
	private float _maxHeat = 1;
	private bool _isOverheated;
	[JsonIgnore]
	public float heat
	{ get { return _heat; } }
	[JsonIgnore]
	public float maxHeat
	{ get { return 1; } }
	/// <summary>
	/// A cooling factor of 2 gives a coolTime of 0.5, so heat falls by 2 per second.
	/// </summary>
	[JsonIgnore]
	public float coolTime
	{ get { return 1.0f/GetFactor (ModuleFactor.COOLING); } }

	/// <summary>
	/// The large starting value lets the first discrete shot pass the fire-rate check.
	/// </summary>
	private float _timeSinceFired = 999;

	public bool CanFire(float fireRateFactor = 1)
	{
		// Auto-fire and continuous weapons are gated only by overheat. Other weapons also need the
		// shot interval, so fireRate 4 with factor 1 requires more than 0.25 seconds since the
		// last Fire.
		if(autoFire || !discrete)
			return (!_isOverheated);
		else
			return (!_isOverheated && _timeSinceFired > 1.0f/(fireRate*fireRateFactor));
	}

	public void Update(float dT)
	{
		_timeSinceFired += dT;

		// Heat changes only here (cooling) and in AddHeat, and nothing runs while it is exactly
		// zero. The tick where heat reaches 0 still dispatches its event.
		if(_heat != 0) {
			float old = _heat;
			if(_heat > 0)
				_heat -= _maxHeat/coolTime * dT;
			
			// The clamp keeps heat between 0 and twice the limit, even if shots keep adding heat.
			_heat = Mathf.Clamp(_heat, 0,_maxHeat*2);
			
			// Heat 1.2 raises overheat once. The flag then stays set until cooling brings heat
			// below _heatThreshold, for example 0.49.
			if(!_isOverheated && _heat > _maxHeat) {
				_isOverheated = true;
				_onOverheat.Dispatch(true);
			}
			if(_isOverheated && _heat < _heatThreshold) {
				_isOverheated = false;
				_onOverheat.Dispatch(false);
			}
			FloatEvent floatEvent = new FloatEvent { oldValue = old, newValue = _heat, maxValue = maxHeat };
			_onUpdateHeat.Dispatch(floatEvent);
		}

		if(isCharging) 
		{
			// The old value is read before time advances, so the event carries the factor from
			// before and after this tick.
			float old = chargeFactor;
			_timeSinceCharge += dT;
			// While charge time is still below the min, the factor is 0 and no charge event is
			// sent.
			if(chargeFactor != 0) {
				FloatEvent chargeEvent = new FloatEvent { oldValue = old, newValue = chargeFactor};
				_onUpdateCharge.Dispatch (chargeEvent);
			}
			// This fires on every tick that stays fully charged, not just once.
			if(_autoChargeFire && chargeFactor >= 1) {
				_onAutoChargeFire.Dispatch(chargeFactor);
			}
			// Becomes true on the tick after the factor first moves away from zero.
			if(old != 0) hasStartedCharging = true;
		}
		else if(_timeSinceCharge != 0)
		{
			FloatEvent chargeEvent = new FloatEvent { oldValue = chargeFactor, newValue = 0};
			// Clearing the time means the release event and reset happen only once per stop.
			_timeSinceCharge = 0f;
			_onUpdateCharge.Dispatch (chargeEvent);
			hasStartedCharging = false;
		}

		if(warmupTime > 0) {
			if(isFiring) {
				// Time is counted down only while firing. Once it reaches zero or below, the
				// weapon stays warm until firing stops.
				if(!isWarmedUp) timeTilWarm -= dT;
			}
			else {
				timeTilWarm += dT;
				// While idle, warm-up time builds back up to at most warmupTime. For example,
				// warmupTime 2 after three idle seconds needs two seconds of firing to warm up
				// again.
				timeTilWarm = Mathf.Clamp(timeTilWarm, 0 , warmupTime);
			}
		}
	}

	public void Fire(float factor)
	{
		// The shot time and heat are recorded before the flag checks. The checks allow only these
		// combinations: continuous only with auto-fire, and detonatable only with single-shot
		// discrete fire.
		_timeSinceFired = 0;
		AddHeat(factor);
		if(!_autoFire && !_discrete)
			throw new System.Exception("Weapon cannot be single fire and continuous");
		if(_autoFire && _detonatable)
			throw new System.Exception("Weapon cannot be autofire and detonatable");
		if(!_discrete && _detonatable)
			throw new System.Exception("Weapon cannot be detonatable and continuous");
	}

	public void AddHeat(float factor)
	{
		// With _heatAdded 0.3 and factor 1, four shots reach 1.2, and the next Update marks the
		// weapon overheated.
		_heat += _heatAdded * factor;
	}
}
