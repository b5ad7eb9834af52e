/*
 * Spawns an armor mob on a ring around a point 6.5 units above the agent along its up axis. Height
 * and ring rotation come from blackboard keys named in the string parameter, and the float
 * parameter sets the ring radius.
 */
using UnityEngine;
using Behave.Runtime;

public class SpawnArmor : AgentAction, IActionClass {
	

	public SpawnArmor() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {

		const float INITIAL_HEIGHT = 6.5f;

		// Expects "heightKey,rotationKey".
		string[] pars = sender.ActiveStringParameter.Split(',');
		float spawnHeight;
		blackboard.Fetch(pars[0], out spawnHeight);
		float spawnRotation;
		blackboard.Fetch(pars[1], out spawnRotation);
		
		float armorSpin = sender.ActiveFloatParameter;

		GameObject armorContainer = new GameObject("armorContainer");
		armorContainer.transform.parent = aiInterface.rb.transform;
		armorContainer.transform.position = aiInterface.transform.position;
		armorContainer.transform.localRotation = Quaternion.Euler(0, spawnRotation, 0);
		GameObject mob = Prefabs.Fetch("MobSpawn");
		mob.transform.parent = armorContainer.transform;
		mob.transform.localPosition = new Vector3(0, spawnHeight, armorSpin);
		// Keeps the direction from the ring centre but sets the distance to armorSpin, then adds
		// jitter of up to 0.025 per axis. With everything unrotated at the origin, height 6.5 and
		// spin 3, the node lands at (0, 6.5, 3).
		mob.transform.position = aiInterface.transform.position + (aiInterface.transform.up * INITIAL_HEIGHT)
								+ ((mob.transform.position - (aiInterface.transform.position + (aiInterface.transform.up * INITIAL_HEIGHT))).normalized * armorSpin)
								+ new Vector3(Random.Range(-0.025f, 0.025f) , Random.Range(-0.025f, 0.025f), Random.Range(-0.025f, 0.025f));		
		mob.transform.rotation = Quaternion.LookRotation(aiInterface.transform.position + (aiInterface.transform.up * INITIAL_HEIGHT) - mob.transform.position);
		mob.transform.localRotation = Quaternion.Euler(-mob.transform.localRotation.eulerAngles.x, 0, 0);
		mob.GetComponent<MobSpawner>().prefabName = "ArmorMob";
		mob.GetComponent<MobSpawner>().Spawn(false);


		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
