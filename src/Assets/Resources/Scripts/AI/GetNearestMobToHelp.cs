using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Behave.Runtime;

public class GetNearestMobToHelp : AgentAction, IActionClass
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
        // Reset
        blackboard.RemoveAny(sender.ActiveStringParameter);

        // The agent that will get healed
        IAIInterface healAgent = null;

        // Start below zero so any missing health qualifies
        float mostNeedsHealing = -1;

        // Check for an overlap with the given radius
        Collider[] results = Physics.OverlapSphere(aiInterface.transform.position, sender.ActiveFloatParameter);

        // Check nearby mobs
        for (int i = 0; i < results.Length; i++)
        {
            // Found another rigidbody
            if (results[i].attachedRigidbody != null && 
				results[i].attachedRigidbody.tag == "Enemies" && 
				!results[i].attachedRigidbody.gameObject.name.ToLower().Contains("reactor") && 
				!results[i].attachedRigidbody.gameObject.name.ToLower().Contains("trap"))
            {
                // If it's worth healing
                IAIInterface checkForHealing = results[i].attachedRigidbody.gameObject.GetComponent<MobAgent>().aiInterface;
                if (checkForHealing != aiInterface && checkForHealing.maxHealth - checkForHealing.health > mostNeedsHealing && (checkForHealing.specialMesh == null || checkForHealing.specialMesh.gameObject.GetComponent<EnemyShieldShell>() == null))
                {
                    // See if there is a collider between them: no healing through walls!
                    // Raycast from rb consistently so over time it can actually spot
                    // Raycast at the pivot point specific to the enemy
                    if (!Physics.Linecast(aiInterface.rb.gameObject.transform.position, checkForHealing.transform.position, SUBGEN2.collisionLayers))
                    {
                        // Go for it
                        mostNeedsHealing = checkForHealing.maxHealth - checkForHealing.health;
                        healAgent = checkForHealing;
                    }
                }
            }
        }

        // Stash the mob position if we found an agent
        if(healAgent != null){
            blackboard.Put(sender.ActiveStringParameter, healAgent.transform.position - (healAgent.transform.forward * 5f));
        }

        // Success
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
