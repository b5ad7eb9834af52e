using System;
using System.Linq;
using UnityEngine;
using Behave.Runtime;

public class CheckNearbyMobsLessThan : AgentAction, IActionClass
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
        // Grab the string parameters
        String[] parms = sender.ActiveStringParameter.Split(',');
        String nameToCheck = parms[0];
        int amount = int.Parse(parms[1]);

        // We have no mobs to check
        int nameCounter = 0;

        // Check for an overlap with the given radius
        Collider[] results = Physics.OverlapSphere(aiInterface.transform.position, sender.ActiveFloatParameter);

        // Go through the colliders
        for (int i = 0; i < results.Length; i++)
        {
            // I have a rigid body...
            if (results[i].attachedRigidbody != null)
            {
                // I have the right name...
                if (results[i].attachedRigidbody.name.ToLower().Contains(nameToCheck.ToLower()))
                {
                    // We have another instance, count it
                    nameCounter++;

                    // Too many mobs
                    if (nameCounter >= amount)
                    {
                        return (BehaveResult.Failure);
                    }
                }
            }
        }

        // Too few mobs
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
