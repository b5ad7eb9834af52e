/*
 * Spawns mobs into a room's second spawner list, one per tick. Their prefab names come from a roll
 * made on the first tick, drawn from the agent's first reinforcement pool.
 */
using UnityEngine;
using Behave.Runtime;
using System.Collections.Generic;

public class SpawnManualMobs2 : AgentAction, IActionClass {

	int iteration = 0;
	List<string> mobNames;

	public SpawnManualMobs2() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {

		Room room = GO.Find(sender.ActiveStringParameter).GetComponent<Room>();

		// Roll on first iteration
		if(iteration == 0) {			
			MobPoolName[] reinforcements = aiInterface.transform.gameObject.GetComponent<MobAgent>().reinforcements;
			MobPoolName primaryMob = reinforcements[0];
			// Both count arguments come from the rounded float parameter, and the spawner count is
			// passed as well.
			mobNames = SL0Wrapper.RollMob(primaryMob, Mathf.RoundToInt(sender.ActiveFloatParameter), Mathf.RoundToInt(sender.ActiveFloatParameter), room.manualMobs2.Length, 0);
		}

		MobSpawner mob = room.manualMobs2[iteration];
		// Spawners beyond the rolled names stay unspawned but still count. For example, four
		// spawners with three names finish on the fourth tick.
		if(iteration < mobNames.Count) {
			mob.prefabName = mobNames[iteration];
			mob.droppedMob = true;
			mob.Spawn(false);
		}

		ParticleSystem.EmissionModule emission = mob.GetComponent<ParticleSystem>().emission;
		emission.rate = new ParticleSystem.MinMaxCurve(0);
		
		iteration++;
		if(iteration < room.manualMobs2.Length) {
			return BehaveResult.NoResult;
		}

		iteration = 0;
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
