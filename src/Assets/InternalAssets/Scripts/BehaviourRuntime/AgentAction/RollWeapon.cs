/*
 * Spins the weapon mesh around one local axis at a speed easing toward a blackboard value. Init
 * starts a per-frame coroutine once, and Tick only updates the target speed and axis that it
 * reads. The spin keeps running between ticks until the agent has destructed.
 */
using UnityEngine;
using Behave.Runtime;
using System.Collections;

public class RollWeapon : AgentAction, IActionClass {

	/// <summary>
	/// Set on the first Init so that later Inits don't start a second loop.
	/// </summary>
	bool startedRollLoop = false;

	float rollAxis;
	float rollSpeed;
	float targetRollSpeed;
	float targetRollSpeedAcceleration;

	float targetRollSpeedTime = 0.5f;

	public RollWeapon() {}

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		if(!startedRollLoop) {
			startedRollLoop = true;
			Coroutiner.StartCoroutine(RollLoop());
		}
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {

		float dummyVal;
		if(blackboard.Fetch(sender.ActiveStringParameter, out dummyVal)) {
			targetRollSpeed = dummyVal;
		}

		rollAxis = sender.ActiveFloatParameter;
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }

	private IEnumerator RollLoop() {
		while(!aiInterface.hasDestructed) {
			if(aiInterface.weaponMesh != null) {
				rollSpeed = Mathf.SmoothDamp(rollSpeed, targetRollSpeed, ref targetRollSpeedAcceleration, targetRollSpeedTime, float.MaxValue, Time.deltaTime);
				// Axis 0, 1 or 2 picks X, Y or Z. A speed of 90 adds 90 × deltaTime degrees per
				// frame, and any other axis value adds nothing.
				aiInterface.weaponMesh.localRotation = Quaternion.Euler(aiInterface.weaponMesh.localRotation.eulerAngles + new Vector3(rollAxis == 0 ? rollSpeed * Time.deltaTime : 0, rollAxis == 1 ? rollSpeed * Time.deltaTime : 0, rollAxis == 2 ? rollSpeed * Time.deltaTime : 0));
			}

			yield return null;
		}
	}

}
