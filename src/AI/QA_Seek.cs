/*
 * Base for steering actions. Each Update it asks a target delegate for a position and, when one
 * comes back, passes it to Seek, which does nothing here. With the default duration of -1 the
 * action is untimed and never finishes by itself.
 */
using UnityEngine;

using Fusion;

public class QA_Seek : QAction {
	protected input _input;
	protected dAITarget _target;
	protected Transform _transform;
	protected float _approachThreshold;
	protected float _stopThreshold;

	public QA_Seek(input i, dAITarget target, ref Transform transform, float approachThreshold, float stopThreshold, 
					float duration = -1, IQAction next = null, bool blocking = false, int myLanes = 1) 
				: base(duration, next, blocking, myLanes) {
		_input = i;
		_target = target;
		// The field keeps the Transform held by the caller's variable at construction; the ref
		// does not link the field to that variable.
		_transform = transform;
		_approachThreshold = approachThreshold;
		_stopThreshold = stopThreshold;
	}

	public override void Update(float dT) {
		base.Update(dT);
		if(_target().HasValue) {
			Seek(_target().Value, dT);
		}
	}

	protected virtual void Seek(Vector3 target, float dT) { }
}
