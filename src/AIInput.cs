/*
 * Lets AI code drive a ship through the same InputReader handling a player's input gets. Button
 * start and end calls go to ProcessButton with the matching event, while Torque and Thrust copy a
 * vector into an input struct, run it through the base processing against the previous value, then
 * keep it as the new previous value.
 */
using UnityEngine;

public class AIInput : InputReader, IAIInput {
	protected InputRotate lastRotate;
	protected InputThrust lastThrust;

	/// <summary>
	/// Empty, so AI input arrives only through the calls below.
	/// </summary>
	public override void ReadInputGame(float dT, float time, float uTime) {
	}

	public void StartFire1(float dT) {
		ProcessButton(InputState.STARTED, onFire1, dT);
	}

	public void EndFire1(float dT) {
		ProcessButton(InputState.ENDED, onFire1, dT);
	}
	
	public void StartFire2(float dT) {
		ProcessButton(InputState.STARTED, onFire2, dT);
	}
	
	public void EndFire2(float dT) {
		ProcessButton(InputState.ENDED, onFire2, dT);
	}

	public void StartBoost(float dT) {
		ProcessButton(InputState.STARTED, onBoost, dT);
	}
	
	public void EndBoost(float dT) {
		ProcessButton(InputState.ENDED, onBoost, dT);
	}

	public void Torque(Vector3 torque, float dT) {
		InputRotate ir = new InputRotate();
		ir.pitch = torque.x;
		ir.yaw = torque.y;
		ir.roll = torque.z;
		// lastRotate is replaced only after this call, so ProcessRotation sees the prior value.
		ProcessRotation(ref ir, lastRotate, dT);
		lastRotate = ir;
	}

	public void Thrust(Vector3 thrust, float dT) {
		InputThrust it = new InputThrust();
		it.x = thrust.x;
		it.y = thrust.y;
		it.z = thrust.z;
		ProcessThrust(ref it, lastThrust, dT);
		lastThrust = it;
	}

}
