/*
 * Extends the random button action so that each inserted action also sends a direction to an input
 * delegate while the button is held. The timing and odds come from the base class. Only the action
 * built in InsertAction changes, and it draws a fresh direction for each insertion.
 */
using UnityEngine;

using Fusion;

public class QA_RndBtnAndInputForSeconds : QA_RndBtnForSeconds {

	protected input _input;
	protected Vector3 _maxVector;
	protected Vector3 _minVector;

	public QA_RndBtnAndInputForSeconds (input i, Vector3 maxVector, Vector3 minVector, button startBtn, button endBtn, 
										float chance, float freq, float wait, float minActionDuration, float maxActionDuration, 
										float duration, IQAction next = null, bool blocking = false, int myLanes = 1) 
									: base(startBtn, endBtn, chance, freq, wait, minActionDuration, maxActionDuration,
											duration, next, blocking, myLanes)
	{
		_input = i;
		_maxVector = maxVector;
		_minVector = minVector;
	}

	protected override IQAction InsertAction(float duration) {
		// Each axis is drawn separately between its min and max. For example, min (-1,0,0) and max
		// (1,0,1) can give (0.4,0,0.9). QA_BtnAndInputForSeconds then normalizes it, so only the
		// direction matters.
		Vector3 dir = new Vector3(Random.Range(_minVector.x, _maxVector.x), 
								  Random.Range(_minVector.y, _maxVector.y),
								  Random.Range(_minVector.z, _maxVector.z));
		return (new QA_BtnAndInputForSeconds(_input, _startBtn, _endBtn, dir, duration, null, _isBlocking, _lanes));
	}
}
