using UnityEngine;
using strange.extensions.command.impl;

namespace TELDANEX.ComfortCalibrator
{
    // Spawns the player ship for the comfort calibrator: like SpawnPlayerCmd, but always fresh from the ship's prefab
    // (the calibrator allows no saving and must not touch the run's save).
    public class SpawnComfortCalibrationPlayerCmd : Command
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
            var playerData = levelMgr.GetPlayerSpawnData(playerID) ?? defaultPlayerData;
            var go = manager.Spawn(SaveMode.PREFAB, playerData.name, false);
            go.transform.position = spawnPoint.position;
            go.transform.rotation = spawnPoint.rotation;
            go.GetComponentInChildren<Player_View>().playerID = playerID;
        }
    }
}
