/*
 * Computes per-step engine outputs for a controlled body. Torque moves the body's local angular
 * velocity toward input times max rate and returns the result in world space. Thrust clamps the
 * input vector to unit length, optionally lets any excess length through scaled by triScale, then
 * scales by max thrust and the step time.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlightModel : IFlightModel {
    private Text TESTTEXT;

    #region Instance

    public FlightModel()
    {
    }

    public Vector3 Torque(Vector3 angVel, Transform t, InputRotate rotate, Vector3 maxRotRate, Vector3 rotSlew)
    {
        Vector3 rot = new Vector3(rotate.pitch, rotate.yaw, rotate.roll);

        Vector3 localAngVel = t.InverseTransformDirection(angVel);

        Vector3 tempAngVel = new Vector3();

        // Lerp clamps its fraction to 0..1, so once slew times dT reaches 1 an axis jumps straight
        // to its target rate instead of easing toward it.
        tempAngVel.x = Mathf.Lerp(localAngVel.x, rot.x * maxRotRate.x, rotSlew.x * rotate.dT);
        tempAngVel.y = Mathf.Lerp(localAngVel.y, rot.y * maxRotRate.y, rotSlew.y * rotate.dT);
        tempAngVel.z = Mathf.Lerp(localAngVel.z, rot.z * maxRotRate.z, rotSlew.z * rotate.dT);

        return t.TransformDirection(tempAngVel);
    }

    public Vector3 Thrust(InputThrust thrust, float maxThrust, float triScale)
    {
        Vector3 base3 = new Vector3(thrust.x, thrust.y, thrust.z);
        Vector3 temp3 = Vector3.ClampMagnitude(base3, 1);        // make sure force isn't scaled above 1

        // With triScale at 0 or below, any input longer than 1 is simply capped. Example: input
        // (0,0,1.1) with triScale 2 gives an excess of 0.1, which becomes 0.2, so the unit vector
        // is scaled to length 1.2.
        if (triScale > 0)
        {
            // move range over (so 1.1 becomes 0.1), scale it, then move over again
            float multiThrust = base3.magnitude - 1;

            if (multiThrust > 0)
            {
                multiThrust *= triScale;

                temp3 *= multiThrust + 1;
            }
        }

        return temp3 * maxThrust * thrust.dT;
    }

    #endregion
}
