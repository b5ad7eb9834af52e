/*
 * Declares a weapon module's state: projectile data and ammo specs for normal and charged fire,
 * firing stats, heat, behaviour flags and firing state. It also holds shake events and signals for
 * heat, overheat and charge. CanFire, Update, Fire and AddHeat are its only methods.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using strange.extensions.mediation.api;
using strange.extensions.signal.api;
using strange.extensions.signal.impl;
using Rewired;

public interface IModuleWeapon_Model : IActor_Model, IModule_Model
{
    // primaries
    ProjectileData prjData {get;}
    /// <summary>
    /// fireRate, accuracy, damage and splash each have a factor beside them. fireCone and the
    /// charge stats do not, and chargeFactor stands alone.
    /// </summary>
    float fireRate {get;}
    float fireRateFactor {get;}
    float accuracy {get;}
    float accuracyFactor {get;}
    float fireCone {get;}
    float damage {get;}
    float damageFactor {get;}
    float splash {get;}
    float splashFactor {get;}
    int prjPerMuzzle {get;}
    float prjFactor {get;}
    float dmgPrjFactor {get;}
    bool hasVariablePrj {get;}
    /// <summary>
    /// A float per AmmoType, the same shape that the chassis model's dictionary overloads of
    /// CanExpendAmmo and ExpendAmmo accept; chargeAmmoSpec shares it.
    /// </summary>
    Dictionary<AmmoType,float> ammoSpec {get;}

    // secondaries
    Dictionary<AmmoType,float> chargeAmmoSpec {get;}
    ProjectileData chargePrjData {get;}
    float chargeAccuracy {get;}
    float chargeFireCone {get;}
    float chargeDamage {get;}
    float chargeSplash {get;}

    float maxHeat {get;}

    float heat {get;}

    // flags
    bool discrete {get;}
    bool autoFire {get;}
    bool detonatable {get;}
    bool chargeable {get;}
	bool autoAim {get;}
	bool manualTargetCharge {get;}
	bool fireAfterTarget {get;}
	float manualTargetMaxRange {get;}
	float manualTargetMaxAngle {get;}
	float chargeFactor {get;}

	/// <summary>
	/// These three are the only settable members; hasStartedCharging, isWarmedUp and hasWarmUp are
	/// read-only.
	/// </summary>
	bool isFiring {get;set;}
	bool isCharging {get;set;}
	bool isTargeting {get;set;}
	bool hasStartedCharging {get;}
	bool isWarmedUp {get;}
	bool hasWarmUp {get;}
	

    ShakeEvent shakeOnFire {get;}
    ShakeEvent shakeOnCharge {get;}
    ShakeEvent shakeOnChargeFire {get;}
    ShakeEvent shakeOnStartFire {get;}
    ShakeEvent shakeOnEndFire {get;}

    // event handlers
    Signal<FloatEvent> onUpdateHeat {get;}        // V  payload = heat fraction
    Signal<bool> onOverheat {get;}      // activeEvent = isOverheated (met with max of value)  V
    Signal<FloatEvent> onUpdateCharge {get;}      // update with charge fraction V
    Signal<float> onAutoChargeFire {get;}      // update with charge fraction V

    bool CanFire (float fireRateFactor = 1);
    void Update (float dT);
    void Fire (float factor); // factor for1x at full power
    void AddHeat (float dT = -1);
}
