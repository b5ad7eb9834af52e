/*
 * Behaviour-tree action that switches the agent's primary fire on every tick and always succeeds;
 * Init and Reset do nothing.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.Services.AI.Base;
using UnityEngine;
using SelmeVio.ZedUtils;
using Tree = Behave.Runtime.Tree;

public class StartShooting : AgentAction, IActionClass
{

    public StartShooting()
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

        // Passes true, the counterpart of the false that StopShooting sends.
        aiInterface.Fire1State(true);

        return BehaveResult.Success;
    }

    public void Reset(Tree sender)
    {

    }

}
