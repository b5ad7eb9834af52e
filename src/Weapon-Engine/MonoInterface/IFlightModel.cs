using UnityEngine;

public interface IFlightModel
{
    Vector3 Torque (Vector3 angVel, Transform t, InputRotate rotate, Vector3 maxRotRate, Vector3 rotSlew); 
    // thrust is inefficient from backwards and sideways
    Vector3 Thrust (InputThrust thrust, float maxThrust, float triScale); 
}
