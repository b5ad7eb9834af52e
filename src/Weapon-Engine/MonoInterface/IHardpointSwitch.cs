/*
 * A hardpoint that signals module switches and fire mode changes.
 */
using UnityEngine;
using strange.extensions.view.api;
using strange.extensions.signal.impl;

public interface IHardpointSwitch : IHardpoint
{
	Signal<IModule_Mediator> onSwitch {get;}
	Signal<FireMode> onSwitchFireMode {get;}
}
