// Stand-in for UnityEngine: Rigidbody, Collision, ContactPoint
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>
        /// These are fixed values here; in Unity, angularDrag and maxAngularVelocity are settable
        /// properties with these defaults.
        /// </summary>
        const float AngularDrag = 0.05f, MaxAngularVelocity = 7f;

        Vector3 m_Dv, m_Dw;
        Vector3? m_Inertia;
        bool m_Sleeping;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        // a solid box of the colliders' bounds unless set
        public Vector3 inertiaTensor
        {
            get
            {
                if (m_Inertia.HasValue) return m_Inertia.Value;
                Vector3 s = Vector3.one;
                Collider[] cols = GetComponentsInChildren<Collider>();
                if (cols.Length > 0)
                {
                    Bounds b = cols[0].bounds;
                    foreach (Collider c in cols) b.Encapsulate(c.bounds);
                    s = b.size;
                }
                return new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (mass / 12f);
            }
            set { m_Inertia = value; }
        }

        public void Sleep() { m_Sleeping = true; velocity = angularVelocity = m_Dv = m_Dw = Vector3.zero; }
        public void WakeUp() { m_Sleeping = false; }

        // forces act over the next fixed step
        public void AddForce(Vector3 force)
        {
            // This always acts as ForceMode.Force; Unity's AddForce also takes a ForceMode for
            // impulses, accelerations and velocity changes.
            m_Dv += force * (Time.fixedDeltaTime / Math.Max(mass, 1e-7f));
            m_Sleeping = false;
        }
        public void AddRelativeForce(Vector3 force) { AddForce(transform.rotation * force); }
        public void AddTorque(Vector3 torque)
        {
            // about the body's own axes, over the principal moments of inertia
            Quaternion r = transform.rotation;
            Vector3 local = Quaternion.Inverse(r) * torque, inertia = inertiaTensor;
            for (int i = 0; i < 3; i++) local[i] /= Math.Max(inertia[i], 1e-7f);
            m_Dw += r * local * Time.fixedDeltaTime;
            m_Sleeping = false;
        }
        public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.rotation * torque); }
        public void AddRelativeTorque(float x, float y, float z) { AddRelativeTorque(new Vector3(x, y, z)); }
        public void AddExplosionForce(float force, Vector3 at, float radius)
        {
            Vector3 d = transform.position - at;
            float dist = d.magnitude;
            if (radius > 0f && dist > radius) return;
            AddForce((dist > 0f ? d / dist : Vector3.up) * force * (radius > 0f ? 1f - dist / radius : 1f));
        }

        internal void Step(float dt)
        {
            if (isKinematic || m_Sleeping) { m_Dv = m_Dw = Vector3.zero; return; }
            Vector3 v = velocity + m_Dv, w = angularVelocity + m_Dw;
            m_Dv = m_Dw = Vector3.zero;
            if (useGravity) v += Physics.gravity * dt;
            v *= Math.Max(0f, 1f - drag * dt);
            w *= Math.Max(0f, 1f - AngularDrag * dt);
            if (w.magnitude > MaxAngularVelocity) w = w.normalized * MaxAngularVelocity;
            velocity = v;
            angularVelocity = w;
            transform.position += v * dt;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, w) * transform.rotation;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    // What one side of a collision learns about the other; the normal points from the other towards this side
    public class Collision
    {
        internal Collision(Collider self, Collider other, Vector3 point, Vector3 relative)
        {
            collider = other;
            Shape s = other.Shape;
            Vector3 c = self.Shape.c, n = c - s.Closest(c);
            if (n.sqrMagnitude < 1e-12f) n = c - s.c;
            // There is always exactly one contact point here; Unity can report several per
            // collision.
            contacts = new[] { new ContactPoint { point = point, normal = n.sqrMagnitude > 0f ? n.normalized : Vector3.up } };
            relativeVelocity = relative;
        }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
    }
}
