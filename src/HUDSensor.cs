/*
 * Turns each damage event into a blip on the HUD sensor, aimed from the origin toward the hit
 * point, and re-aligns the sensor to world forward every physics step.
 */
using UnityEngine;

public class HUDSensor : MonoBehaviour {
	[SerializeField] GameObject _sensor;
	float _radius;
	Transform _sensorTransform;
	[SerializeField] Transform _origin;

	[SerializeField] HUDSensorBlip _dmgBlip;
	[SerializeField] Color _blipCol;
	[SerializeField] float _blipTime = 1.5f, _blipSustainFraction = 0.2f;
	
	void Awake () {
		_sensorTransform = _sensor.transform;
        // The radius is the length of the scale vector, so a scale of (1,1,1) gives about 1.73.
        _radius = _sensorTransform.localScale.magnitude;
	}
	
	public void OnDamage(DamageEvent de) {
        Vector3 dir = (de.position - _origin.position).normalized * _radius;

		HUDSensorBlip dmgBlip = HUDSensorBlip.Create(_dmgBlip);
		dmgBlip.transform.position = _sensorTransform.position;
        dmgBlip.transform.rotation = Quaternion.LookRotation(dir);
		dmgBlip.Setup(_blipTime, _blipCol, _blipSustainFraction);
		// Parenting after setup keeps the blip's world pose, because SetParent keeps world
		// position by default.
		dmgBlip.transform.SetParent(_sensorTransform);
	}

	void FixedUpdate() {
		_sensor.transform.forward = Vector3.forward;
	}
}
