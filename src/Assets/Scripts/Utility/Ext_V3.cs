/*
 * Mul and Div work per axis, e.g. (1,2,3).Mul((2,0,-1)) is (2,0,-3), and a zero component in Div's
 * divisor gives infinity or NaN on that axis.
 */
using UnityEngine;

// Component-wise Vector3 helpers.
public static class Ext_V3
{
    public static Vector3 Mul(this Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public static Vector3 Div(this Vector3 a, Vector3 b)
    {
        return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public static Vector3 SmoothDampAngle(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
    {
        return SmoothDampAngle(current, target, ref velocity, smoothTime, Mathf.Infinity, Time.deltaTime);
    }

    /// <summary>
    /// Each axis goes through Mathf.SmoothDampAngle, so 350 toward 10 moves forward through 360,
    /// and velocity's components are updated in place for the next call.
    /// </summary>
    public static Vector3 SmoothDampAngle(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime, float maxSpeed, float deltaTime)
    {
        return new Vector3(
            Mathf.SmoothDampAngle(current.x, target.x, ref velocity.x, smoothTime, maxSpeed, deltaTime),
            Mathf.SmoothDampAngle(current.y, target.y, ref velocity.y, smoothTime, maxSpeed, deltaTime),
            Mathf.SmoothDampAngle(current.z, target.z, ref velocity.z, smoothTime, maxSpeed, deltaTime));
    }
}
