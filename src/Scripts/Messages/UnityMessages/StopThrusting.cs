/*
 * Action that sets the agent's thrust to zero on every tick and always succeeds.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.Services.AI.Base;
using UnityEngine;
using Tree = Behave.Runtime.Tree;


public class StopThrusting : AgentAction, IActionClass
{

    public StopThrusting()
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

        // Zero is the same local-space vector form that the Thrust actions pass to SetThrustState,
        // here with no direction.
        aiInterface.SetThrustState (Vector3.zero);

        return BehaveResult.Success;
    }

    public void Reset(Tree sender)
    {

    }

}
