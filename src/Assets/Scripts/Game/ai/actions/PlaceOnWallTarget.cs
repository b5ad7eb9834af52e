/*
 * Snaps the agent onto a wall hit stored under ActiveStringParameter and succeeds. The agent is
 * placed ActiveFloatParameter units out along the surface normal, turned to look along that
 * normal, and then tipped 90 degrees about its local x axis.
 */
using UnityEngine;
using Behave.Runtime;


public class PlaceOnWallTarget : AgentAction, IActionClass {
	#region IActionClass implementation
	public bool OnForward (Behave.Runtime.Tree sender)
	{
		return true;
	}
	
	public BehaveResult Init (Behave.Runtime.Tree sender)
	{
		return BehaveResult.Success;
	}
	
	public BehaveResult Tick (Behave.Runtime.Tree sender)
	{
		// The unboxing cast requires a RaycastHit to be stored under this key.
		RaycastHit targetWall = (RaycastHit)blackboard.Fetch(sender.ActiveStringParameter);
		
		// Example: hit point (0,0,0), normal pointing up and parameter 2 put the agent at (0,2,0).
		aiInterface.transform.position = targetWall.point + (targetWall.normal * sender.ActiveFloatParameter);
		aiInterface.transform.rotation = Quaternion.LookRotation(targetWall.normal);
		
		// world rotation so that normal rotation can be applied to the transform
		aiInterface.transform.localRotation = Quaternion.Euler(aiInterface.transform.localRotation.eulerAngles.x + 90f, aiInterface.transform.localRotation.eulerAngles.y,
			aiInterface.transform.localRotation.eulerAngles.z);
		
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
