/*
 * Tests a blackboard bool named by ActiveStringParameter. With float parameter 1 it succeeds only
 * when the key exists and holds true; with any other value it succeeds when the key is absent or
 * false.
 */
using UnityEngine;
using Behave.Runtime;


public class IsFieldBool : AgentAction, IActionClass {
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
		bool val;
		if(sender.ActiveFloatParameter == 1) {
			
			if(blackboard.Fetch(sender.ActiveStringParameter, out val)) {
				if(val) {
					return BehaveResult.Success;
				}
			}
		} else {
			// A missing key counts as false here, so this branch passes before anything has
			// written the field.
			if(!blackboard.Fetch(sender.ActiveStringParameter, out val) || !val) {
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
