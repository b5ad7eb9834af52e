/*
 * Waits a random time, then succeeds once. ActiveStringParameter is "name" or "name,min". On the
 * first tick, the start time and a random duration between min (default 0) and
 * ActiveFloatParameter are stored under name-based keys. Each tick fails until that many seconds
 * have passed; then both keys are removed so the next run draws a new duration.
 */
using UnityEngine;
using Behave.Runtime;
using System.Globalization;


public class RandomWait : AgentAction, IActionClass
{
	private const string WAIT_BEGIN = "_wait_begin";
	private const string WAIT_TIME = "_wait_time";
	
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
		
		string[] args = sender.ActiveStringParameter.Split(',');
		string origInstance = args[0];
		// Example: "patrol,1.5" with float parameter 4 waits between 1.5 and 4 seconds, while
		// "patrol" alone waits between 0 and 4.
		float minValue = args.Length > 1 ? float.Parse(args[1],CultureInfo.InvariantCulture) : 0;
		
		string beginField = origInstance + WAIT_BEGIN;
		string randomWaitField = origInstance + WAIT_TIME;
		
		float button_press_time;
		if(!blackboard.Fetch(beginField, out button_press_time)) {
			blackboard.Put(beginField, Time.time);
		}
		
		float timeWait;
		if(!blackboard.Fetch(randomWaitField, out timeWait)) {
			blackboard.Put(randomWaitField, Random.Range(minValue, sender.ActiveFloatParameter));
		}
		
		// Fetching again after the puts makes both values valid, whether they were just created or
		// stored on an earlier tick.
		blackboard.Fetch(randomWaitField, out timeWait);
		blackboard.Fetch(beginField, out button_press_time);
		
		float deltaTime = Time.time - button_press_time;
		if(deltaTime >= timeWait) 
		{
			blackboard.RemoveFloat(beginField);
			blackboard.RemoveFloat(randomWaitField);
			return BehaveResult.Success;
		}
		return BehaveResult.Failure;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
}
