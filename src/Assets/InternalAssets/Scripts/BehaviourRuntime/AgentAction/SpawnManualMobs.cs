/*
 * Spawns a room's manual mobs one per tick and silences each spawner's particles. It returns
 * NoResult until the last one spawns, then Success.
 */
using UnityEngine;
using Behave.Runtime;

public class SpawnManualMobs : AgentAction, IActionClass {

	int iteration = 0;

	public SpawnManualMobs() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {

		Room room = GO.Find(sender.ActiveStringParameter).GetComponent<Room>();
		MobSpawner mob = room.manualMobs[iteration];
		mob.droppedMob = true;
		mob.Spawn(false);

		ParticleSystem.EmissionModule emission = mob.GetComponent<ParticleSystem>().emission;
		emission.rate = new ParticleSystem.MinMaxCurve(0);

		iteration++;
		// With three spawners, the ticks return NoResult, NoResult, Success, and then iteration is
		// reset. Reset leaves iteration untouched partway through a sequence.
		if(iteration < room.manualMobs.Length) {
			return BehaveResult.NoResult;
		}

		iteration = 0;
		return BehaveResult.Success;			
	}

	public void Reset(Tree sender) { }

}
