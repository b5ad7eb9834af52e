/*
 * Does the same bool test as the per-tick field check, but against the permanent store read
 * through FetchPerm. Float parameter 1 requires a stored true; any other value accepts a missing
 * entry or false.
 */
using UnityEngine;
using Behave.Runtime;

public class IsPermBool : AgentAction, IActionClass {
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
		if(sender.ActiveFloatParameter == 1)
		{	
			// The null check comes first so the cast to bool runs only on a stored value; the
			// entry is fetched again for the cast.
			if(blackboard.FetchPerm(sender.ActiveStringParameter) != null && (bool)blackboard.FetchPerm(sender.ActiveStringParameter))
			{
				return BehaveResult.Success;
			}
		}
		else
		{
			// Short-circuiting on null lets an absent entry count as false without being cast.
			if(blackboard.FetchPerm(sender.ActiveStringParameter) == null || (bool)blackboard.FetchPerm(sender.ActiveStringParameter) == false)
			{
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
