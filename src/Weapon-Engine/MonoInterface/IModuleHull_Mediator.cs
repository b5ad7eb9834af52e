using strange.extensions.mediation.api;

public interface IModuleHull_Mediator : ICraftable, IActor_Mediator, IModule_Mediator, IDamageableBase, IDamageable
{
    HardpointSetupList hardpoints {get;}
	int capacity {get;}
	int itemSlots {get;}
    float maxHealth {get;}
    float primAmmoFactor {get;} // factor of base prim fire ammo for max ammo
    float secAmmoFactor {get;} // factor of base sec fire ammo for max ammo
    UnityEngine.Collider[] colliders {get;}
    bool invincible {get;set;}

	void SetCollisionLayer (int layer);
	void AddWeapon (IModuleWeapon_Mediator weapon);
    void OnStunned (bool stunned);
    void OnDie ();
}
