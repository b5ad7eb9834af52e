/*
 * Condition that succeeds when a straight line from the agent to the blackboard target hits
 * nothing on the collision layers.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.ZedUtils;

using UnityEngine;
using Tree = Behave.Runtime.Tree;

public class TargetVisible : AgentAction, IActionClass
{

	public TargetVisible ()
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
		blackboard.Fetch (sender.ActiveStringParameter, out target);

		// Linecast returns true on any hit, so any collider on those layers between the two points
		// gives Failure; a missing key tests the line to the world origin.
		if (!Physics.Linecast (aiInterface.rb.gameObject.transform.position, target, SUBGEN2.collisionLayers)) {
			return BehaveResult.Success;
		}
		return BehaveResult.Failure;
    }

    public void Reset(Tree sender)
    {
        
    }

}
