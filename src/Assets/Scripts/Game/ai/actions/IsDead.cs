/*
 * Condition node that succeeds while the agent interface reports death and fails otherwise. It
 * only reads state and keeps nothing between ticks.
 */
using UnityEngine;
using Behave.Runtime;

public class IsDead : AgentAction, IActionClass 
{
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
		if(aiInterface.isDead) {
			return BehaveResult.Success;
		} else {
			return BehaveResult.Failure;
		}
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
