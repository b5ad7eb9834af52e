/*
 * Turns the agent so its local down direction points at a wall hit point, stored on the blackboard
 * as a RaycastHit, by passing a turn axis to RotateState.
 */
using UnityEngine;
using Behave.Runtime;

public class RotateToNearestWall : AgentAction, IActionClass {
	const float STOP_ANGLE = 5.0f;
	public RotateToNearestWall() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {
		Vector3 wallPos = ((RaycastHit)blackboard.Fetch(sender.ActiveStringParameter)).point;
		// Here STOP_ANGLE serves as a distance. Within 5 units of the hit point nothing is sent,
		// and the previous rotate state stays in place.
		if(Vector3.Distance(aiInterface.transform.position, wallPos) > STOP_ANGLE) {
			Vector3 pointOnWall = wallPos;
			float angle = Vector3.Angle(-Vector3.up, aiInterface.rb.gameObject.transform.InverseTransformDirection(pointOnWall - aiInterface.rb.gameObject.transform.position));
			if(angle > STOP_ANGLE) {		
				float multiplier = 1;
				float slowAngle = sender.ActiveFloatParameter;
				// Below slowAngle the turn eases off: an angle of 15 with slowAngle 30 gives 0.5.
				// At 5 degrees or less a zero vector stops the turn.
				if(angle < slowAngle) {
					multiplier = (angle / slowAngle);
				}
				Vector3 crossResult = Vector3.Cross(-Vector3.up, aiInterface.rb.gameObject.transform.InverseTransformDirection(pointOnWall - aiInterface.rb.gameObject.transform.position));
				aiInterface.RotateState(crossResult.normalized * multiplier);
			} else {
				aiInterface.RotateState(Vector3.zero);
			}
		}
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
