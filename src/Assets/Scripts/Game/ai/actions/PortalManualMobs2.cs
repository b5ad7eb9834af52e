/*
 * Finds the scene object named by ActiveStringParameter, takes its Room, and sets the emission
 * rate of each spawner's particle system in manualMobs2 to the float parameter.
 */
using UnityEngine;
using Behave.Runtime;

public class PortalManualMobs2 : AgentAction, IActionClass {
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
		Room r = GO.Find(sender.ActiveStringParameter).GetComponent<Room>();
		foreach(MobSpawner spawner in r.manualMobs2) {
			// The emission module is a struct that forwards to its particle system, so setting
			// rate on this copy still changes the spawner.
			var em =	 spawner.GetComponent<ParticleSystem>().emission;
			em.rate = (ParticleSystem.MinMaxCurve)sender.ActiveFloatParameter;
		}
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
