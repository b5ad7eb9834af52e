/*
 * Steering action that sets the agent's thrust to a unit vector pointing away from the blackboard
 * target, plus repulsion from obstacles the rear proximity sensor finds within 15 units. Both
 * parts are put into the body's local space before being summed and passed to SetThrustState, and
 * the action always succeeds.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.Services.AI.Base;
using UnityEngine;
using SelmeVio.ZedUtils;
using Tree = Behave.Runtime.Tree;

public class ThrustAwayFromTarget : AgentAction, IActionClass
{

    public ThrustAwayFromTarget()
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
        blackboard.Fetch(sender.ActiveStringParameter, out target);

        // Direction from target to agent, normalized and then made local; when agent and target
        // coincide it is zero.
        Vector3 thrust = aiInterface.rb.transform.InverseTransformDirection((aiInterface.rb.transform.position - target).normalized);

        var results = aiInterface.PollProximitySensor(SensorDensity.BACK, 15f);
        Vector3 obstThrust = Vector3.zero;

        foreach (RaycastHit hit in results)
        {
            Vector3 segment = aiInterface.rb.transform.position - hit.point;
            Vector3 pull = aiInterface.rb.transform.InverseTransformDirection(segment.normalized);
            // Each hit pushes away from its contact point with strength parameter over squared
            // distance; e.g. parameter 4 and a hit 2 units away add a push of length 1, and at 1
            // unit a push of 4.
            obstThrust += pull * (sender.ActiveFloatParameter / segment.sqrMagnitude);
        }

        aiInterface.SetThrustState(thrust + obstThrust);
        return BehaveResult.Success;
    }

    public void Reset(Tree sender)
    {

    }

}
