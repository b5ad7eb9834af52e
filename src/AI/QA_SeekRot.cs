using UnityEngine;

using Fusion;

public class QA_SeekRot : QA_Seek {
	public QA_SeekRot(input i, dAITarget target, ref Transform transform, float approachThreshold, float stopThreshold, 
						float duration = -1, IQAction next = null, bool blocking = false, int myLanes = 1) 
					: base(i, target, ref transform, approachThreshold, stopThreshold, duration, next, blocking, myLanes) {}

	protected override void Seek(Vector3 target, float dT) {
		float yawAngle = Vector3.Angle(Vector3.forward, _transform.InverseTransformDirection(target - _transform.position));
		
		if(yawAngle > _stopThreshold) {
			
			float direction = 1.0f;
			
			if(yawAngle < _approachThreshold) {
				direction = (yawAngle / _approachThreshold);
			}
			
			// May not append because it is easier to compare on a local scalar basis. (dot > x)
			Vector3 seek = Vector3.Cross(Vector3.forward, _transform.InverseTransformDirection(target - _transform.position));
			
			// Add roll
			seek.z = - _transform.InverseTransformDirection(Vector3.Cross(Vector3.up, _transform.up)).z; // Gain is inverted for some reason
			
			// Seek target
			_input(seek.normalized * direction, dT);
		}
	}
	public override IQAction Clone() {
		return (new QA_SeekRot(_input, _target, ref _transform, _approachThreshold, _stopThreshold, 
								_initLifetime, _next, _isBlocking, _lanes));
	}
}
