/*
 * Saves a player. Each module in the first inventory found among its children is registered, the
 * model is serialized in SAVE mode through the player manager, the post-populate step runs, and
 * the level manager marks the player as saved.
 */
using UnityEngine;

using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;

public class SavePlayerCmd : Command
{
    [Inject]
    public IPlayer_Mediator chassis { get; set; }

    [Inject]
    public IPlayerManager mgr { get; set; }

    [Inject]
    public ILevelMgr _levelMgr { get; set; }

    public override void Execute()
    {
        var inventory = chassis.gameObject.GetInterfaceInChildren<IInventory>(false);
        foreach (var module in inventory.modules)
        {
            chassis.RegisterModule(module);
        }
        chassis.SerializeModel(mgr, SaveMode.SAVE);
        chassis.PostPopulateModules();

        _levelMgr.SetPlayerSaved(chassis.playerID);
    }
}
