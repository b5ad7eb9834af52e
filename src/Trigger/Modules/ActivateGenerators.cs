/*
 * Behave tree action that walks a list of generator objects stored on the blackboard under the
 * node's string parameter. For each one still alive, it shows or hides the hull renderer and makes
 * the generator vulnerable, then reports success.
 */
using UnityEngine;
using System.Collections.Generic;

using Fusion;
using Behave.Runtime;
using Tree = Behave.Runtime.Tree;

public class ActivateGenerators : AgentAction, IActionClass {

	public bool OnForward(Tree sender) {
		return(true);
	}

	public BehaveResult Init(Tree sender) {
		return (BehaveResult.Success);
	}
	
	public BehaveResult Tick(Tree sender) {
		// The blackboard entry must hold a List<IAIInterface>; the cast fails on any other type.
		List<IAIInterface> gens = (List<IAIInterface>)blackboard.Fetch(sender.ActiveStringParameter);
		foreach(IAIInterface g in gens) {
			if(g != null && !g.isDead) {
				// The hull is shown only when the float parameter is exactly 1; any other value
				// hides it.
				g.hullMesh.GetComponent<Renderer>().enabled = (sender.ActiveFloatParameter == 1f);
				g.invincible = false;
			}
		}
		return (BehaveResult.Success);
	}

	public void Reset(Tree sender) {}
}
