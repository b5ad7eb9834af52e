/*
 * Stores the node's float parameter in the blackboard under the key given by its string parameter,
 * overwriting any earlier value, and succeeds.
 */
using UnityEngine;
using Behave.Runtime;


public class PutFieldFloat : AgentAction, IActionClass {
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
		blackboard.Put(sender.ActiveStringParameter, sender.ActiveFloatParameter);
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
