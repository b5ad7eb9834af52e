/*
 * Condition like TargetInAngle that measures only the horizontal turn in the agent's local frame,
 * so height differences do not count.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.ZedUtils;
using UnityEngine;
using Tree = Behave.Runtime.Tree;

public class TargetInYAngle : AgentAction, IActionClass
{

	public TargetInYAngle ()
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
		
		Vector3 angle = Vector3.forward;
		Vector3 diff = aiInterface.rb.gameObject.transform.InverseTransformDirection(target - aiInterface.rb.gameObject.transform.position);

        // The local offset's y is replaced by forward's y, which is 0, flattening it onto the
        // local XZ plane; e.g. local offset (0, 5, 1) becomes (0, 0, 1) and reads 0 degrees. A
        // target exactly overhead gives a zero vector, for which Vector3.Angle returns 0.
        float a = Vector3.Angle(angle, new Vector3(diff.x, angle.y,diff.z));
		
		if( a < sender.ActiveFloatParameter) {
			return BehaveResult.Success;
		}
		
		return BehaveResult.Failure;
    }

    public void Reset(Tree sender)
    {
        
    }

}
