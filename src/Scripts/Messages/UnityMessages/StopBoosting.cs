/*
 * Action that switches the agent's boost off once, in Init, and succeeds; Tick does no further
 * work.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.Services.AI.Base;
using UnityEngine;
using Tree = Behave.Runtime.Tree;


public class StopBoosting : AgentAction, IActionClass
{

    public StopBoosting()
    {

    }

    public bool OnForward(Tree sender)
    {
        return true;
    }

    public BehaveResult Init(Tree sender)
    {
        aiInterface.BoostState (false);
        // With a non-empty string parameter, that key is stored as bool false in the blackboard's
        // bool map; an empty parameter skips the write.
        if (sender.ActiveStringParameter.Length > 0 )
        {
            blackboard.Put (sender.ActiveStringParameter, false);
        }
        return BehaveResult.Success;
    }

    public BehaveResult Tick(Tree sender)
    {

        return BehaveResult.Success;
    }

    public void Reset(Tree sender)
    {

    }

}
