/*
 * Declares the chassis state model that the mediator exposes as chassisModel. It holds status
 * flags, health and ammo signals, saved module and perk data, health and ammo limits, hull
 * colliders, item slots, the current room, local axes and the last damage. Its methods check and
 * change health and ammo, apply damage, and register modules and perks. They also read and set
 * stat, buff and resistance values with a dirty check per key, adjust regen and modify
 * projectiles.
 */
using System.Collections.Generic;
using strange.extensions.mediation.api;
using UnityEngine;
using strange.extensions.signal.impl;

public interface IChassis_Model : IActor_Model
{
	bool isInvulnerable {get; set;}
	bool infAmmo {get; set;}
	bool isInteracting {get;set;} // any open interactive popups?
	bool isAlive {get;set;}

	UpdateHealthSignal onUpdateHealth {get;}
	UpdateAmmoSignal onUpdateAmmo {get;}
	UpdateAmmoSignal onUpdateMaxAmmo {get;}
	DropAmmoSignal onDropAmmo {get;}

	Signal<IPerk> onPerkAdded {get;}
	Signal<int> onAddHealth {get;}

	Dictionary<string, Dictionary<int,SavedModule>> modules {get;} // module angle and ID
	List<string> perkIDs {get;} // perksIDs
	System.Collections.ObjectModel.ReadOnlyCollection<IPerk> perks {get;}

	/// <summary>
	/// health has no setter, maxHealth has both accessors, and healthFactor can only be written.
	/// </summary>
	float health {get;}
	float maxHealth {get;set;}
	float healthFactor {set;}
	float baseAmmoPrim {get;}
	float baseAmmoSec {get;}

	Collider[] hullColliders {get;set;}

	int itemSlots {get;set;}

	Room room {get;set;}

	// local transform axes
	Vector3 axisX {get;}
	Vector3 axisY {get;}
	Vector3 axisZ {get;}

	DamageEvent lastDamage {get;}
	DamageCallback onDie {get;}

	/// <summary>
	/// usePartial defaults to false in the CanExpendAmmo overloads that take it, but to true in
	/// every ExpendAmmo overload and in CanAddAmmo. So a check and a spend left on their defaults
	/// differ in how they handle partial amounts.
	/// </summary>
	bool CanExpendAmmo (AmmoData ammoData, float forceFactor = 1);
	bool CanExpendAmmo (Dictionary<AmmoType,float> ammoSpec, float forceFactor = 1, bool usePartial = false);
	bool CanExpendAmmo (AmmoType ammoType, float ammo, float forceFactor = 1, bool usePartial = false);
	bool CanAddAmmo (AmmoType ammoType, float ammoCost, bool usePartial = true, bool delayed = false); 
	bool CanAddHealth (float health, bool delayed = false);
	bool CanBoost(float boostCost, float dT); 

	void RefreshHealth ();
	void RefreshAmmo ();

	/// <summary>
	/// The second AddHealth overload replaces the once and setTime flags with a float t.
	/// </summary>
	void AddHealth (float h, bool once = false, bool setTime = true);
	void AddHealth (float h, float t);
	void AddDelayedHealth (float h);
	void AddAmmo (AmmoType ammoType, float ammoAdded, bool delayed = false, bool autoRegen = false);
	void SetMaxAmmo (AmmoType ammoType, float newMaxAmmo);
	void SetMaxAmmosPrim (float primAmmoFactor);
	void SetMaxAmmosSec (float secAmmoFactor);

	/// <summary>
	/// Unlike the Can checks, each ExpendAmmo overload also names the IModule_Mediator passed as
	/// expender.
	/// </summary>
	void ExpendAmmo (AmmoData ammoData, IModule_Mediator expender, float forceFactor = 1);
	void ExpendAmmo (Dictionary<AmmoType,float> ammoSpec, IModule_Mediator expender, float forceFactor = 1, bool usePartial = true);
	void ExpendAmmo (AmmoType ammoType, float ammo, IModule_Mediator expender, float forceFactor = 1, bool usePartial = true);


	float Damage (DamageEvent de);

	void RegisterModule (IModule_Mediator mod);
    void RegisterPerk (IPerk perk);
    void PostPopulateModules ();
    void PrePopulatePerks ();

    float GetFactor (ModuleFactor stat);
    float GetBuff (DamageType damageType);
    float GetResist (DamageType damageType);
    void SetFactor (ModuleFactor stat, float val, float dur =-1);
    void SetBuff (DamageType damageType, float val, float dur =-1);
    void SetResistance (DamageType damageType, float val, float dur =-1);

    /// <summary>
    /// There is one dirty check per table, keyed the same way as SetFactor, SetBuff and
    /// SetResistance.
    /// </summary>
    bool IsStatDirty (ModuleFactor stat);
    bool IsBuffDirty (DamageType damageType);
    bool IsResistDirty (DamageType damageType);

    // these will be overrides per ammo type
    void ModAmmoRegen (AmmoType at, float delayAdd, float rateFactor, float limitFracAdd);
    void ModAllAmmoRegen (float delayAdd, float rateFactor, float limitFracAdd);

    void ModHealthRegen (float delayAdd, float rateFactor, float limitFracAdd);

    List<Projectile_View> ModifyPrjFire (List<Projectile_View> prj, ProjectileData data, float dT);
    List<Projectile_View> ModifyPrjHit (List<Projectile_View> prj, ProjectileData data, float dT);

}
