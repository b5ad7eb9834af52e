/*
 * Turns boosting on in Init and, when the string parameter is non-empty, sets that blackboard key
 * to true. Tick only reports success.
 */
using UnityEngine;
using Behave.Runtime;

public class StartBoosting : AgentAction, IActionClass {

	public StartBoosting() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		aiInterface.BoostState(true);

		if(sender.ActiveStringParameter.Length > 0) {
			blackboard.Put(sender.ActiveStringParameter, true);
		}

		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }

}
