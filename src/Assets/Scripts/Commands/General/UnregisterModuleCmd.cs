/*
 * Removes a module mediator from the manager bound to its module type.
 */
using UnityEngine;

using strange.extensions.command.impl;
using strange.extensions.injector.api;

public class UnregisterModuleCmd : Command
{
    [Inject]
    public IModule_Mediator med { get; set; }
    
    public override void Execute()
    {
        IModuleManager manager = injectionBinder.GetInstance<IModuleManager>(med.moduleType);
        manager.UnregisterActor(med);
    }
}
