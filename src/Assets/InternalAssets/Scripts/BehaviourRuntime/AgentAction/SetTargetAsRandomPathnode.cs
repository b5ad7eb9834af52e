/*
 * Picks one random path node within the float-parameter radius. It stores the node's position on
 * the blackboard only if the agent has a clear line to it, and otherwise the tick fails.
 */
using UnityEngine;
using Behave.Runtime;

public class SetTargetAsRandomPathnode : AgentAction, IActionClass {

	public SetTargetAsRandomPathnode() { }
	/// <summary>
	/// A static buffer shared by every instance, so each query reuses it instead of allocating.
	/// </summary>
	private static Collider[] _tempNodes = new Collider[100000];
	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {
        
		int _length = Physics.OverlapSphereNonAlloc(aiInterface.transform.position, sender.ActiveFloatParameter, 
    							_tempNodes, (int)SUBGEN2.pathnodeCollisionLayers);

		if(_length > 0)
		{
			Collider pathnode = _tempNodes[Random.Range(0, _length)];
			if(!Physics.Linecast(aiInterface.transform.position, pathnode.transform.position, (int)SUBGEN2.collisionLayers)) {
				blackboard.Put(sender.ActiveStringParameter, pathnode.transform.position);
				return BehaveResult.Success;
			}
		}
		return BehaveResult.Failure;
	}

	public void Reset(Tree sender) { }
}
