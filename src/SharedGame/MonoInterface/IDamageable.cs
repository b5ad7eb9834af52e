using UnityEngine;
using strange.extensions.signal.impl;

public interface IDamageable : IDamageableBase
{
    DamageSignal onDamaged {get;} // I: IDamageable

	void Damage (IDamager damager, Vector3 point, Collider collider); // I: IDamageable
	void Damage (IDamager damager, Vector3 point, Vector3 normal, Collider collider); // I: IDamageable
	void Damage (IDamager damager, float splashFactor, Vector3 point, Collider collider);
	void Damage (IDamager damager, float splashFactor, Vector3 point, Vector3 normal, Collider collider);
	
    void AddForce (Vector3 force, IDamager damager); // I: IDamageable
}

/* 
 * IDamageable collects elements needed for ray/collider hit detection
 * No signals in the interface - since there are two passes in hit detection
 *      NOTIFY: gather the actual damageable objects and their hit points 
 *      APPLY: apply the damage to the targets
 * Interface is implemented in View or Mediator (TBD)
 * IDamageable collected union with IDamagable for convenience, 
 * but IDamagables can implement View or Mediator
 */
public interface IDamageableBase
{
    string entityName {get;} // I: IDamageable
    Transform transform {get;} // I: IDamageable
}
