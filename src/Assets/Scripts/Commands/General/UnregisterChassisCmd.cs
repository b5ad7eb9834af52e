/*
 * Removes a chassis mediator from the manager bound to its chassis type.
 */
using UnityEngine;

using strange.extensions.command.impl;

using strange.extensions.injector.api;

public class UnregisterChassisCmd : Command
{
    [Inject]
    public IChassis_Mediator med{ get; set; }
    
    public override void Execute()
    {
        IChassisManager manager = injectionBinder.GetInstance<IChassisManager>(med.chassisType);
        manager.UnregisterActor(med);
    }
}
