/*
 * Runs the same player check as the plain poll, but the second argument is parsed from
 * ActiveStringParameter and the third is fixed at 20. Parsing uses the invariant culture, so
 * "45.5" reads the same under any system locale; a non-numeric string throws.
 */
using UnityEngine;
using Behave.Runtime;
using System.Globalization;

public class PollPlayerCone : AgentAction, IActionClass {
	#region IActionClass implementation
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
		aiInterface.PollSeePlayer(sender.ActiveFloatParameter, float.Parse(sender.ActiveStringParameter, CultureInfo.InvariantCulture), 20f);
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
