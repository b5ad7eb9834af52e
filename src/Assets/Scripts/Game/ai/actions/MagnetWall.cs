/*
 * Pulls the agent toward the first surface found by a downward proximity probe of range 300, using
 * thrust expressed in the agent's local frame. Thrust strength is distance divided by
 * ActiveFloatParameter, so a farther surface pulls harder. When ActiveStringParameter names a
 * stored position, a flattened local direction toward that position is added, letting the agent
 * slide along the surface. The node succeeds on every tick, including when nothing is hit.
 */
using UnityEngine;
using Behave.Runtime;


public class MagnetWall : AgentAction, IActionClass {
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
		
		var wallHits = aiInterface.PollProximitySensor(SensorDensity.DOWN_ONLY, 300f);
		if(wallHits.Count > 0) {
			// The direction to the hit point is converted into the agent's local frame and
			// normalized before it is scaled into thrust.
			Vector3 relativePos = aiInterface.transform.InverseTransformDirection((wallHits[0].point - aiInterface.transform.position).normalized);
			float dist = Vector3.Distance(aiInterface.transform.position, wallHits[0].point);
			// Example: a wall 150 units away with parameter 50 gives strength 3.
			float thrustStrength = dist / sender.ActiveFloatParameter;
			
			if(sender.ActiveStringParameter == null || sender.ActiveStringParameter.Trim().Length == 0) {
				aiInterface.SetThrustState(relativePos * thrustStrength);
			} else {
				Vector3 finalVect;
				blackboard.Fetch(sender.ActiveStringParameter, out finalVect);
				Vector3 relativeFinalVector = aiInterface.transform.InverseTransformDirection(finalVect - aiInterface.transform.position);
				// Dropping local y keeps the steering in the agent's own horizontal plane, and
				// normalizing gives it unit weight whatever the distance to the target.
				Vector3 relativeFinalVectorFlat = new Vector3(relativeFinalVector.x, 0, relativeFinalVector.z).normalized;
				
				Vector3 precisionVect = Vector3.zero;
				
				aiInterface.SetThrustState(relativePos * thrustStrength + relativeFinalVectorFlat + precisionVect);
			}
		}
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
