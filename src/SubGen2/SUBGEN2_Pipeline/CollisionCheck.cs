using System;
using UnityEngine;

// Overlap test for a newly placed room or corridor piece against the level built so far.
public static class CollisionCheck
{
    public static CollisionCheckMethod method = CollisionCheckMethod.SPHERE;

    // True when a solid collider outside the room (and not one of the ignored objects) lies in the room's box.
    public static bool Intersects(Room room, GameObject[] ignore = null)
    {
        if (method == CollisionCheckMethod.NONE) return false;
        Transform mesh = room.mainMesh.transform;
        Bounds local = room.mainMesh.GetComponent<MeshFilter>().sharedMesh.bounds;
        Vector3 ext = mesh.TransformVector(local.extents);
        var box = new Bounds(mesh.TransformPoint(local.center), new Vector3(Mathf.Abs(ext.x), Mathf.Abs(ext.y), Mathf.Abs(ext.z)) * 2f);
        foreach (Collider c in Physics.OverlapSphere(box.center, ext.magnitude))
        {
            if (c.isTrigger || c.transform.IsChildOf(room.transform)) continue;
            if (ignore != null && Array.IndexOf(ignore, c.gameObject) >= 0) continue;
            if (c.bounds.Intersects(box)) return true;
        }
        return false;
    }
}
