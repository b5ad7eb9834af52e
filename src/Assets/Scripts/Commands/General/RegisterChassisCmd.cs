/*
 * Registers a chassis mediator with the manager bound to its chassis type, then sets up its input
 * and injects its inventory through the command's binder.
 */
using UnityEngine;

using strange.extensions.command.impl;

using strange.extensions.injector.api;

public class RegisterChassisCmd : Command
{
    [Inject]
    public IChassis_Mediator med { get; set; }

    public IChassisManager manager { get; set; }

    public override void Execute()
    {
        manager = injectionBinder.GetInstance<IChassisManager>(med.chassisType);
        manager.RegisterActor(med);
        med.SetupInput();
        med.inventory.Inject(injectionBinder);
    }
}
