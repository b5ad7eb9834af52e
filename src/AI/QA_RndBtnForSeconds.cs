/*
 * Runs as a long-lived action that, once enough time has passed, rolls each Update. On success it
 * inserts a timed button action just ahead of itself in its parent queue. Both timers start high,
 * so the very first Update can already roll. InsertAction is the hook that subclasses override to
 * change what gets inserted.
 */
using UnityEngine;
using System.Collections;

using Fusion;

public class QA_RndBtnForSeconds : QAction {
	protected button _startBtn;
	protected button _endBtn;
	protected float _minActionDuration { get; private set; }
	protected float _maxActionDuration { get; private set; }
	protected float _chance;
	protected float _freq;
	protected float _wait;
	protected float _actionDuration;
	protected float _timeSinceDone = 999f;
	protected float _timeSinceRnd = 999f;


	public QA_RndBtnForSeconds(button startBtn, button endBtn, float chance, float freq, float wait, float minActionDuration, float maxActionDuration,
								float duration = 0, IQAction next = null, bool blocking = false, int myLanes = 1) 
							: base(duration, next, blocking, myLanes) {
		_startBtn = startBtn;
		_endBtn = endBtn;
		_chance = chance;
		_freq = freq;
		_wait = wait;
		_maxActionDuration = maxActionDuration;
		_minActionDuration = minActionDuration;
	}

	public override void Update(float dT) {
		base.Update(dT);
		// A roll needs wait plus the minimum duration since the last insertion, and freq since the
		// last successful roll. Both clocks reset only on success, so a failed roll is tried again
		// next Update. With wait 2, min 0.5 and freq 0.5, successes are at least 2.5 s apart. A
		// duration drawn near the maximum can still be running when the next one is inserted.
		if(_timeSinceDone > (_wait + _minActionDuration) && _timeSinceRnd > _freq) {
			Rnd();
		}
		_timeSinceDone += dT;
		_timeSinceRnd += dT;
	}

	private void Rnd() {
		if(Random.Range(0f,1f) < _chance) {
			Do();
			_timeSinceRnd = 0;
		}
	}

	private void Do() {
		// Needs a parent queue set through SetQueue. The duration is drawn fresh within [min,
		// max], and the new action sits in front of this one, so the queue runs it first on the
		// next pass.
		_actionDuration = Random.Range(_minActionDuration, _maxActionDuration);
		_parent.InsertAhead(this, InsertAction(_actionDuration));
		_timeSinceDone = 0;
	}

	// May be overridden to specify different action. This is coupled with the IQ Queue
	protected virtual IQAction InsertAction(float duration) {
		return (new QA_BtnForSeconds(_startBtn, _endBtn, duration, null, _isBlocking, _lanes));
	}
}
