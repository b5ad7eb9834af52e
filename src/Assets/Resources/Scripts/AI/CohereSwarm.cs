using System;
using System.Collections.Generic;
using UnityEngine;
using Behave.Runtime;

/// <summary>
/// Pulls the agent toward its living swarm mates by adding a steering vector to the current thrust.
/// It always succeeds, even when nothing changes.
/// </summary>
public class CohereSwarm : AgentAction, IActionClass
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
        // The fartherst we'll allow
        const float cutoffCohere = 20f;

        // The speed we want to travel to coherence
        float speed = sender.ActiveFloatParameter;

        // Our cohered vector
        Vector3 cohereVector = Vector3.zero;

        // If we've have a group of people
        List<IAIInterface> cohereList = new List<IAIInterface>();
        // Only mates strictly closer than 20 units take part, so a mate exactly 20 units away is
        // left out.
        foreach (IAIInterface member in aiInterface.swarm)
        {
            // Null and dead mates never count, either for the average or for the fallback below.
            if (member == null || member.isDead)
            {
                continue;
            }
            if (Vector3.Distance(member.transform.position, aiInterface.transform.position) < cutoffCohere)
            {
                cohereList.Add(member);
            }
        }

        // Try to run with the cohesion mates
        if (cohereList.Count > 0)
        {            
            // Add up their positions
            Vector3 avgPosition = Vector3.zero;
            foreach (IAIInterface cohereMate in cohereList)
            {
                // The result is the centroid of the nearby mates. Example: mates at (0,0,10) and
                // (0,0,20) average to (0,0,15).
                avgPosition += cohereMate.transform.position;
            }

            // Average it out
            avgPosition /= cohereList.Count;

            // Make that our cohesion vector
            cohereVector = avgPosition - aiInterface.transform.position;

            // Clamp it to some distance
            cohereVector = cohereVector.normalized * (cohereVector.magnitude / speed);
        }

        // Didn't find anyone close? just head to the closest swarm person, but not to literally them
        if (cohereVector.magnitude == 0f)
        {
            // float.MaxValue marks "no mate found". If it survives the loop, the vector stays zero
            // and no thrust is added.
            float nearestMateDistance = float.MaxValue;
            Vector3 closestCohere = Vector3.zero;
            // This fallback also runs when nearby mates exist but their centroid sits exactly on
            // this agent, because that vector is zero too.
            foreach (IAIInterface mate in aiInterface.swarm)
            {
                if (mate == null || mate.isDead)
                {
                    continue;
                }
                float mateDistance = Vector3.Distance(mate.transform.position, aiInterface.transform.position);
                if (mateDistance < nearestMateDistance)
                {
                    nearestMateDistance = mateDistance;
                    closestCohere = mate.transform.position;
                }
            }

            // Make that our cohesion vector
            if (nearestMateDistance < float.MaxValue)
            {
                // Dividing by speed below keeps the agent from steering onto the mate itself.
                // Example: a mate 30 units away with speed 10 gives a length of 3.
                cohereVector = closestCohere - aiInterface.transform.position;
            }

            // Clamp it to some distance
            cohereVector = cohereVector.normalized * (cohereVector.magnitude / speed);
        }

        // Apply the mix to the wander
        if (cohereVector.magnitude != 0f && !Single.IsNaN(cohereVector.x))
        {
            // cohereVector is a world-space direction and is turned into the agent's local frame
            // before being added to thrustState. The NaN check skips a zero-length vector divided
            // by a zero speed.
            aiInterface.SetThrustState(aiInterface.thrustState + aiInterface.transform.InverseTransformDirection(cohereVector));
        }        

        return BehaveResult.Success;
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
