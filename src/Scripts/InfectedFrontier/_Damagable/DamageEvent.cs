/*
 * Holds one damage hit as a plain data record, both by object reference and by player and name,
 * and broadcasts it through DamageSignal, a StrangeIoC signal whose second argument is an optional
 * ShakeEvent.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;


public class DamageEvent
{
    public IDamager damager;
    public IDamageable damaged;
    public PlayerID damagerPlayer;
    public PlayerID damagedPlayer;
    public string damagerName;
    public string damagedName;
    public string weaponName;
    public float damage;
    public float maxHealth;
    public float newHealth;
    public Dictionary<DamageType, float> damageTypes;
    public Vector3 position;

    //stun
    public float stunChance;
    public float stunTimeMin;
    public float stunTimeMax;

}
/// <summary>
/// ShakeEvent? is nullable, so listeners must handle a hit dispatched with no shake.
/// </summary>
public class DamageSignal : Signal<DamageEvent, ShakeEvent?> { }
