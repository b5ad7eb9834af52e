/*
 * Picks the next waypoint from the path stored under "pathWithContext" plus the active context. It
 * scans from the last node back toward the first and writes the first position with a clear line
 * from the agent into ActiveStringParameter, so the agent skips ahead as far as it can see. It
 * fails when no path is stored or no node is visible.
 */
using System.Collections.Generic;
using Behave.Runtime;
using UnityEngine;


public class NextPathToTarget : AgentAction, IActionClass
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
		var _pathToFollowWithContext = blackboard.Fetch("pathWithContext" + sender.ActiveContext);

		if(_pathToFollowWithContext != null) {
            var _pathToFollow = (List<Pathnode>)_pathToFollowWithContext;
			for(int i = _pathToFollow.Count - 1; i >= 0; --i) {
				var pn = _pathToFollow[i];
				if(!Physics.Linecast(aiInterface.rb.gameObject.transform.position, pn.GetPosition(), SUBGEN2.collisionLayers)) {

					blackboard.Put(sender.ActiveStringParameter, pn.GetPosition());
					return BehaveResult.Success;
				}
			}
		}
		return BehaveResult.Failure;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
