/*
 * Writes a value that grows as the agent loses health, (1 - health/maxHealth) times
 * ActiveFloatParameter, under ActiveStringParameter, and succeeds.
 */
using UnityEngine;
using Behave.Runtime;


public class InverseNormalizeHealthToField : AgentAction, IActionClass {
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
		float normalizedHealth = aiInterface.health / aiInterface.maxHealth;
		// Example: health 25 of 100 with parameter 4 gives (1 - 0.25) * 4 = 3.
		float finalValue = (1 - normalizedHealth) * sender.ActiveFloatParameter;
		blackboard.Put(sender.ActiveStringParameter, finalValue);
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
