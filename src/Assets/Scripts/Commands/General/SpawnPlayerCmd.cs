/*
 * Spawns a player at a spawn point. It uses the spawn data the level manager holds for that player
 * id, or the injected default when there is none, spawns through the player manager, places the
 * object and sets its player ID on the Player_View.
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
/// Per-player save mode, name and level, read by ModeStartCmd and SpawnPlayerCmd.
/// </summary>
public class PlayerSpawnData
{
    public SaveMode mode;
    public string   name;
    public int      level;
}

public class SpawnPlayerSignal : Signal<Transform, PlayerID, PlayerSpawnData> { }

public class SpawnPlayerCmd : Command
{
    [Inject]
    public Transform spawnPoint { get; set; }
    [Inject]
    public PlayerID playerID { get; set; }
    [Inject]
    public PlayerSpawnData defaultPlayerData { get; set; }

    [Inject]
    public ILevelMgr levelMgr { get; set; }
    [Inject]
    public IPlayerManager manager { get; set; }

    public override void Execute()
    {
        var playerData = levelMgr.GetPlayerSpawnData(playerID);
        if (playerData == null)
        {
            playerData = defaultPlayerData;
        }

        // The third argument is true only when the level manager's current level is 1.
        var go = manager.Spawn(playerData.mode, playerData.name, levelMgr.currentLevel == 1);
        go.transform.position = spawnPoint.position;
        go.transform.rotation = spawnPoint.rotation;

        var player = go.GetComponentInChildren<Player_View>();
        player.playerID = playerID;
    }
}
