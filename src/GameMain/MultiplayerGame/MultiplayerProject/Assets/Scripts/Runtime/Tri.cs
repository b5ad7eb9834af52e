/*
 * Holds the three corner positions of a triangle, given through the constructor.
 */
using UnityEngine;

public class Tri
{
    public Tri(Vector3 v1, Vector3 v2, Vector3 v3)
    {
        this.v1 = v1;
        this.v2 = v2;
        this.v3 = v3;
    }

    public Vector3 v1;
    public Vector3 v2;
    public Vector3 v3;
}
