// Stand-in for UnityEngine: Physics (queries against the scene's colliders, and the per-step simulation), RaycastHit
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2), AllLayers = -1;

        /// <summary>
        /// Fixed in this stub; in Unity, Physics.gravity is a public property that scripts can both
        /// read and set.
        /// </summary>
        internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static readonly HashSet<(Collider, Collider)> s_Ignored = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) { s_Ignored.Add((a, b)); s_Ignored.Add((b, a)); }
            else { s_Ignored.Remove((a, b)); s_Ignored.Remove((b, a)); }
        }

        // ---- queries (they hit triggers too, as Unity does by default) ----
        static List<Collider> Candidates(int mask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (mask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        static bool Hit(Collider c, Vector3 o, Vector3 dir, float radius, float max, ref RaycastHit hit)
        {
            Vector3 d = dir.normalized;
            if (d.sqrMagnitude == 0f || !c.Shape.Cast(o, d, radius, out float t, out Vector3 p, out Vector3 n) || t > max) return false;
            hit = new RaycastHit { m_Collider = c, point = p, normal = n, distance = t };
            return true;
        }

        static List<RaycastHit> CastAll(Vector3 o, Vector3 d, float radius, float max, int mask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Candidates(mask))
            {
                RaycastHit h = default;
                if (Hit(c, o, d, radius, max, ref h)) hits.Add(h);
            }
            // Hits are sorted nearest first here, whereas Unity's RaycastAll, SphereCastAll and
            // RaycastNonAlloc promise no order, so a caller that relies on the order can behave
            // differently in Unity.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        static bool Cast(Vector3 o, Vector3 d, float radius, out RaycastHit hit, float max, int mask)
        {
            var hits = CastAll(o, d, radius, max, mask);
            hit = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        /// <summary>
        /// These overloads take no QueryTriggerInteraction argument and always hit triggers; in
        /// Unity a call can pass that argument to skip triggers.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray.origin, ray.direction, 0f, out _, maxDistance, layerMask);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            CastAll(origin, direction, 0f, maxDistance, layerMask).ToArray();
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Fill(CastAll(origin, direction, 0f, maxDistance, layerMask), results);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask);
        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray.origin, ray.direction, radius, out _, maxDistance, layerMask);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            CastAll(origin, direction, radius, maxDistance, layerMask).ToArray();

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) =>
            Cast(start, end - start, 0f, out _, (end - start).magnitude, layerMask);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) =>
            Cast(start, end - start, 0f, out hitInfo, (end - start).magnitude, layerMask);

        static List<Collider> Overlap(Vector3 p, float radius, int mask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Candidates(mask))
                if (c.Shape.Distance(p) <= radius) list.Add(c);
            return list;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) =>
            Overlap(position, radius, layerMask).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers) =>
            Fill(Overlap(position, radius, layerMask), results);
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) =>
            Overlap(position, radius, layerMask).Count > 0;

        static int Fill<T>(List<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            found.CopyTo(0, results, 0, n);
            return n;
        }

        // ---- the layer collision matrix: the project's physics settings, src/ProjectSettings/LayerCollisionMatrix.json ----
        // (a layer that it lists collides only with the layers listed for it)
        static int[] s_Matrix;

        static int[] Matrix
        {
            get
            {
                if (s_Matrix != null) return s_Matrix;
                var m = new int[32];
                for (int i = 0; i < 32; i++) m[i] = AllLayers;
                // The matrix is read from this file once and then cached. Unity takes it from the
                // physics settings and lets Physics.IgnoreLayerCollision change it at run time,
                // which this stub does not offer.
                string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "LayerCollisionMatrix.json");
                if (File.Exists(file))
                    using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                        foreach (JsonProperty layer in doc.RootElement.GetProperty("collidesOnlyWith").EnumerateObject())
                        {
                            int l = LayerMask.NameToLayer(layer.Name), with = 0;
                            foreach (JsonElement other in layer.Value.EnumerateArray()) with |= LayerMask.GetMask(other.GetString());
                            for (int k = 0; k < 32; k++)
                                if ((with & (1 << k)) == 0) { m[l] &= ~(1 << k); m[k] &= ~(1 << l); }
                        }
                return s_Matrix = m;
            }
        }

        static bool LayersCollide(Collider a, Collider b) => (Matrix[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0;

        // ---- simulation ----
        // overlapping pairs of the last step, and whether each is a trigger contact
        static Dictionary<(Collider, Collider), bool> s_Contacts = new Dictionary<(Collider, Collider), bool>();

        // One fixed step: moves the rigidbodies, then raises the trigger and collision messages for the overlaps.
        internal static void StepFrame()
        {
            float dt = Time.fixedDeltaTime;
            Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
            foreach (Rigidbody rb in bodies) rb.Step(dt);

            var colliders = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled) colliders.Add(c);
            int n = colliders.Count;
            var shapes = new Shape[n];
            var boxes = new Bounds[n];
            var rbs = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                shapes[i] = colliders[i].Shape;
                boxes[i] = shapes[i].bounds;
                rbs[i] = colliders[i].attachedRigidbody;
            }

            // every pair where at least one side has a rigidbody, once
            var now = new Dictionary<(Collider, Collider), bool>();
            var events = new List<(string, Collider, Collider, Vector3, Vector3)>();
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n && (object)rbs[i] != null; j++)
                {
                    Rigidbody ra = rbs[i], rb = rbs[j];
                    if ((object)rb != null && j <= i || ReferenceEquals(ra, rb) || !boxes[i].Intersects(boxes[j])) continue;
                    Collider a = colliders[i], b = colliders[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && ra.isKinematic && (rb == null || rb.isKinematic)) continue;
                    if (s_Ignored.Contains((a, b)) || !LayersCollide(a, b)) continue;
                    if (!Shape.Overlap(shapes[i], shapes[j], out Vector3 point)) continue;
                    Vector3 rel = ((object)rb != null ? rb.velocity : Vector3.zero) - ra.velocity;
                    if (!trigger) Separate(ra, rb, shapes, i, j);
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now[key] = trigger;
                    bool had = s_Contacts.TryGetValue(key, out bool old) && old == trigger;
                    events.Add(((trigger ? "OnTrigger" : "OnCollision") + (had ? "Stay" : "Enter"), key.Item1, key.Item2, point, key.Item1 == a ? rel : -rel));
                }
            foreach (var kv in s_Contacts)
                if (!now.ContainsKey(kv.Key) && kv.Key.Item1.Live && kv.Key.Item2.Live)
                    events.Add(((kv.Value ? "OnTrigger" : "OnCollision") + "Exit", kv.Key.Item1, kv.Key.Item2, Vector3.zero, Vector3.zero));
            s_Contacts = now;

            foreach (var (msg, a, b, point, rel) in events)
            {
                bool trigger = msg.StartsWith("OnTrigger");
                Send(a, msg, trigger ? b : (object)new Collision(a, b, point, rel));
                Send(b, msg, trigger ? a : (object)new Collision(b, a, point, -rel));
            }
        }

        // Moves the non-kinematic sides of a contact out of each other along its normal (by their masses) and takes away
        // their velocity into it. A hollow collider's wall is open where it lies inside another hollow one (a doorway).
        static void Separate(Rigidbody ra, Rigidbody rb, Shape[] shapes, int i, int j)
        {
            bool moveA = !ra.isKinematic, moveB = (object)rb != null && !rb.isKinematic;
            if (!moveA && !moveB || !Shape.Penetration(shapes[i], shapes[j], out Vector3 n, out float depth, out Vector3 wall)) return;
            if (shapes[i].hollow || shapes[j].hollow)
                for (int k = 0; k < shapes.Length; k++)
                    if (k != i && k != j && shapes[k].hollow && shapes[k].Inside(wall, 0.05f)) return;
            // Contacts only push the bodies apart and remove their approaching velocity, with no
            // bounce, no friction and no change of spin. Unity's solver applies the colliders'
            // physic material bounciness and friction and can make bodies rotate.
            float wa = moveA && moveB ? rb.mass / (ra.mass + rb.mass) : 1f;
            if (moveA)
            {
                ra.transform.position += n * (depth * wa);
                ra.velocity -= n * Math.Min(0f, Vector3.Dot(ra.velocity, n));
            }
            if (moveB)
            {
                rb.transform.position -= n * (depth * (moveA ? 1f - wa : 1f));
                rb.velocity -= n * Math.Max(0f, Vector3.Dot(rb.velocity, n));
            }
        }

        static void Send(Collider c, string msg, object arg)
        {
            if (!c) return;
            c.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
