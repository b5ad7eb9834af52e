/*
 * Turns the agent so its local forward points at a blackboard position. It sends RotateState the
 * axis from forward to the target, scaled down near alignment.
 */
using UnityEngine;
using Behave.Runtime;

public class RotateToTarget : AgentAction, IActionClass {
	const float STOP_ANGLE = 5.0f;
	public RotateToTarget() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {
		// A blank key skips everything, leaving the last rotate state unchanged.
		if(sender.ActiveStringParameter.Trim().Length > 0) {
			Vector3 pointOnSphere;
			blackboard.Fetch(sender.ActiveStringParameter, out pointOnSphere);
			float angle = Vector3.Angle(Vector3.forward, aiInterface.rb.gameObject.transform.InverseTransformDirection(pointOnSphere - aiInterface.rb.gameObject.transform.position));
			if(angle > STOP_ANGLE) {
				float multiplier = 1;
				float slowAngle = sender.ActiveFloatParameter;
				if(angle < slowAngle) {
					multiplier = (angle / slowAngle);
				}
				// The cross product is the turn axis. Within 5 degrees a zero vector is sent so
				// the agent stops turning.
				Vector3 crossResult = Vector3.Cross(Vector3.forward, aiInterface.rb.gameObject.transform.InverseTransformDirection(pointOnSphere - aiInterface.rb.gameObject.transform.position));
				aiInterface.RotateState(crossResult.normalized * multiplier);
			} else {
				aiInterface.RotateState(Vector3.zero);
			}
		}
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
