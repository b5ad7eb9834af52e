/*
 * Holds a projectile weapon's tuning values, all set by one constructor call. Afterwards only
 * damage can be changed from outside, and charged is worked out from the charge factor rather than
 * passed in.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * ProjectileData
 * 
 * Class which houses the parameters for a projectile weapon. Main goal of class is to standardize and ease interfacing with weapons.
 **/
public class ProjectileData {
	public ProjectileData(float dmg, float splsh, float fCone,
		Dictionary<AmmoType, float> costs, float rate,
		float stunChnc, float stunMin, float stunMax,
		bool discrete, int prjs, 
		float charge, float ht) {
		
		damage = dmg;
		splash = splsh;
		fireCone = fCone;
		// The caller's dictionary is kept by reference, so later changes to it also change this
		// weapon's ammo costs.
		ammoCosts = costs;
		fireRate = rate;
		isDiscrete = discrete;
		projectiles = prjs;
		chargeFactor = charge;
		// Zero or above counts as charged. For example, 0.5 gives true and -1 gives false.
		charged = (chargeFactor >= 0);
		heat = ht;
		stunChance = stunChnc;
		stunTimeMin = stunMin;
		stunTimeMax = stunMax;
	}

	/// <summary>
	/// This is the only property with a public setter.
	/// </summary>
	public float damage { get; set; }
	public float splash { get; private set; }
	public float fireCone { get; private set; }
	public float fireRate { get; private set; }
	public Dictionary<AmmoType, float> ammoCosts { get; private set; }
	public bool isDiscrete { get; private set; }
	public int projectiles { get; private set; }
	public float chargeFactor { get; private set; }
	public bool charged { get; private set; }
	public float heat { get; private set; }
	public float stunChance { get; private set; }
	public float stunTimeMin { get; private set; }
	public float stunTimeMax { get; private set; }
}
