/*
 * Presses a button when the action starts or resumes and releases it when the action is paused or
 * ends, so a timed action holds the button for its duration.
 */
using UnityEngine;

using Fusion;

public class QA_BtnForSeconds : QAction {
	protected button _startBtn;
	protected button _endBtn;

	public QA_BtnForSeconds(button start, button end, float duration = 0, 
							IQAction next = null, bool blocking = false, int myLanes = 1) 
						: base(duration, next, blocking, myLanes) {
		_startBtn = start;
		_endBtn = end;
	}

	protected override void OnPause() {
		// When reached from OnEnd, this call marks the action paused. When reached through Pause,
		// the flag is already set and the call does nothing.
		Pause();
		_endBtn(0.0f);
	}

	protected override void OnResume() {
		Resume();
		_startBtn(0.0f);
	}

	public override IQAction Clone() {
		return (new QA_BtnForSeconds(_startBtn, _endBtn, _initLifetime, _next, _isBlocking, _lanes));
	}
}
