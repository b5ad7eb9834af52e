/*
 * Sets the agent's invincible flag from the float parameter and succeeds. Exactly 1 turns the flag
 * on; any other value turns it off.
 */
using UnityEngine;
using Behave.Runtime;


public class Invincible : AgentAction, IActionClass {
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
		aiInterface.invincible = sender.ActiveFloatParameter == 1;
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
