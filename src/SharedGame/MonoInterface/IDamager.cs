using UnityEngine;
using strange.extensions.mediation.api;
using strange.extensions.dispatcher;
using strange.extensions.dispatcher.api;
using strange.extensions.signal.impl;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using strange.extensions.implicitBind;
using Rewired;
using strange.extensions.injector.api;

/*
 * 1. Can generate damage on collision (IDamager)
 * 2. Can be damaged (IDamageable)
 */

public interface IDamager : IDamagerBase
{
    float damage {get;} // I: IDamager
    float stunChance {get;} // I: IDamager
    float stunTimeMin {get;} // I: IDamager
    float stunTimeMax {get;} // I: IDamager
    string weaponName {get;} // I: IDamager
    DamageCallback onDamageOther {get;} // I: IDamager
    bool chainDamage {get;} // I: IDamager
    bool envDamage {get;} // I: IDamager
    ModuleType moduleType {get;}
    AmmoType ammoType {get;}
    void Kill ();
}

/* 
 * IDamager collects elements needed for collider hit detection
 * No signals in the interface - since there are two passes in hit detection
 *      NOTIFY: gather the actual damageable objects and their hit points 
 *      APPLY: apply the damage to the targets
 * IDamager collected union with IDamagable for convenience, 
 * but IDamagers can implement View or Mediator
 */
public interface IDamagerBase
{
    string entityName {get;} // I: IDamager
    PlayerID playerID {get;} // I: IDamager
    string tag {get;} // I: IDamager
    int layer {get;} // I: IDamager
}
