/*
 * Sets a blackboard bool under ActiveStringParameter to true for one tick when the agent was hit,
 * or when a friendly agent was hit by the player. That event is consumed, and the node succeeds.
 */
using UnityEngine;
using Behave.Runtime;


public class PollMobHit : AgentAction, IActionClass {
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
		// Removing the key first leaves it absent unless this tick saw an event, so readers see
		// each event only once.
		blackboard.RemoveBool(sender.ActiveStringParameter);
		if(aiInterface.friendWasHitByPlayer) {
			blackboard.Put(sender.ActiveStringParameter, true);
			aiInterface.friendWasHitByPlayer = false;
		} else if(aiInterface.hits.Count > 0) {
			blackboard.Put(sender.ActiveStringParameter, true);
			aiInterface.hits.Clear();
		}
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
