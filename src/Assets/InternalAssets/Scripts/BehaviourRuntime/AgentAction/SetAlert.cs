/*
 * Sets the agent's alert flag: true when the float parameter is exactly 1, false for any other
 * value.
 */
using UnityEngine;
using Behave.Runtime;

public class SetAlert : AgentAction, IActionClass {

	public SetAlert() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {
		aiInterface.isAlert = sender.ActiveFloatParameter == 1;				
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
