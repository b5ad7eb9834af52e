/*
 * Picks a random path node within the float-parameter radius whose line to the player position is
 * blocked on the collision layers. It stores that node's position on the blackboard and succeeds,
 * and otherwise fails.
 */
using UnityEngine;
using Behave.Runtime;

public class SetTargetAsRandomCover : AgentAction, IActionClass {

	public SetTargetAsRandomCover() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {
		Collider[] pathnodes = Physics.OverlapSphere(aiInterface.transform.position, sender.ActiveFloatParameter, (int)SUBGEN2.pathnodeCollisionLayers);
		if(pathnodes.Length > 0) {
			Collider pathnode = null;
			// Makes as many random picks as there are nodes, so a node can come up twice and a
			// valid one can go untried.
			for(int i = pathnodes.Length - 1; i >= 0; i--) {
				pathnode = pathnodes[Random.Range(0, pathnodes.Length)];
				if(Physics.Linecast(aiInterface.playerPos, pathnode.transform.position, (int)SUBGEN2.collisionLayers)) {
					blackboard.Put(sender.ActiveStringParameter, pathnode.transform.position);
					return BehaveResult.Success;
				}
			}
		}
		return BehaveResult.Failure;
	}

	public void Reset(Tree sender) { }
}
