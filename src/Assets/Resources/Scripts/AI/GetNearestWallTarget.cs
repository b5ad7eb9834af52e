using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Behave.Runtime;

public class GetNearestWallTarget : AgentAction, IActionClass
{

	/// <summary>
	/// Allow this action to be forwarded
	/// </summary>
	/// Return TRUE to allow forwarding of this action, FALSE otherwise.
	/// <param name="sender"></param>	

	public bool OnForward(Tree sender)
	{
		return (true);
	}

	
	/// <summary>
	/// Initialize the action to tick
	/// </summary>
	/// Use sender.ActiveParameter to access all action parameters
	/// <param name="sender"></param>
	public BehaveResult Init(Tree sender)
	{

		return (BehaveResult.Success);
	}

	/// <summary>
	/// Render the action.
	/// </summary>
	/// Interface to the agent, blackboard and signaler should be used to implement the action exec function.
	/// </summary>
	/// <returns></returns>
	/// <c>Success</c> if successfully executed. <c>Failure</c> if failed.<c>Running</c> if still to be executed.<c>Cancel</c> to send cancel signal to the tree.
	public BehaveResult Tick(Tree sender)
	{
		// Poll everything within ALL the bounds
		List<RaycastHit> polledHits = aiInterface.PollProximitySensor(SensorDensity.ALL, sender.ActiveFloatParameter);
		
		// Data to find the closest
		RaycastHit closestHit = new RaycastHit();
		float closestDistance = float.MaxValue;

		// If we have a hit
		foreach (RaycastHit hit in polledHits)
		{
			// Not a rigidbody...
			if (hit.collider.attachedRigidbody == null && !hit.collider.tag.ToLower().Contains("nospawn"))
			{
				// Keep only the closest
				float distanceToPoint = Vector3.Distance(aiInterface.transform.position, hit.point);
				if(distanceToPoint < closestDistance)
				{
					closestDistance = distanceToPoint;
					closestHit = hit;
				}
			}
		}
		
		// Store the data
		blackboard.Put(sender.ActiveStringParameter, closestHit);

		// Done
		return (BehaveResult.Success);
	}

	/// <summary>
	/// Reset the action. 
	/// </summary>
	/// This is used in non-reentrant behaviors to clean up data
	/// <param name="sender"></param>
	public void Reset(Tree sender)
	{
	}

}
