using System.Collections.Generic;
using UnityEngine;

// Cubic Hermite curve from p0 (tangent t0) to p1 (tangent t1), sampled into segments + 1 points, ends included.
public class CubicHermiteCurve
{
    public List<Vector3> curvePoints = new List<Vector3>();

    public CubicHermiteCurve(Vector3 p0, Vector3 t0, Vector3 p1, Vector3 t1, int segments)
    {
        segments = Mathf.Max(1, segments);
        for (int i = 0; i <= segments; i++)
        {
            float t = (float)i / segments, t2 = t * t, t3 = t2 * t;
            curvePoints.Add((2f * t3 - 3f * t2 + 1f) * p0 + (t3 - 2f * t2 + t) * t0
                + (-2f * t3 + 3f * t2) * p1 + (t3 - t2) * t1);
        }
    }
}
