/*
 * Picks which agent sound to play from the float parameter using the 1/2/3 mapping below. Other
 * values play nothing, and the node succeeds either way.
 */
using UnityEngine;
using Behave.Runtime;


public class PlayMobSound : AgentAction, IActionClass {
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
		//1 = Alert
		//2 = Fire
		//3 = Special
		if(sender.ActiveFloatParameter == 1) {
			// The three checks are separate ifs, but one value can match only one of them.
			aiInterface.PlayAlertSound();
		} 
		if(sender.ActiveFloatParameter == 2) {
			aiInterface.PlayFireSound();
		}
		if(sender.ActiveFloatParameter == 3) {
			aiInterface.PlaySpecialSound();
		}
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
