// Stand-in for UnityEngine: world-space collider geometry (oriented boxes and capsules) used by the physics queries
using System;

namespace UnityEngine
{
    // A collider in world space: an oriented box (solid, or hollow for a concave mesh) or a capsule (a sphere when a == b).
    internal struct Shape
    {
        public bool box, hollow;
        public Vector3 c, e, a, b;
        public Quaternion q;
        public float r;

        public static Shape Box(Vector3 c, Quaternion q, Vector3 e, bool hollow) => new Shape { box = true, hollow = hollow, c = c, q = q, e = e };
        public static Shape Capsule(Vector3 a, Vector3 b, float r) => new Shape { a = a, b = b, r = r, c = (a + b) * 0.5f };

        Vector3 ToLocal(Vector3 p) => Quaternion.Inverse(q) * (p - c);
        Vector3 ToWorld(Vector3 p) => c + q * p;

        public Bounds bounds
        {
            get
            {
                if (!box) { Bounds bb = new Bounds(a, Vector3.one * 2f * r); bb.Encapsulate(new Bounds(b, Vector3.one * 2f * r)); return bb; }
                Vector3 x = q * new Vector3(e.x, 0, 0), y = q * new Vector3(0, e.y, 0), z = q * new Vector3(0, 0, e.z);
                Vector3 h = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
                return new Bounds(c, h * 2f);
            }
        }

        public bool Inside(Vector3 p, float margin = 0f)
        {
            if (!box) return (p - Segment(p)).sqrMagnitude <= (r + margin) * (r + margin);
            Vector3 l = ToLocal(p);
            return Math.Abs(l.x) <= e.x + margin && Math.Abs(l.y) <= e.y + margin && Math.Abs(l.z) <= e.z + margin;
        }

        Vector3 Segment(Vector3 p) => ClosestOnSegment(a, b, p);
        static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l2 = ab.sqrMagnitude;
            return l2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
        }

        // closest point of the solid (of the surface for a hollow box)
        public Vector3 Closest(Vector3 p)
        {
            if (!box)
            {
                Vector3 s = Segment(p), d = p - s;
                return d.sqrMagnitude <= r * r ? p : s + d.normalized * r;
            }
            Vector3 l = ToLocal(p);
            Vector3 k = new Vector3(Mathf.Clamp(l.x, -e.x, e.x), Mathf.Clamp(l.y, -e.y, e.y), Mathf.Clamp(l.z, -e.z, e.z));
            if (hollow && k == l)
            {
                int i = Face(l);
                k[i] = l[i] >= 0f ? e[i] : -e[i];
            }
            return ToWorld(k);
        }

        // axis of the face nearest to a local point inside the box
        int Face(Vector3 l)
        {
            int best = 0;
            float bd = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float d = e[i] - Math.Abs(l[i]);
                if (d < bd) { bd = d; best = i; }
            }
            return best;
        }

        public float Distance(Vector3 p) => hollow || !Inside(p) ? (Closest(p) - p).magnitude : 0f;

        // Sweeps a sphere of radius rad from o along the unit direction d; t is the distance to the first contact.
        // A shape that the sphere already touches at the start is not hit (a hollow box is hit from inside).
        public bool Cast(Vector3 o, Vector3 d, float rad, out float t, out Vector3 point, out Vector3 normal)
        {
            t = float.PositiveInfinity;
            point = normal = Vector3.zero;
            if (Distance(o) <= rad) return false;
            bool inside = hollow && Inside(o);
            if (!box) t = RayCapsule(o, d, a, b, r + rad);
            else
            {
                Vector3 lo = ToLocal(o), ld = Quaternion.Inverse(q) * d;
                // From inside a hollow box the far wall is hit. In Unity, where back-face hits are
                // off by default, a ray cast from inside a mesh collider misses its walls.
                if (inside)
                {
                    Vector3 ei = Vector3.Max(e - Vector3.one * rad, Vector3.zero);
                    t = RayBoxExit(lo, ld, ei);
                }
                else
                {
                    if (rad <= 0f) t = RayBox(lo, ld, e);
                    else
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            Vector3 ex = e;
                            ex[i] += rad;
                            t = Math.Min(t, RayBox(lo, ld, ex));
                            for (int s = 0; s < 4; s++)
                            {
                                Vector3 p0 = e, p1;
                                p0[(i + 1) % 3] *= (s & 1) == 0 ? 1f : -1f;
                                p0[(i + 2) % 3] *= (s & 2) == 0 ? 1f : -1f;
                                p1 = p0;
                                p0[i] = -e[i];
                                t = Math.Min(t, RayCapsule(lo, ld, p0, p1, rad));
                            }
                        }
                    }
                }
            }
            if (float.IsInfinity(t)) return false;
            Vector3 centre = o + d * t;
            if (!box) normal = (centre - Segment(centre)).normalized;
            else
            {
                Vector3 l = ToLocal(centre), n = Vector3.zero;
                if (inside)
                {
                    int i = Face(l);
                    n[i] = l[i] >= 0f ? -1f : 1f;
                }
                else if (rad > 1e-6f) n = (l - Vector3.Max(Vector3.Min(l, e), -e)).normalized;
                if (n.sqrMagnitude < 0.5f)
                {
                    int best = 0;
                    for (int i = 1; i < 3; i++)
                        if (Math.Abs(l[i]) / Math.Max(e[i], 1e-6f) > Math.Abs(l[best]) / Math.Max(e[best], 1e-6f)) best = i;
                    n = Vector3.zero;
                    n[best] = l[best] >= 0f ? 1f : -1f;
                }
                normal = q * n;
            }
            point = centre - normal * rad;
            return true;
        }

        static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r, disc = b * b - cc;
            if (disc < 0f) return float.PositiveInfinity;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0f ? t : float.PositiveInfinity;
        }

        static float RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r)
        {
            float t = Math.Min(RaySphere(o, d, a, r), RaySphere(o, d, b, r));
            Vector3 ab = b - a, ao = o - a;
            float l2 = ab.sqrMagnitude;
            if (l2 < 1e-12f) return t;
            Vector3 dp = d - ab * (Vector3.Dot(d, ab) / l2), op = ao - ab * (Vector3.Dot(ao, ab) / l2);
            float qa = dp.sqrMagnitude, qb = 2f * Vector3.Dot(dp, op), qc = op.sqrMagnitude - r * r;
            if (qa < 1e-12f) return t;
            float disc = qb * qb - 4f * qa * qc;
            if (disc < 0f) return t;
            float t0 = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
            if (t0 < 0f) return t;
            float s = Vector3.Dot(ao + d * t0, ab) / l2;
            return s >= 0f && s <= 1f ? Math.Min(t, t0) : t;
        }

        static bool Slab(Vector3 o, Vector3 d, Vector3 e, out float tmin, out float tmax)
        {
            tmin = float.NegativeInfinity;
            tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < -e[i] || o[i] > e[i]) return false;
                    continue;
                }
                float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            return true;
        }
        static float RayBox(Vector3 o, Vector3 d, Vector3 e) => Slab(o, d, e, out float t0, out _) && t0 >= 0f ? t0 : float.PositiveInfinity;
        static float RayBoxExit(Vector3 o, Vector3 d, Vector3 e) => Slab(o, d, e, out _, out float t1) && t1 >= 0f ? t1 : float.PositiveInfinity;

        // How deep a sphere (or capsule) and another shape overlap: n is the way out for s1, wall the contact on the surface of the box (or of s2)
        public static bool Penetration(Shape s1, Shape s2, out Vector3 n, out float depth, out Vector3 wall)
        {
            n = wall = Vector3.zero;
            depth = 0f;
            if (s1.box)
            {
                if (s2.box || !Penetration(s2, s1, out n, out depth, out wall)) return false;
                n = -n;
                return true;
            }
            Vector3 c = s2.box ? s1.Segment(s2.c) : s1.Segment(s2.Segment(s1.c));
            if (!s2.box)
            {
                Vector3 p = s2.Segment(c), d = c - p;
                float dist = d.magnitude;
                n = dist > 1e-6f ? d / dist : Vector3.up;
                depth = s1.r + s2.r - dist;
                wall = p + n * s2.r;
            }
            else if (!s2.hollow && s2.Inside(c))
            {
                Vector3 l = s2.ToLocal(c), axis = Vector3.zero;
                int i = s2.Face(l);
                axis[i] = l[i] >= 0f ? 1f : -1f;
                n = s2.q * axis;
                depth = s1.r + s2.e[i] - Math.Abs(l[i]);
                wall = c + n * (s2.e[i] - Math.Abs(l[i]));
            }
            else
            {
                wall = s2.Closest(c);
                Vector3 d = c - wall;
                float dist = d.magnitude;
                if (dist < 1e-6f) return false;
                n = d / dist;
                depth = s1.r - dist;
            }
            return depth > 0f;
        }

        // Whether two shapes overlap; point is a point of both (or the nearest pair's middle)
        public static bool Overlap(Shape s1, Shape s2, out Vector3 point)
        {
            if (s1.hollow && !s2.hollow) return Overlap(s2, s1, out point);
            if (!s1.bounds.Intersects(s2.bounds)) { point = Vector3.zero; return false; }
            Vector3 p = s1.c, q2 = p;
            if (s2.hollow && s2.Inside(p))
            {
                // inside a hollow box: touches its surface only if it reaches the nearest wall
                q2 = s2.Closest(p);
                p = s1.Closest(q2);
                point = q2;
                return (p - q2).sqrMagnitude < 1e-6f;
            }
            Shape solid = s2;
            solid.hollow = false;
            for (int i = 0; i < 32; i++)
            {
                q2 = solid.Closest(p);
                Vector3 p2 = s1.Closest(q2);
                bool done = (p2 - p).sqrMagnitude < 1e-12f;
                p = p2;
                if ((p - q2).sqrMagnitude < 1e-8f || done) break;
            }
            point = (p + q2) * 0.5f;
            return (p - q2).sqrMagnitude < 1e-6f;
        }
    }
}
