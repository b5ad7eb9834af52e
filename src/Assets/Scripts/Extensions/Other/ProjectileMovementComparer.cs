/*
 * Lets ProjectileSpeed values serve as hash keys, comparing with == and hashing by their integer
 * cast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjectileSpeedComparer : IEqualityComparer<ProjectileSpeed>
{
    public bool Equals(ProjectileSpeed x, ProjectileSpeed y)
    {
        return x == y;
    }

    public int GetHashCode(ProjectileSpeed obj)
    {
        return (int)obj;
    }
}
