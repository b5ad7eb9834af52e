/*
 * Orders vertex indices by ascending angle, so sorting a list of them arranges the vertices by
 * angle.
 */
using System;

public class AngledVertex : IComparable
{
    public int index;
    public float angle;

    public int CompareTo(object obj)
    {
        AngledVertex v = (AngledVertex)obj;

        if (angle < v.angle) return -1;
        if (angle > v.angle) return 1;
        return 0;
    }
}
