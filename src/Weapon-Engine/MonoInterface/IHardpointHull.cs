/*
 * A hardpoint bound to a hull mediator, adding a setup signal and a Setup overload that takes the
 * hull.
 */
using UnityEngine;
using strange.extensions.view.api;
using strange.extensions.signal.impl;

public interface IHardpointHull : IHardpoint
{
	IModuleHull_Mediator hull {get;}
    HardpointsSetupSignal setupHardpoints {get;}
    void Setup (IInventory inventory, IModuleHull_Mediator hullMed);
}
