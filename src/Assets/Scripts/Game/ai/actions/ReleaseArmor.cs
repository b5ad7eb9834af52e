/*
 * Knocks armor loose around the agent. Every kinematic rigidbody within ActiveFloatParameter units
 * whose name contains "armor", other than the agent's own, becomes dynamic. It gets an explosion
 * push of 100 from the agent's position with radius 30, and team damage is turned on for its hull
 * view.
 */
using UnityEngine;
using Behave.Runtime;

public class ReleaseArmor : AgentAction, IActionClass {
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
 		Collider[] colliders = Physics.OverlapSphere(aiInterface.transform.position, sender.ActiveFloatParameter);
		   
		foreach(Collider col in colliders) {
			// Requiring isKinematic skips pieces already released, so later ticks do not push them
			// again. The name match ignores case through ToLower.
			if(col.attachedRigidbody != null && col.attachedRigidbody.isKinematic && col.attachedRigidbody != aiInterface.rb &&
				col.attachedRigidbody.name.ToLower().Contains("armor")) {

				col.attachedRigidbody.isKinematic = false;
				col.attachedRigidbody.AddExplosionForce(100, aiInterface.transform.position, 30);
                col.attachedRigidbody.gameObject.GetComponentInChildren<ModuleHull_View>().teamDamage = true;
			}
		}
		
		return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
}
