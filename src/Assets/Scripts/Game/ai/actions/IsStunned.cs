/*
 * Turns queued hits into a stun timer and reports whether one is set. Each queued hit rolls
 * against its stun chance. The first success stores a random duration under ActiveStringParameter
 * and notifies the agent, and the queue is then cleared. The node succeeds while that key exists;
 * once it is gone, it clears the stunned state and fails.
 */
using UnityEngine;
using Behave.Runtime;


public class IsStunned : AgentAction, IActionClass {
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
		if(aiInterface.hits.Count > 0) {
			foreach(MobHitData data in aiInterface.hits) {
				// Example: a stunChance of 0.3 stuns when the roll lands below 0.3. The break
				// stops later hits from overwriting the stored duration.
				if(data.stunChance > 0f && Random.Range(0f, 1f) < data.stunChance) {
					float stunTime = Random.Range(data.stunTimeMin, data.stunTimeMax);
					blackboard.Put(sender.ActiveStringParameter,  stunTime);
					aiInterface.OnStunned(true);
					break;
				}
			}
			// Clearing drops every queued hit, including those after the one that stunned, so each
			// hit gets exactly one roll.
			aiInterface.hits.Clear();
		}
		
		float origStunTimer;
		if(blackboard.Fetch(sender.ActiveStringParameter, out origStunTimer)) { 
			return BehaveResult.Success;
		} else {
			aiInterface.OnStunned(false);
			return BehaveResult.Failure;
		}
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
