/*
 * Builds an A* path once per context and stores it under PATH_CONTEXT_PREFIX plus the active
 * context, where the waypoint and completion nodes read it. Start and goal are the nearest visible
 * pathnode colliders within 10 units of the agent and of the target position fetched from
 * ActiveStringParameter. While a path is already stored the tick succeeds without searching again,
 * so a new search needs that key removed first.
 */
using Behave.Runtime;
using UnityEngine;


public class PathToTarget : AgentAction, IActionClass
{

	/// <summary>
	/// The waypoint and completion nodes build the same key from the literal "pathWithContext", so
	/// the two must stay in step.
	/// </summary>
	public const string PATH_CONTEXT_PREFIX = "pathWithContext";
	/// <summary>
	/// Search radius used by GetNearest. If no pathnode collider lies this close to a point, no
	/// path is built.
	/// </summary>
	private const float PATHNODE_OVERLAP_RADIUS = 10f;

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
        string context = PATH_CONTEXT_PREFIX + sender.ActiveContext;

        if (blackboard.Fetch(context) == null)
        {
            var _startPos = GetNearest(aiInterface.rb.gameObject.transform.position);	
            Vector3 _targetVector;
            blackboard.Fetch(sender.ActiveStringParameter, out _targetVector);
            var _targetPos = GetNearest(_targetVector);
		
            if(_startPos != null && _targetPos != null) {
                // The found colliders sit on child objects, so the Pathnode component is read from
                // each collider's parent.
                var _startPathNode = _startPos.transform.parent.gameObject.GetComponent<Pathnode>();
                var _targetPathNode = _targetPos.transform.parent.gameObject.GetComponent<Pathnode>();

                var _generatedPath = new AStarSearch(_startPathNode, _targetPathNode, false).GetPath();

                // A path of zero or one node counts as failure and nothing is stored, so the next
                // tick searches again.
                if(_generatedPath.Count > 1) {
                    blackboard.Put(context, _generatedPath);
                    return BehaveResult.Success;
                }
            }
		
            return BehaveResult.Failure;
        }
        return BehaveResult.Success;
	}
	
	public void Reset (Behave.Runtime.Tree sender)
	{
	}
	#endregion
	
	/// <summary>
	/// Returns the closest collider on the pathnode layers within the radius that has an
	/// unobstructed line from origin, or null when none qualifies. Example: hits at 4 and 7 units
	/// with the 4-unit one blocked return the 7-unit one.
	/// </summary>
	private Collider GetNearest(Vector3 origin) {
		Collider[] _hitPathnodesCols = Physics.OverlapSphere(origin, PATHNODE_OVERLAP_RADIUS, SUBGEN2.pathnodeCollisionLayers);
		Collider _nearestCol = null;
		float minDist = float.MaxValue;
		
		// looping through all the collisions found and finding the closest linecastable point
		foreach(Collider col in _hitPathnodesCols) {
			if(!Physics.Linecast(origin, col.gameObject.transform.position, SUBGEN2.collisionLayers)) {
				float dist = Vector3.Distance(origin, col.gameObject.transform.position);
				if(dist < minDist) {
					minDist = dist;
					_nearestCol = col;
				}
			}
		}
		
		return _nearestCol;
	}
}
