/*
 * Condition that reads a Vector3 target from the blackboard key named by the string parameter and
 * succeeds when the agent's body is at least the float parameter away from it.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.ZedUtils;

using UnityEngine;
using Tree = Behave.Runtime.Tree;

public class TargetDistanceGreaterThan : AgentAction, IActionClass
{

	public TargetDistanceGreaterThan ()
	{

	}

    public bool OnForward(Tree sender)
    {
        return true;
    }

    public BehaveResult Init(Tree sender)
    {
        return BehaveResult.Success;
    }

    public BehaveResult Tick(Tree sender)
    {
		Vector3 target;
		// A missing key leaves target at Vector3.zero, so distance is measured to the world
		// origin; equal distance counts as success.
		blackboard.Fetch (sender.ActiveStringParameter, out target);

		if( Vector3.Distance (target, aiInterface.rb.gameObject.transform.position) >= sender.ActiveFloatParameter) {
			return BehaveResult.Success;
		}

		return BehaveResult.Failure;
    }

    public void Reset(Tree sender)
    {
        
    }

}
