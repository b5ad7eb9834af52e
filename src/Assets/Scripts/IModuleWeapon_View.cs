/*
 * Weapon module view contract combining actor and module views, adding round firing, fire-mode
 * state, rate and ammo factors, and start and end fire hooks.
 */
using UnityEngine;

public interface IModuleWeapon_View : IActor_View, IModule_View {
	/// <summary>
	/// Only dT, data, weapon, chassis and initVel are required; the rest default to null or
	/// PlayerID.NONE.
	/// </summary>
	void FireRound (float dT, ProjectileData data, IModuleWeapon_Mediator weapon, IChassis_Mediator chassis, 
		Vector3 initVel, Collider[] ownerCols = null, PlayerID playerID = PlayerID.NONE, 
		ModifyPrj modify = null, ShuntCollisionLayerSignal onShuntCollisionLayer = null,
		Transform[] targets = null);
	float ammoCostFactor { get; }
	float fireRateFactor { get; }
	int muzzlesPerMesh { get; }
	FireMode fireMode { get; set; }
	DamageCallback dmgCallback { get; }
	strange.extensions.signal.impl.Signal<RoundData> onShotsFired { get; }
	void OnStartFire (float fireRate, bool discrete);
	void OnEndFire ();
}
