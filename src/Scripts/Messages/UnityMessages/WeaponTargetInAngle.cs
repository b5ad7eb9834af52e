/*
 * Condition like TargetInAngle, but measured from the weapon's pointing direction when the agent
 * has a weapon mesh and from local forward otherwise.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.ZedUtils;

using UnityEngine;
using Tree = Behave.Runtime.Tree;

public class WeaponTargetInAngle : AgentAction, IActionClass
{

	public WeaponTargetInAngle ()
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

        // Unity's implicit bool on the weapon mesh checks that it exists; its forward is then put
        // into the agent's local frame to match the local target offset.
        if ((aiInterface.weaponMesh)) { angle = aiInterface.transform.InverseTransformDirection(aiInterface.weaponMesh.forward); }

		float a = Vector3.Angle(angle, aiInterface.rb.gameObject.transform.InverseTransformDirection(target - aiInterface.rb.gameObject.transform.position));
		
		// The comparison is strict, so a parameter of 0 never succeeds.
		if( a < sender.ActiveFloatParameter) {
			return BehaveResult.Success;
		}
		
		return BehaveResult.Failure;
    }

    public void Reset(Tree sender)
    {
        
    }

}
