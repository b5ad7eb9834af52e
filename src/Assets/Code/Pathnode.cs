using UnityEngine;
using System.Collections.Generic;

// A node of the navigation graph: the pathnodes inside a room, and the rooms themselves (Room : Pathnode).
public class Pathnode : MonoBehaviour
{
    public List<Pathnode> neighbours = new List<Pathnode>();

    public void ConnectWith(Pathnode other)
    {
        if (other == null || other == this)
        {
            return;
        }
        if (!neighbours.Contains(other))
        {
            neighbours.Add(other);
        }
        if (!other.neighbours.Contains(this))
        {
            other.neighbours.Add(this);
        }
    }

    public virtual bool GetLocked()
    {
        return false;
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }
}
