/*
 * Action that switches the agent's primary fire off on every tick and always succeeds, undoing
 * StartShooting.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.Services.AI.Base;
using UnityEngine;
using SelmeVio.ZedUtils;
using Tree = Behave.Runtime.Tree;

public class StopShooting : AgentAction, IActionClass
{

    public StopShooting()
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

        // The change happens in Tick, not Init, so it takes effect on the first tick of this node.
        aiInterface.Fire1State(false);

        return BehaveResult.Success;
    }

    public void Reset(Tree sender)
    {

    }

}
