/*
 * Pushes the agent away from nearby living swarm members by adding a separation vector to its
 * current thrust on each tick.
 */
using UnityEngine;
using System.Collections.Generic;
using Behave.Runtime;

public class SeparateSwarm : AgentAction, IActionClass {

	public SeparateSwarm() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {
		float BEHAVIOR_RADIUS = 20;
		float sep = sender.ActiveFloatParameter;
		Vector3 sepResult = Vector3.zero;
		List<IAIInterface > ThresholdList = new List<IAIInterface>();
		foreach(IAIInterface mob in aiInterface.swarm) {
			if(mob != null && !mob.isDead && Vector3.Distance(mob.transform.position, aiInterface.transform.position) < BEHAVIOR_RADIUS) {
				ThresholdList.Add(mob);
			}
		}
		foreach(IAIInterface mob in ThresholdList) {
			Vector3 diff = (aiInterface.transform.position - mob.transform.position);
			// Each neighbour within 20 units pushes with sep divided by the squared distance. For
			// example, sep 10 at 2 units gives a push of 2.5.
			sepResult += (diff.normalized * (sep / diff.sqrMagnitude));
		}

		// A neighbour at the same position makes the sum NaN, and such a frame adds nothing.
		if(sepResult.magnitude != 0 && !float.IsNaN(sepResult.x)) {
			aiInterface.SetThrustState(aiInterface.thrustState + aiInterface.transform.InverseTransformDirection(sepResult));
		}
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }

}
