/*
 * Action that marks the agent dead on its first tick and succeeds; SwarmDead then no longer counts
 * it among living members.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using UnityEngine;
using SelmeVio.ZedUtils;
using Tree = Behave.Runtime.Tree;

public class Suicide : AgentAction, IActionClass
{
	
	public Suicide ()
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

        aiInterface.isDead = true;

        return BehaveResult.Success;
        
    }

    public void Reset(Tree sender)
    {
    }
}
