/*
 * Alternates a blackboard flag between true and false every ActiveFloatParameter seconds, and
 * returns the flag as the tick result. The flag and its last-toggle time are stored under keys
 * built from ActiveStringParameter plus a suffix, so nodes with different string parameters keep
 * separate timers.
 */
using UnityEngine;
using Behave.Runtime;

public class IntervalSwitch : AgentAction, IActionClass {

	private const string INTERVAL_SWITCH = "_interval_switch";
	private const string INTERVAL_SWITCH_TIME = "_interval_switch_time";
	
	public bool OnForward (Behave.Runtime.Tree sender)
	{
		return true;
	}
	
	public BehaveResult Init (Behave.Runtime.Tree sender)
	{
		return BehaveResult.Success;
	}
	
	public BehaveResult Tick (Behave.Runtime.Tree sender)
	{
		
		// A float parameter of -1 skips the timer entirely and succeeds without touching the
		// blackboard.
		if (sender.ActiveFloatParameter == -1)
		{
			return BehaveResult.Success;
		}
		
		string intervalSwitchField = sender.ActiveStringParameter + INTERVAL_SWITCH;
		string intervalSwitchTimeField = sender.ActiveStringParameter + INTERVAL_SWITCH_TIME;
		
		bool val;
		// On the first tick for this key the flag starts true and the time is stamped. Example:
		// interval 2, started at t=10; the tick at t=11 succeeds, and at t=12 the flag flips to
		// false and the clock restarts.
		if(!blackboard.Fetch(intervalSwitchField, out val))
		{
			blackboard.Put(intervalSwitchField, true);
			blackboard.Put(intervalSwitchTimeField, Time.time);
		}
		
		float button_press_time;
		blackboard.Fetch(intervalSwitchTimeField, out button_press_time);
		float deltaTime = Time.time - button_press_time;
		if(deltaTime >= sender.ActiveFloatParameter) 
		{
			blackboard.Fetch(intervalSwitchField, out val);
			blackboard.Put(intervalSwitchField, !val);
			blackboard.Put(intervalSwitchTimeField, Time.time);
		}
		
		blackboard.Fetch(intervalSwitchField, out val);
		if(val)
		{
			return BehaveResult.Success;
		}
		
		return BehaveResult.Failure;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
}
