/*
 * Stores a predicted player position on the blackboard: the current position plus velocity times
 * the float parameter. Velocity (4,0,0) with 0.5 gives a point 2 units ahead.
 */
using UnityEngine;
using Behave.Runtime;

public class SetTargetAsPlayer : AgentAction, IActionClass {

	public SetTargetAsPlayer() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {
		blackboard.Put(sender.ActiveStringParameter, aiInterface.playerPos + (aiInterface.playerVel * sender.ActiveFloatParameter));				
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
