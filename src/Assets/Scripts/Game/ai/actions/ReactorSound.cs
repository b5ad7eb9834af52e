/*
 * Starts the reactor death sounds once, then sets the agent's reactor spin rate each tick to a
 * blackboard value divided by the float parameter.
 */
using Behave.Runtime;

public class ReactorSound : AgentAction, IActionClass {

	/// <summary>
	/// A per-instance guard, so repeated Init calls start the sounds only the first time.
	/// </summary>
	private bool soundStarted = false;

	#region IActionClass implementation
	public bool OnForward (Behave.Runtime.Tree sender)
	{
		return true;
	}
	
	public BehaveResult Init (Behave.Runtime.Tree sender)
	{
		if(!soundStarted) {
			soundStarted	 = true;
			aiInterface.StartReactorDeathSounds();
		}
		
		return BehaveResult.Success;
	}
	
	public BehaveResult Tick (Behave.Runtime.Tree sender)
	{
		float normalizedHealth;
		blackboard.Fetch(sender.ActiveStringParameter,	 out normalizedHealth);
		
		// Example: a stored value of 0.5 with parameter 2 gives a spin rate of 0.25.
		aiInterface.reactorSpinRate = normalizedHealth / sender.ActiveFloatParameter;
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
