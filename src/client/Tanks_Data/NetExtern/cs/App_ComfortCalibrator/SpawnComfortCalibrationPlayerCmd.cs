using UnityEngine;
using strange.extensions.command.impl;

namespace TELDANEX.ComfortCalibrator
{
    // Spawns the player ship for the comfort calibrator: like SpawnPlayerCmd, but always the calibrator's own ship, fresh from its prefab
    // (the calibrator allows no saving and must not touch the run's save).
    public class SpawnComfortCalibrationPlayerCmd : Command
    {
        [Inject]
        public Transform spawnPoint { get; set; }
        [Inject]
        public PlayerID playerID { get; set; }

        [Inject]
        public IPlayerManager manager { get; set; }

        public override void Execute()
        {
            var go = manager.Spawn(SaveMode.PREFAB, PlayerManager.COMFORTMODEL, false);
            go.transform.position = spawnPoint.position;
            go.transform.rotation = spawnPoint.rotation;
            go.GetComponentInChildren<Player_View>().playerID = playerID;
        }
    }
}
