using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Behave.Runtime;

public class ClearPath : AgentAction, IActionClass
{

    /// <summary>
    /// Allow this action to be forwarded
    /// </summary>
    /// Return TRUE to allow forwarding of this action, FALSE otherwise.
    /// <param name="sender"></param>

    public bool OnForward(Tree sender)
    {
        return (true);
    }


    /// <summary>
    /// Initialize the action to tick
    /// </summary>
    /// Use sender.ActiveParameter to access all action parameters
    /// <param name="sender"></param>
    public BehaveResult Init(Tree sender)
    {

        return (BehaveResult.Success);
    }

    /// <summary>
    /// Render the action.
    /// </summary>
    /// Interface to the agent, blackboard and signaler should be used to implement the action exec function.
    /// </summary>
    /// <returns></returns>
    /// <c>Success</c> if successfully executed. <c>Failure</c> if failed.<c>Running</c> if still to be executed.<c>Cancel</c> to send cancel signal to the tree.
    public BehaveResult Tick(Tree sender)
    {
        blackboard.Remove("pathWithContext" + sender.ActiveContext);
        blackboard.RemoveAny(sender.ActiveStringParameter);
        return (BehaveResult.Success);
    }

    /// <summary>
    /// Reset the action. 
    /// </summary>
    /// This is used in non-reentrant behaviors to clean up data
    /// <param name="sender"></param>
    public void Reset(Tree sender)
    {
    }

}
