/*
 * Turns the weapon mesh smoothly to aim at a blackboard position. Init starts a per-frame
 * coroutine once. Tick supplies the target, a smoothing multiplier and the axis choice, and the
 * coroutine eases the mesh toward the latest target until the agent has destructed. Nothing
 * rotates until the first Tick sets rotate.
 */
using UnityEngine;
using System.Collections;
using Behave.Runtime;
using System.Globalization;

public class RotateGunToTarget : AgentAction, IActionClass {

	const float ROTATE_SMOOTH_TIME = 0.25f;
	const float ROTATE_MAX_SPEED = float.MaxValue;

	bool startedRotateLoop = false;

	bool rotate = false;
	Vector3 rotateTarget;
	float rotateXVelocity;
	float rotateYVelocity;
	float rotateZVelocity;

	float rotateAxis;
	float rotateTimeMultiplier = 1;

	public RotateGunToTarget() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {

		if(!startedRotateLoop) {
			startedRotateLoop = true;
			Coroutiner.StartCoroutine(RotateLoop());
		}
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {
		// The string parameter is "key" or "key,multiplier". For example, "target,0.5" gives a
		// smoothing time of 0.25 × 0.5 = 0.125 seconds, and with no multiplier it goes back to 1.
		string[] targetTimeMultiplierKey = sender.ActiveStringParameter.Split(',');
		blackboard.Fetch(targetTimeMultiplierKey[0], out rotateTarget);
		rotateTimeMultiplier = (targetTimeMultiplierKey.Length > 1) ? float.Parse(targetTimeMultiplierKey[1], CultureInfo.InvariantCulture) : 1;
		rotate = true;

		// A value of 0, 1 or 2 keeps only the X, Y or Z angle and zeroes the others, while 3 keeps
		// all three.
		rotateAxis = sender.ActiveFloatParameter;
		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }

	private IEnumerator RotateLoop() {

		while(!aiInterface.hasDestructed) {
			if(rotate && aiInterface.weaponMesh != null) {

				// The direction starts at the agent's position, not the mesh's. It is put into the
				// mesh parent's space so it can be compared with localRotation.
				Quaternion newRotation = Quaternion.LookRotation(aiInterface.weaponMesh.parent.InverseTransformDirection(rotateTarget - aiInterface.transform.position));
				float nextAngleX = Mathf.SmoothDampAngle(aiInterface.weaponMesh.localRotation.eulerAngles.x, CapAngle(newRotation.eulerAngles.x), ref rotateXVelocity, ROTATE_SMOOTH_TIME * rotateTimeMultiplier, ROTATE_MAX_SPEED, Time.deltaTime);
				float nextAngleY = Mathf.SmoothDampAngle(aiInterface.weaponMesh.localRotation.eulerAngles.y, newRotation.eulerAngles.y, ref rotateYVelocity, ROTATE_SMOOTH_TIME * rotateTimeMultiplier, ROTATE_MAX_SPEED, Time.deltaTime);
				float nextAngleZ = Mathf.SmoothDampAngle(aiInterface.weaponMesh.localRotation.eulerAngles.z, newRotation.eulerAngles.z, ref rotateZVelocity, ROTATE_SMOOTH_TIME * rotateTimeMultiplier, ROTATE_MAX_SPEED, Time.deltaTime);

				// A multiplier of 0 snaps straight to the target angles.
				if(rotateTimeMultiplier == 0) {
					nextAngleX = newRotation.eulerAngles.x;
					nextAngleY = newRotation.eulerAngles.y;
					nextAngleZ = newRotation.eulerAngles.z;
				}

				aiInterface.weaponMesh.localRotation = Quaternion.Euler(
						rotateAxis == 0 || rotateAxis == 3 ? (nextAngleX) : 0,
						rotateAxis == 1 || rotateAxis == 3 ? (nextAngleY) : 0,
						rotateAxis == 2 || rotateAxis == 3 ? (nextAngleZ) : 0);

			}
			yield return null;
		}

	}

	/// <summary>
	/// For example, 60 becomes 360, the same orientation as 0, while 40 and 90 pass through
	/// unchanged.
	/// </summary>
	private float CapAngle(float angle) {
// Disallow rotation of weapon to the point where the end of the barrel on the side the angle is oriented to angle towards the hull
		if(angle > 40 && angle < 90) {
			return 360;
		}
		return angle;
	}

}
