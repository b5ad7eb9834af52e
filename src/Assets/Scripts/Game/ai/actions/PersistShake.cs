/*
 * Adds a persistent world shake for player one, using the float parameter as the amount, and
 * succeeds. The call is made again on every tick the node is reached.
 */
using UnityEngine;
using Behave.Runtime;

public class PersistShake : AgentAction, IActionClass {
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
		aiInterface.AddPersistentShake(PlayerID.ONE, sender.ActiveFloatParameter, ShakeType.WORLD);
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
