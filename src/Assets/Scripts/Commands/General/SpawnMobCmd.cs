/*
 * Spawns a mob by name through the chassis manager bound to the given chassis type and places it
 * at the spawner's position and rotation. It then sets the dropped flag and room on the mob's AI
 * view. When the spawner is a MobSpawner, that spawner keeps a reference to the new view.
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

/// <summary>
/// The payload is the chassis type, mob name, spawner and dropped flag, in that order.
/// </summary>
public class SpawnMobSignal : Signal<ChassisType, string, Spawner, bool> { }

public class SpawnMobCmd : Command
{
    [Inject]
    public ChassisType chassisType { get; set; }
    [Inject]
    public string mobName { get; set; }
    [Inject]
    public Spawner spawner { get; set; }
    [Inject]
    public bool dropped { get; set; }

    public IChassisManager manager { get; set; }

    public override void Execute()
    {
        manager = injectionBinder.GetInstance<IChassisManager>(chassisType);
        var go = manager.Spawn(mobName);
        go.transform.position = spawner.transform.position;
        go.transform.rotation = spawner.transform.rotation;

        // Takes the first AIChassis_View in the spawned object's children.
        var view = go.GetComponentInChildren<AIChassis_View>();
        view.dropped = dropped;
        view.room = spawner.room;

        var ms = spawner as MobSpawner;
        if (ms != null)
        {
            ms.mob = view;
        }
    }
}
