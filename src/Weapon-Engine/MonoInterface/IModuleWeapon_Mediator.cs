/*
 * Declares a weapon module mediator: its fire mode, damage, fire rate, accuracy and ammo type. It
 * has signals for fire, charge, charge fire, overheat, dry fire, heat, manual targeting and target
 * selection. It also provides ammo data for normal and charged shots, muzzle reparenting and
 * projectile pre-pooling.
 */
using UnityEngine;
using System.Xml.Serialization;
using strange.extensions.mediation.api;
using strange.extensions.signal.api;
using strange.extensions.signal.impl;
using Rewired;

public interface IModuleWeapon_Mediator : ICraftable, IActor_Mediator, IModule_Mediator
{
    ShuntCollisionLayerSignal onShuntCollisionLayer {get;}
    FireMode fireMode {get;set;}
    float damage {get;}
    float fireRate {get;}
    float accuracy {get;}
    AmmoType ammoType {get;}
    int ammoCostFactor {get;}

    /// <summary>
    /// Write-only: this can be assigned but not read back through this interface.
    /// </summary>
    DamageCallback dmgCallback {set;}

    // events
    FireSignal onFire {get;} // on initial fire of a barrage?
    FireSignal onCharge {get;} // on initial charge (charge starts /ends /max ...)
    FireSignal onChargeFire {get;} // for shunting to mediators to respond
    Signal<bool> onOverheat {get;}
    Signal<IModuleWeapon_Mediator> onDryFire {get;}
    Signal<FloatEvent> onUpdateHeat {get;}
    Signal<bool> onManualTargeting {get;}
    Signal<Transform> onSelectTarget {get;}

    AmmoData GetAmmoData (float dT);
    AmmoData GetChargeAmmoData ();
    void ReparentMuzzles (Transform newParent = null);

    void PrePoolPrj (uint num);
}
