using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.ZedUtils;

using UnityEngine;
using Tree = Behave.Runtime.Tree;

/* Waits for X seconds. If the parameter given is some key in the blackboard,
 * the interval will be instead considered to be the value in that spot.
 */
public class Wait : AgentAction, IActionClass
{

    private const string WAIT_BEGIN = "_wait_begin";
	
	public Wait ()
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
        string key = sender.ActiveStringParameter + WAIT_BEGIN;
        float f;
        if(!blackboard.Fetch(key, out f)) {
            blackboard.Put(key, Time.time);
        }
		
		float interval = sender.ActiveFloatParameter;
		float tmp;
		if( blackboard.Fetch (sender.ActiveStringParameter, out tmp)) {
			interval = tmp;
		}
		
        blackboard.Fetch(key, out tmp);
        float ellapsed = Time.time - tmp;
		if( ellapsed >= interval ){
			blackboard.RemoveFloat ( key );
			return BehaveResult.Success;
		}
		
		return BehaveResult.Failure;
	}

	public void Reset (Tree sender)
	{
		
	}
	
}
