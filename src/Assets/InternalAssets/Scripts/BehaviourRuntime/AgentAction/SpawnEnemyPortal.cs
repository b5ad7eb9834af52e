/*
 * Places an enemy portal prefab under the World object, float-parameter units above the agent
 * along its up axis. It turns on the portal's shield shell when there is one.
 */
using UnityEngine;
using Behave.Runtime;

public class SpawnEnemyPortal : AgentAction, IActionClass {

	public SpawnEnemyPortal() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {

		GameObject dummy = Prefabs.Fetch("EnemyPortal");
		dummy.transform.parent = GO.Find("World").transform;
		dummy.transform.position = aiInterface.transform.position + (aiInterface.transform.up * sender.ActiveFloatParameter);
		EnemyShieldShell portalShell = dummy.GetComponentInChildren<EnemyShieldShell>();
		if(portalShell != null) {
			portalShell.ToggleShield(true);
		}
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
