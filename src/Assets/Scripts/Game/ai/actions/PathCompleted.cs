/*
 * Succeeds when the agent has a clear line to the final node of the stored path for the active
 * context and is within ActiveFloatParameter units of it. It casts and indexes the stored path
 * directly, so a non-empty path must already be on the blackboard.
 */
using System.Collections.Generic;
using Behave.Runtime;
using UnityEngine;


public class PathCompleted : AgentAction, IActionClass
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
        var _pathWithContext = (List<Pathnode>)blackboard.Fetch("pathWithContext" + sender.ActiveContext);

		var _finalPathNode = _pathWithContext[_pathWithContext.Count - 1];
		if(!Physics.Linecast(aiInterface.rb.gameObject.transform.position, _finalPathNode.GetPosition(), SUBGEN2.collisionLayers) && 
			Vector3.Distance(aiInterface.rb.gameObject.transform.position, _finalPathNode.GetPosition()) <= sender.ActiveFloatParameter)
		{
			return BehaveResult.Success;
		}
		
		return BehaveResult.Failure;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
