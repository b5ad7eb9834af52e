/*
 * Steering action that thrusts along the agent's local forward while pushing away from obstacles
 * the front proximity sensor finds within 15 units, then always succeeds.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.Services.AI.Base;
using UnityEngine;
using SelmeVio.ZedUtils;
using Tree = Behave.Runtime.Tree;

public class ThrustForward : AgentAction, IActionClass
{

    public ThrustForward()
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
        var results = aiInterface.PollProximitySensor(SensorDensity.FRONT, 15f);

        Vector3 thrust = Vector3.zero;

        foreach (RaycastHit hit in results)
        {
            Vector3 segment = aiInterface.rb.transform.position - hit.point;
            Vector3 pull = aiInterface.rb.transform.InverseTransformDirection(segment.normalized);
            // Inverse-square push: the float parameter over squared distance, e.g. parameter 9
            // with a hit 3 units straight ahead gives a backward push of 1, cancelling the forward
            // unit.
            thrust += pull * (sender.ActiveFloatParameter / (segment.sqrMagnitude));
        }

        // Vector3.forward matches the local-space vectors that the other Thrust actions build
        // before calling SetThrustState.
        aiInterface.SetThrustState(Vector3.forward + thrust);
        return BehaveResult.Success;
    }


    public void Reset(Tree sender)
    {

    }

}
