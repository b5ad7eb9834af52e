/*
 * Yaws the agent toward a blackboard position around its local Y axis only. It eases the turn near
 * alignment and stops within 5 degrees.
 */
using UnityEngine;
using Behave.Runtime;

public class RotateYToTarget : AgentAction, IActionClass {
	const float STOP_ANGLE = 5.0f;
	public RotateYToTarget() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {
		Vector3 pointOnSphere;
		blackboard.Fetch(sender.ActiveStringParameter, out pointOnSphere);

		Vector3 localDifferenceVector = aiInterface.rb.gameObject.transform.InverseTransformDirection(pointOnSphere - aiInterface.rb.gameObject.transform.position);
		// The local height is dropped before measuring, since Vector3.forward.y is 0, so only the
		// horizontal offset counts.
		float angleInXYPlane = Vector3.Angle(Vector3.forward, new Vector3(localDifferenceVector.x, Vector3.forward.y, localDifferenceVector.z));
		if(angleInXYPlane > STOP_ANGLE) {
			float multiplier = 1;
			float slowAngle = sender.ActiveFloatParameter;
			if(angleInXYPlane < slowAngle) {
				multiplier = (angleInXYPlane / slowAngle);
			}
			Vector3 crossResult = Vector3.Cross(Vector3.forward, aiInterface.rb.gameObject.transform.InverseTransformDirection(pointOnSphere - aiInterface.rb.gameObject.transform.position));
			// forward × d is (-d.y, d.x, 0), so keeping only y leaves d.x. Normalized, that is ±1,
			// turning toward the side the target lies on. A target straight behind gives zero.
			crossResult = new Vector3(0, crossResult.y, 0);
			aiInterface.RotateState(crossResult.normalized * multiplier);
		} else {
			aiInterface.RotateState(Vector3.zero);
		}
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
