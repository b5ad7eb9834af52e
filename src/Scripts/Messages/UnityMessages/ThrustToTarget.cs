/*
 * Steering action that thrusts toward the Vector3 stored under the string-parameter key, summing a
 * unit local direction to the target with inverse-square pushes away from obstacles the front
 * sensor finds within 15 units. A missing key steers toward the world origin.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.Services.AI.Base;
using UnityEngine;
using SelmeVio.ZedUtils;
using Tree = Behave.Runtime.Tree;

public class ThrustToTarget : AgentAction, IActionClass
{

	public ThrustToTarget ()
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
        Vector3 target;
        blackboard.Fetch (sender.ActiveStringParameter, out target);

        var results = aiInterface.PollProximitySensor(SensorDensity.FRONT, 15f);
        Vector3 obstThrust = Vector3.zero;

        for(int index = 0; index < results.Count; index ++ )
        {
            Vector3 segment = aiInterface.rb.transform.position - results[index].point;
            Vector3 pull = aiInterface.rb.transform.InverseTransformDirection(segment.normalized);
            // Each hit adds the parameter over squared distance, e.g. parameter 2 and a hit 2
            // units away add 0.5 away from it; a very close hit makes this term large enough to
            // outweigh the pull to the target.
            obstThrust += pull * (sender.ActiveFloatParameter / (segment.sqrMagnitude));
        }

        // The target direction is normalized before the push is added, so obstacle terms are
        // weighed against a fixed length of 1.
        aiInterface.SetThrustState (aiInterface.rb.transform.InverseTransformDirection ((target - aiInterface.rb.transform.position).normalized) + obstThrust);
		return BehaveResult.Success;
	}
	

	public void Reset (Tree sender)
	{
		
	}
	
}
