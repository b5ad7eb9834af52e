// Stand-in for UnityEngine: Collider, SphereCollider, BoxCollider, MeshCollider
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => gameObject != null ? GetComponentInParent<Rigidbody>() : null;
        public Bounds bounds => Shape.bounds;

        internal virtual Shape Shape => Shape.Box(transform.position, transform.rotation, Vector3.zero, false);
        internal bool Live => this && enabled && gameObject.activeInHierarchy;

        internal static Vector3 AbsScale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }
    }

    public class SphereCollider : Collider
    {
        /// <summary>
        /// Unity's SphereCollider also has a center offset; this stub has none and always centers
        /// the sphere on the transform position.
        /// </summary>
        public float radius { get; set; } = 0.5f;

        internal override Shape Shape
        {
            get
            {
                Vector3 s = AbsScale(transform), c = transform.position;
                return Shape.Capsule(c, c, radius * Math.Max(s.x, Math.Max(s.y, s.z)));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape Shape => Shape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size * 0.5f, AbsScale(transform)), false);
    }

    // A mesh collider is the box of its object's mesh bounds: solid when convex, else only its surface (like a room's walls).
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }

        internal override Shape Shape
        {
            get
            {
                Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
                Bounds b = m != null && m.bounds.size.sqrMagnitude > 0f ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
                return Shape.Box(transform.TransformPoint(b.center), transform.rotation, Vector3.Scale(b.extents, AbsScale(transform)), !convex);
            }
        }
    }
}
