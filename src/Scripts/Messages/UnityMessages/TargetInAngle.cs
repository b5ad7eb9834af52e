/*
 * Condition that succeeds when the blackboard target lies within the float parameter, in degrees,
 * of the agent's local forward axis.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.ZedUtils;

using UnityEngine;
using Tree = Behave.Runtime.Tree;

public class TargetInAngle : AgentAction, IActionClass
{

	public TargetInAngle ()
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

		Vector3 angle;
        angle = Vector3.forward;

        // The offset to the target is moved into local space to compare with local forward;
        // Vector3.Angle gives 0 to 180, e.g. a target straight to the side gives 90, which passes
        // only with a parameter above 90.
        float a = Vector3.Angle(angle, aiInterface.rb.gameObject.transform.InverseTransformDirection(target - aiInterface.rb.gameObject.transform.position));
		
		if( a < sender.ActiveFloatParameter) {
			return BehaveResult.Success;
		}
		
		return BehaveResult.Failure;
    }

    public void Reset(Tree sender)
    {
        
    }

}
