/*
 * Declares what a chassis mediator offers the rest of the game, on top of IActor_Mediator and
 * IPickerUp. It exposes the chassis name and type, its transform, its model, its hardpoint
 * controller and its input reader. Its signals cover damage dealt, collisions, useables, pickups,
 * module comparisons, perks and health. It also gives motion readouts, state flags, setup and
 * registration calls, and stat, regen and projectile modifiers. Many members share names and
 * parameters with IChassis_Model, which is exposed here as chassisModel.
 */
using System.Collections.Generic;
using strange.extensions.mediation.api;
using strange.extensions.signal.api;
using strange.extensions.signal.impl;
using UnityEngine;

public interface IChassis_Mediator : IActor_Mediator, IPickerUp
{
    string kObjName {get;}        // used for localization
    string kChassisName {get;}
    ChassisType chassisType {get;}
    string entityName {get;}  // I: IDamager, IDamageable
    Transform transform {get;}      // I: IDamager, IDamageable

    // component interfaces
	IChassis_Model chassisModel {get;}
    IHardpointController hardpointCtrl {get;}
    IInputReader input {get;}

    // interface signals
    Signal<DamageEvent, bool> onDamageOther {get;}    // DamageEvent de, bool dead : I: IDamager
    Signal<Collision> onCollide {get;}               // Collision : I: IDamager
    Signal<IUseable> onTargetUseable {get;}           // IUseable : I: IPickerUp
    Signal<IUseable> onDetargetUseable {get;}         // IUseable : I: IPickerUp
    Signal<IUseable> onUseUseable {get;}              // IUseable : I: IPickerUp
    Signal<ItemPickup,Transform> onTargetPickup {get;}	 // ItemPickup : I: IPickerUp
    Signal<ItemPickup,Transform> onDetargetPickup {get;}// ItemPickup : I: IPickerUp

    Signal<IModule_Mediator> onCompare {get;}          // IModule_Mediator : I: IDamager
    Signal<IModule_Mediator> onChangeComparison {get;} // IModule_Mediator : I: IDamager

    Signal<ItemPickup,Transform> onPickup {get;}       // ItemPickup, Transform
    Signal<DoorKey,Transform> onPickupKey {get;}       // DoorKey, Transform
    Signal<TextLog> onPickupLog {get;}

    Signal<IPerk> onPerkAdded {get;}
    Signal<int> onAddHealth {get;}
    Signal<ItemPickup> onPickupItemFail {get;}

    int itemSlots {get;}

    // other actor-ish interfaces
    Vector3 fwd {get;}
    Vector3 up {get;}
    Vector3 right {get;}
    Vector3 vel {get;}
    Vector3 aVel {get;}
    Quaternion rot {get;}
    Vector3 dropForce {get;}

    float lastTimeFired1 {get;}
    float lastTimeFired2 {get;}
	bool isReady {get;}
	bool isInteracting {get;set;} // any open interactive popups?
	bool isAlive {get;}
    /// <summary>
    /// invulnerable, infAmmo and isInteracting are the only settable members of this interface. The
    /// model's counterpart of invulnerable is named isInvulnerable.
    /// </summary>
    bool invulnerable {get;set;}
    bool infAmmo {get;set;}

	void SetupInput ();
	void SetupHull (IModuleHull_Mediator h);
	void RegisterModule (IModule_Mediator mod);
    void RegisterPerk (IPerk perk);
    void PostApplyPerk (IPerk perk);    
    void PostPopulateModules ();
    void PrePopulatePerks ();

    /// <summary>
    /// The resistance getter is GetResistance here but GetResist on IChassis_Model. Apart from the
    /// WorldFactor overload below, the other stat getters and setters match the model's names and
    /// parameters.
    /// </summary>
    float GetFactor(ModuleFactor stat);
    float GetBuff(DamageType damageType);
    float GetResistance (DamageType damageType);
    void SetFactor (ModuleFactor stat, float val, float dur =-1);
    /// <summary>
    /// This overload is keyed by WorldFactor and takes an add flag; IChassis_Model has no overload
    /// of this shape.
    /// </summary>
    void SetFactor (WorldFactor stat, float val, bool add, float dur =-1);
    void SetBuff (DamageType damageType, float val, float dur =-1);
    void SetResistance(DamageType damageType, float val, float dur =-1);

    // these will be overrides per ammo type
    void ModAmmoRegen (AmmoType at, float delayAdd, float rateFactor, float limitFracAdd);
    void ModAllAmmoRegen (float delayAdd, float rateFactor, float limitFracAdd);

    void ModHealthRegen (float delayAdd, float rateFactor, float limitFracAdd);

    /// <summary>
    /// Each method takes a list of Projectile_View and returns one, so callers carry on with the
    /// returned list.
    /// </summary>
    List<Projectile_View> ModifyPrjFire(List<Projectile_View> prj, ProjectileData data, float dT);
    List<Projectile_View> ModifyPrjHit(List<Projectile_View> prj, ProjectileData data, float dT);

    /// <summary>
    /// dead defaults to false, so callers must pass true explicitly to report it.
    /// </summary>
    void OnDamageOther(DamageEvent damage, bool dead = false); // onDamaged
    float GetTerminalVelocity(float force);
    void OnTouchUseable(IUseable usable, bool touch);
    void EnterRoom(Room room);
}
