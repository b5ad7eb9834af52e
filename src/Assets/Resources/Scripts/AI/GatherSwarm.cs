using System;
using System.Linq;
using UnityEngine;
using Behave.Runtime;

public class GatherSwarm : AgentAction, IActionClass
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
        // Check for an overlap with the given radius
        Collider[] results = Physics.OverlapSphere(aiInterface.transform.position, sender.ActiveFloatParameter);

        // Check our swarm
        for (int i = 0; i < results.Length; i++)
        {
            // Null
            if (results[i] == null)
            {
                continue;
            }

            // Found another rigidbody
            if (results[i].attachedRigidbody != null)
            {
                // No mob agent
                MobAgent swarmMobAgent = results[i].attachedRigidbody.gameObject.GetComponent<MobAgent>();
                if (swarmMobAgent == null)
                {
                    continue;
                }

                // Check legitimacy
                if (aiInterface == null || aiInterface.rb == null ||
                    results[i].attachedRigidbody.isKinematic || results[i].attachedRigidbody == aiInterface.rb)
                {
                    continue;
                }

                // Requirements for join
                bool hasSubname = !string.IsNullOrEmpty(sender.ActiveStringParameter) && sender.ActiveStringParameter.Trim().Length > 0;
                bool validName = hasSubname
                    ? results[i].attachedRigidbody.name.ToLower().Contains(sender.ActiveStringParameter.ToLower())
                    : results[i].attachedRigidbody.gameObject.tag == "Enemies";
                bool checkInSwarm = swarmMobAgent.aiInterface.swarm.Count == 0;

                // Passes the test 
                if (validName && checkInSwarm)
                {
                    // Swarm them
                    aiInterface.swarm.Add(swarmMobAgent.aiInterface);
                    swarmMobAgent.aiInterface.swarm.Add(aiInterface);
                }
            }
        }

        // Final check of double swarming
        // All the mutual swarms who ain't got myself are added
        foreach (IAIInterface whosSwarming in aiInterface.swarm)
        {
            foreach (IAIInterface whoAmISwarming in aiInterface.swarm)
            {
                if (whosSwarming != whoAmISwarming)
                {
                    if (!whosSwarming.swarm.Contains(whoAmISwarming))
                    {
                        whosSwarming.swarm.Add(whoAmISwarming);
                    }
                    if (!whoAmISwarming.swarm.Contains(whosSwarming))
                    {
                        whoAmISwarming.swarm.Add(whosSwarming);
                    }
                }
            }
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
