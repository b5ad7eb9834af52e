/*
 * Plays the explosion effect and sound. If a player last hit the agent, it shakes that player's
 * screen using the float parameter and a fixed 0.15.
 */
using UnityEngine;
using Behave.Runtime;

public class Splode : AgentAction, IActionClass {

	public Splode() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {

		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {

		aiInterface.SpawnMinisplosm();
		aiInterface.PlaySplodeSound();
		if(aiInterface.lastPlayerHitBy != PlayerID.NONE) {
			aiInterface.ScreenShake(aiInterface.lastPlayerHitBy, sender.ActiveFloatParameter, 0.15f, ShakeType.EXPLODE);
		}

		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
