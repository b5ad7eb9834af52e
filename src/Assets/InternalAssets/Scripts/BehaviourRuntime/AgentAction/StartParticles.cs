/*
 * Finds a named object and sets its particle emission rate to the float parameter. It then starts
 * the portal loop and the shield shell if those components exist.
 */
using UnityEngine;
using Behave.Runtime;

public class StartParticles : AgentAction, IActionClass {

	public StartParticles() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {

		GameObject particleHolder = GO.Find(sender.ActiveStringParameter);
		// If no object is found, the work is skipped and the tick still succeeds.
		if(particleHolder != null) {
			ParticleSystem.EmissionModule emission = particleHolder.GetComponent<ParticleSystem>().emission;
			emission.rate = new ParticleSystem.MinMaxCurve(sender.ActiveFloatParameter);
			EnemyPortal portal = particleHolder.GetComponent<EnemyPortal>();
			if(portal != null) {
				portal.StartLoop();
			}
			EnemyShieldShell portalShell = particleHolder.GetComponentInChildren<EnemyShieldShell>();
			if(portalShell != null) {
				portalShell.ToggleShield(true);
			}
		}

		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
