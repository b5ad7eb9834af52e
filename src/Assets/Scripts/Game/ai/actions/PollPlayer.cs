/*
 * Asks the agent to check for the player, passing ActiveFloatParameter first and -1 for the other
 * two arguments, which the cone variant fills with an angle and 20. It always succeeds.
 */
using UnityEngine;
using Behave.Runtime;


public class PollPlayer : AgentAction, IActionClass {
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
		aiInterface.PollSeePlayer(sender.ActiveFloatParameter, -1f, -1f);
		
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
