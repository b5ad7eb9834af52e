/*
 * Holds a button for the action's duration, like its base, and also sends a fixed unit direction
 * to an input delegate every Update.
 */
using UnityEngine;

using Fusion;

public class QA_BtnAndInputForSeconds : QA_BtnForSeconds {
	private input _input;
	private Vector3 _direction;

	public QA_BtnAndInputForSeconds(input i, button startBoost, button endBoost, Vector3 direction,
								float duration = 1, IQAction next = null, bool blocking = false, int myLanes = 1) 
							: base(startBoost, endBoost, duration, next, blocking, myLanes) {
		_input = i;
		// Only the direction is kept; for example, (3,0,4) becomes (0.6,0,0.8).
		_direction = direction.normalized;
	}

	public override void Update(float dT) {
		base.Update(dT);
		_input(_direction, dT);
	}

	public override IQAction Clone() {
		return (new QA_BtnAndInputForSeconds(_input, _startBtn, _endBtn, _direction, _initLifetime, _next, _isBlocking, _lanes));
	}
}
