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
        Vector3 ax = mesh.TransformVector(new Vector3(local.extents.x, 0f, 0f));
        Vector3 ay = mesh.TransformVector(new Vector3(0f, local.extents.y, 0f));
        Vector3 az = mesh.TransformVector(new Vector3(0f, 0f, local.extents.z));
        Vector3 ext = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                                  Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                                  Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
        var box = new Bounds(mesh.TransformPoint(local.center), ext * 2f);
        foreach (Collider c in Physics.OverlapSphere(box.center, ext.magnitude))
        {
            if (c.isTrigger || c.transform.IsChildOf(room.transform)) continue;
            if (ignore != null && Array.IndexOf(ignore, c.gameObject) >= 0) continue;
            if (c.bounds.Intersects(box)) return true;
        }
        return false;
    }
}
