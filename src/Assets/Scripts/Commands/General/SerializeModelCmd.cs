/*
 * Passes the injected JSON, id and save mode to the injected actor manager's SerializeModel; all
 * the work happens there.
 */
using UnityEngine;

using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;

public class SerializeModelCmd : Command
{
    [Inject]
    public string json { get; set; }
    [Inject]
    public int id { get; set; }
    [Inject]
    public IActorManager manager { get; set; }
    [Inject]
    public SaveMode mode { get; set; }

    public override void Execute()
    {
        manager.SerializeModel(json, id, mode);
    }
}
