/*
 * Succeeds when either recorded player fire time is within ActiveFloatParameter seconds of now,
 * and the agent lies within 30 degrees of the player's forward direction.
 */
using Behave.Runtime;


public class IsPlayerFiring : AgentAction, IActionClass {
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
		if(UnityEngine.Time.time - aiInterface.lastTimePlayerFired1 < sender.ActiveFloatParameter 
		|| UnityEngine.Time.time - aiInterface.lastTimePlayerFired2 < sender.ActiveFloatParameter) {
			// The vector runs from the player to the agent, so the angle measures how far the
			// agent sits off the player's facing.
			if(UnityEngine.Vector3.Angle(aiInterface.transform.position - aiInterface.playerPos, aiInterface.playerFwd) <= 30f) {
				return BehaveResult.Success;
			}
		}
		return BehaveResult.Failure;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
