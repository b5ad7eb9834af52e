/*
 * Spawns one mob by dispatching SpawnMobSignal with its chassis type, prefab name, itself and the
 * dropped flag. Automatic spawners fire from Start when dropped, otherwise from OnStart when the
 * spawner list runs. The _spawned flag stops a second trigger. Delayed spawns wait a random time
 * or a single frame, then keep waiting frame by frame until the signal is injected.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using System.Collections.Generic;

public class MobSpawner : Spawner {
	public bool auto = true;
	public ChassisType chassisType;
	public string prefabName;
	public bool droppedMob;
	public float minDelay;
	public float maxDelay;
	[Inject]
	public SpawnMobSignal spawnMob { get; set; }
	private bool _spawned;

	public AIChassis_View mob;
	protected override void Start() {
		base.Start();
		if(_spawned) { return; }
		if(auto && droppedMob) {
			Spawn(true);
		}
	}

	protected override void OnStart() {
		if(_spawned) { return; }
		if(auto) {
			Spawn(true);
		}
	}

	public void DelayedSpawn(float delay = 0) {
		StartCoroutine(SpawnAfterTime(delay));
	}

	IEnumerator SpawnAfterTime(float delay) {
		int frames = 0;
		if(delay <= 0) {
			yield return null;
		} else {
			yield return new WaitForSeconds(delay);
		}
		// Warns once after ten frames without injection, but keeps waiting.
		while(spawnMob == null) {
			if(frames == 10) {
				Debug.LogWarning("Spawner failed: " + name);
			}
			yield return null;
			frames++;
		}
		if(spawnMob != null) {
			Spawn(false);
		} 
	}

	public void Spawn(bool useDelay = false) {
		_spawned = true;
		// Example: with minDelay 1 and maxDelay 3, Spawn(true) waits 1 to 3 seconds; with maxDelay
		// 0 it waits one frame. The delayed path then calls Spawn(false) to dispatch directly.
		if (spawnMob == null || useDelay) {
			float _delay = 0;
			if (useDelay && maxDelay > 0) {
				_delay = Random.Range(minDelay, maxDelay);
			}
			DelayedSpawn(_delay);
		} else {
			spawnMob.Dispatch(chassisType, prefabName, this, droppedMob);
		} 
	}

}
