using strange.extensions.mediation.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.signal.impl;

public interface IModuleHull_Model : IActor_Model, IModule_Model
{
    float maxHealth {get;}
    float maxHealthFactor {get;}
    float primAmmoFactor {get;} // factor of base prim fire ammo for max ammo; 
    float secAmmoFactor {get;} // factor of base sec fire ammo for max ammo; 
    float primAmmo {get;}
    float secAmmo {get;}
	int capacity {get;}
    float capacityFactor {get;}
    int itemSlots {get;}
    bool invincible {get;set;}
}
