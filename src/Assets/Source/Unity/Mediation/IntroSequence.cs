/*
 * Steps through an intro one press at a time. Each use press invokes the next event in the regular
 * list, or in the alternate list when _useFulcrum is set and all logs are found. Past the last
 * stage it fires the end event and tries to skip to the next level, which only happens when
 * skipping is allowed.
 */
using UnityEngine;
using UnityEngine.Events;

public class IntroSequence : strange.extensions.mediation.impl.View
{
	[SerializeField] bool _useFulcrum;
	[SerializeField] bool _allowSkip = true;
	[SerializeField] UnityEvent _onStart;

	[Header("Regular")]
	[SerializeField] UnityEvent[] _stages;
	[Header("Fulcrum")]
	[SerializeField] UnityEvent[] _fulcrumStages;
	[Header("On End")]
	[SerializeField] UnityEvent _onEnd;

	int stage = 0;

	[Inject (PlayerID.ONE)]
	public IInputReader _input{set{value.onUse.AddListener(Next);value.onQEquip.AddListener(Skip);}}
	[Inject]
	public NextLevelSignal _nextLevel{get;set;}
	[Inject]
	public ITextLogMgr _logMgr{get;set;}

	bool fulcrum
	{
		get { return _logMgr.allLogsFound; }
	}
	
	protected override void Start()
	{
		base.Start();
		_onStart.Invoke();
	}

	void Next(InputEvent evt)
	{
		if(evt.state == InputState.STARTED)
		{
			// Checked on every press, so finding all logs mid-sequence switches lists at the
			// current index.
			if(_useFulcrum && fulcrum)
			{
				if(stage < _fulcrumStages.Length)
					_fulcrumStages[stage].Invoke();
				else
				{
					_onEnd.Invoke ();
					Skip(evt);
				}
			}
			else
			{
				if(stage < _stages.Length)
					_stages[stage].Invoke();
				else
				{
					_onEnd.Invoke ();
					Skip(evt);
				}
			}
			// Example with three stages: presses 1 to 3 invoke stages 0 to 2, and the end branch
			// runs on every press after that.
			stage++;
		}
	}

	void Skip(InputEvent evt)
	{
		if(_allowSkip && evt.state == InputState.STARTED)
			_nextLevel.Dispatch();
	}

	public void EnableSkip()
	{
		_allowSkip = true;
	}

	public void Next()
	{
		// Lets scripts or events advance as if use were pressed.
		Next(new InputEvent{state = InputState.STARTED});
	}
}
