/*
 * Registers the injected actor mediator with the actor manager.
 */
using UnityEngine;

using strange.extensions.context.api;
using strange.extensions.command.impl;

public class RegisterActorCmd : Command
{
    [Inject]
    public IActor_Mediator actorMediator { get; set; }
    [Inject]
    public IActorManager manager { get; set; }

    public override void Execute()
    {
        manager.RegisterActor(actorMediator);
    }
}
