using UnityEngine;
using strange.extensions.mediation.api;
using strange.extensions.signal.api;
using strange.extensions.signal.impl;

public interface IModuleEngine_Mediator : ICraftable, IActor_Mediator, IModule_Mediator
{
	float speed {get;}
	float aVel {get;}
	float boost {get;}
	float boostCost {get;}
	float ram {get;}

	bool soundEnabled {get;set;}

	// signals
	Signal<bool> onOverheat {get;}
	Signal<FloatEvent> onUpdateHeat {get;}
	Signal<bool> onBoost {get;}

	Signal<InputRotate,PostRotateCallback> onRotate {get;} // model to mediator interface
	Signal<Vector3> onTorque {get;} // model to mediator interface
	Signal<Vector3> onThrust {get;} // model to mediator interface
	Signal<ShakeEvent> onRam {get;}
}
