/*
 * When the spawner list reaches it, dispatches SpawnPlayerSignal with its own transform, the
 * configured player ID and spawn data carrying the save mode.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

public class PlayerSpawner : Spawner {
	[Inject]
	public SpawnPlayerSignal spawnPlayer { get; set; }
	public PlayerID playerID;
	public SaveMode mode = SaveMode.SAVE;
	protected override void OnStart() {
		var psd = new PlayerSpawnData();
		psd.mode = mode;
		spawnPlayer.Dispatch(transform, playerID, psd);
		
	}
}
