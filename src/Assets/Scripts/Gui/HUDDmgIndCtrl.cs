/*
 * Flashes the HUD damage indicator that faces the damage source. Direction is measured from a
 * point _rearBiasOffset behind this transform, and the strongest of its forward, right and up
 * components picks the indicator. Damage from behind flashes all four side indicators.
 */
using UnityEngine;

public class HUDDmgIndCtrl : MonoBehaviour {
	[SerializeField] private float _flashTime;
	[SerializeField] private float _flashStrength = 1;
	[SerializeField] private HUDDmgInd _fwd;
	[SerializeField] private HUDDmgInd _up;
	[SerializeField] private HUDDmgInd _down;
	[SerializeField] private HUDDmgInd _left;
	[SerializeField] private HUDDmgInd _right;
	[SerializeField] private float _rearBiasOffset = 2;

	private Transform _transform;

	protected Vector3 sensorPos { get { return _transform.position - _transform.forward * _rearBiasOffset; } }

	private void Awake() {
		_transform = transform;
	}

	public void OnDamage(DamageEvent de) {
		Vector3 dir = (de.position - sensorPos).normalized;
		float fwddot = Vector3.Dot(_transform.forward, dir);
		float xdot = Vector3.Dot(_transform.right, dir);
		float ydot = Vector3.Dot(_transform.up, dir);

		// If stronger in the forward axis than either up or right
		float fwdstr = Mathf.Abs(fwddot), xstr = Mathf.Abs(xdot), ystr = Mathf.Abs(ydot);
		// For example, dir (right 0.3, up 0.2, forward -0.9): forward strength 0.9 wins and fwddot
		// is negative, so all four sides flash. On a tie between forward and right, the
		// right-versus-up comparison decides.
		if (fwdstr > xstr) {
			if (fwdstr > ystr) {
				if (fwddot > 0) {
					_fwd.Flash(_flashTime, _flashStrength);
				} else {
					_up.Flash(_flashTime, _flashStrength);
					_down.Flash(_flashTime, _flashStrength);
					_left.Flash(_flashTime, _flashStrength);
					_right.Flash(_flashTime, _flashStrength);
				}
			} else {
				if (ydot > 0) _up.Flash(_flashTime, _flashStrength);
				else _down.Flash(_flashTime, _flashStrength);
			}
		} else if (xstr > ystr) {
			if (xdot > 0) _right.Flash(_flashTime, _flashStrength);
			else _left.Flash(_flashTime, _flashStrength);
		} else {
			if (ydot > 0) _up.Flash(_flashTime, _flashStrength);
			else _down.Flash(_flashTime, _flashStrength);
		}
	}
}
