/*
 * Checks the target each Update and, when it lies within the distance and angle limits, inserts a
 * copy of the given action in front of itself, optionally followed by a blocking pause. A limit of
 * zero or less switches that check off. With no target, nothing happens.
 */
using UnityEngine;

using Fusion;

public class QA_ActionOnAngleDistance : QAction {
	protected IQAction _action;
	protected Transform _transform;
	protected float _angleMax;
	protected float _distanceMax;
	protected float _pauseTime;
	protected dAITarget _target;

	public QA_ActionOnAngleDistance(IQAction qa, dAITarget target, ref Transform transform, float angleMax = -1, float distanceMax = -1, 
									float pauseTime = -1, float duration = -1, IQAction next = null, bool blocking = false, int myLanes = 1) 
							: base(duration, next, blocking, myLanes) {
		_action = qa;
		_angleMax = angleMax;
		_distanceMax = distanceMax;
		_pauseTime = pauseTime;
		_target = target;
		_transform = transform;
	}

	public override void Update(float dT) {
		base.Update(dT);
		if(_target().HasValue) {
			Detect(_target().Value);
		}
	}

	protected void Detect(Vector3 target) {
		bool flag = true;

		if(_distanceMax > 0) {
			flag &= (Vector3.Distance(target, _transform.position) < _distanceMax);
		}

		if(_angleMax > 0) {
			flag &= (Vector3.Angle(_transform.forward, target - _transform.position) < _angleMax);
		}

		// Both inserts land just ahead of this action, and the second pushes the first further
		// forward, so the copy runs first and then the pause. The blocking pause holds this
		// detector until it ends. Without a pause, a non-blocking copy is inserted again every
		// Update the target stays in range.
		if(flag) {
			InsertAhead(_action.Clone());
			if(_pauseTime > 0) {
				InsertAhead(new QA_PauseForSeconds(_pauseTime));
			}
		}
	}
}
