using UnityEngine;

using Behave.Runtime;
using SelmeVio.Services.AI;
using Tree = Behave.Runtime.Tree;

/*
 *  Extracts information from the target of the last sensor hit, and places it
 * into a blackboard parameter of its own.
 */
public class WallTargetToTarget : AgentAction, IActionClass
{

	public WallTargetToTarget ()
	{

	}

    public bool OnForward(Tree sender)
    {
        return true;
    }

    public BehaveResult Init(Tree sender)
    {
        return BehaveResult.Success;
    }

    public BehaveResult Tick(Tree sender)
    {
        string[] Args = sender.ActiveStringParameter.Split(',');
        string wallKey = Args[0];
        string targetKey = Args[1];
        RaycastHit hit = (RaycastHit)blackboard.Fetch(wallKey);
        blackboard.Put(targetKey, hit.point);
        return BehaveResult.Success;
    }

    public void Reset(Tree sender)
    {
        
    }
}
