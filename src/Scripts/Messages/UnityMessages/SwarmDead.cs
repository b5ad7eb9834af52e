/*
 * Condition that counts the living members of the agent's swarm and succeeds when fewer remain
 * than the float parameter.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.ZedUtils;

using UnityEngine;
using Tree = Behave.Runtime.Tree;

public class SwarmDead : AgentAction, IActionClass
{

	public SwarmDead ()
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

		// Null entries and dead members are skipped; e.g. with parameter 2, one living member
		// passes and two fail. An empty swarm succeeds unless the parameter is 0 or less.
		int numAlive = 0;
		foreach( IAIInterface I in aiInterface.swarm)
			if( I != null && !I.isDead)
				numAlive++;
		
		if(numAlive < sender.ActiveFloatParameter)
			return BehaveResult.Success;

        return BehaveResult.Failure;
    }

    public void Reset(Tree sender)
    {
        
    }

}
