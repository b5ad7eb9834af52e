/*
 * Spawns an actor by name through the injected actor manager, then copies the spawn point's
 * position and rotation onto the spawned object's transform.
 */
using UnityEngine;

using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.signal.impl;

using strange.extensions.injector.api;

public class SpawnCmd : Command
{
    [Inject]
    public Transform spawnPoint { get; set; }
    [Inject]
    public string actorName { get; set; }
    [Inject]
    public IActorManager manager { get; set; }

    public override void Execute()
    {
        var go = manager.Spawn(actorName);
        go.transform.position = spawnPoint.position;
        go.transform.rotation = spawnPoint.rotation;
    }
}
