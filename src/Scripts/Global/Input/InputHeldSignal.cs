/// <summary>
/// Turns an action's polled state into either a click signal or a hold signal. Each Update asks the
/// delegate for the action's state. A press starts a timer; releasing before the threshold
/// dispatches a click, and reaching it dispatches hold STARTED. When hold is true, later updates
/// also send hold ON while the action is held and hold ENDED on release.
/// </summary>
public class HeldInput
{
	public delegate InputState dGetInput(int actionId);

	private float _current;

	private dGetInput _getInput;

	private int _actionId;

	private InputSignal _onClick;

	private InputSignal _onHold;

	private bool _hold;

	private float _time = 0.15f;

	private InputState _state = InputState.OFF;

	public HeldInput(InputSignal onClick, InputSignal onHold, dGetInput input, int actionId, float threshold, bool hold = false)
	{
		_getInput = input;
		_onClick = onClick;
		_onHold = onHold;
		_actionId = actionId;
		_hold = hold;
		_time = threshold;
	}

	public void Reset()
	{
		_state = InputState.OFF;
	}

	public void Update(float dT)
	{
		InputState inputState = _getInput(_actionId);
		if (_state == InputState.OFF)
		{
			if (inputState == InputState.STARTED)
			{
				_state = InputState.STARTED;
			}
		}
		else if (_state == InputState.STARTED)
		{
			// Time builds up only in the STARTED state, from the update after the press was seen.
			// For example, with a threshold of 0.15 and a dT of 0.1, the total reaches 0.2 on the
			// second update, which fires the hold.
			_current += dT;
			if (inputState == InputState.ENDED || inputState == InputState.OFF)
			{
				_state = InputState.OFF;
				_onClick.Dispatch(new InputEvent { state = InputState.STARTED, dT = dT });
				_current = 0f;
			}
			else if (_current >= _time)
			{
				_state = InputState.ON;
				_onHold.Dispatch(new InputEvent { state = InputState.STARTED, dT = dT });
				_current = 0f;
			}
		}
		else if (_state == InputState.ON)
		{
			if (inputState == InputState.ENDED || inputState == InputState.OFF)
			{
				_state = InputState.OFF;
				if (_hold)
				{
					_onHold.Dispatch(new InputEvent { state = InputState.ENDED, dT = dT });
				}
			}
			else if (inputState == InputState.ON && _hold)
			{
				_onHold.Dispatch(new InputEvent { state = InputState.ON, dT = dT });
			}
		}
	}
}
