// Stand-in for Unity's colliders (Unity engine): sphere, box (taken axis-aligned around its turn) and the upright CharacterController capsule.
using System;

namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public abstract class Collider : Component
    {
        bool m_Enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        public bool enabled
        {
            get { return m_Enabled; }
            set { SetEngineEnabled(ref m_Enabled, value); }
        }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        internal override bool EngineEnabled { get { return m_Enabled; } }
        internal override void OnEngineEnable() { Physics.SetLive(this, true); }
        internal override void OnEngineDisable() { Physics.SetLive(this, false); }

        // The world-space shape, taken once per query.
        internal abstract Shape GetShape();

        internal Vector3 WorldPoint(Vector3 local)
        {
            return transform.position + transform.rotation * Vector3.Scale(local, WorldScale);
        }

        internal Vector3 WorldScale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            }
        }
    }

    // An upright segment of half length h grown by radius r (a sphere when h = 0), or an axis-aligned box.
    internal struct Shape
    {
        public bool box;
        public Vector3 c, e;
        public float r, h;

        public float Bound { get { return box ? e.magnitude : h + r; } }

        public Vector3 ClosestCore(Vector3 p)
        {
            if (box) return new Vector3(Mathf.Clamp(p.x, c.x - e.x, c.x + e.x), Mathf.Clamp(p.y, c.y - e.y, c.y + e.y), Mathf.Clamp(p.z, c.z - e.z, c.z + e.z));
            return new Vector3(c.x, Mathf.Clamp(p.y, c.y - h, c.y + h), c.z);
        }

        public bool Contains(Vector3 p)
        {
            Vector3 d = p - c;
            if (box) return Mathf.Abs(d.x) < e.x && Mathf.Abs(d.y) < e.y && Mathf.Abs(d.z) < e.z;
            return (ClosestCore(p) - p).sqrMagnitude < r * r;
        }

        public Vector3 NormalAt(Vector3 p)
        {
            Vector3 d = p - ClosestCore(p);
            if (!box) return d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up;
            // A box face: the axis where the point is relatively farthest out.
            d = p - c;
            float rx = Ratio(d.x, e.x), ry = Ratio(d.y, e.y), rz = Ratio(d.z, e.z);
            if (rx >= ry && rx >= rz) return new Vector3(Mathf.Sign(d.x), 0, 0);
            return ry >= rz ? new Vector3(0, Mathf.Sign(d.y), 0) : new Vector3(0, 0, Mathf.Sign(d.z));
        }

        static float Ratio(float d, float e) { return e > 1e-6f ? Mathf.Abs(d) / e : 1; }

        // Distance along the unit direction d to the surface, for a ray starting outside.
        public bool IntersectRay(Vector3 o, Vector3 d, out float t)
        {
            if (box)
            {
                float tmin = 0, tmax = float.PositiveInfinity;
                t = 0;
                if (!Slab(o.x, d.x, c.x, e.x, ref tmin, ref tmax) || !Slab(o.y, d.y, c.y, e.y, ref tmin, ref tmax) || !Slab(o.z, d.z, c.z, e.z, ref tmin, ref tmax)) return false;
                t = tmin;
                return tmax > 0;
            }
            float tt;
            bool hit = false;
            t = float.PositiveInfinity;
            if (RaySphere(o, d, c + Vector3.up * h, r, out tt)) { t = tt; hit = true; }
            if (h > 0 && RaySphere(o, d, c - Vector3.up * h, r, out tt) && tt < t) { t = tt; hit = true; }
            float a = d.x * d.x + d.z * d.z;
            if (h > 0 && a > 1e-12f)
            {
                float ox = o.x - c.x, oz = o.z - c.z;
                float b = ox * d.x + oz * d.z, cc = ox * ox + oz * oz - r * r, disc = b * b - a * cc;
                if (disc >= 0)
                {
                    tt = (-b - Mathf.Sqrt(disc)) / a;
                    float y = o.y + d.y * tt - c.y;
                    if (tt >= 0 && y >= -h && y <= h && tt < t) { t = tt; hit = true; }
                }
            }
            return hit;
        }

        static bool Slab(float o, float d, float c, float e, ref float tmin, ref float tmax)
        {
            if (Mathf.Abs(d) < 1e-9f) return o >= c - e && o <= c + e;
            float t1 = (c - e - o) / d, t2 = (c + e - o) / d;
            tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
            tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            return tmin <= tmax;
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            if (cc >= 0 && b >= 0) return false; // outside or on the surface, going away
            float disc = b * b - cc;
            if (disc < 0) return false;
            t = Mathf.Max(0, -b - Mathf.Sqrt(disc));
            return true;
        }

        public static bool Overlap(Shape a, Shape b)
        {
            float br = a.Bound + b.Bound;
            if ((a.c - b.c).sqrMagnitude > br * br) return false;
            if (a.box && b.box)
            {
                Vector3 d = a.c - b.c, e = a.e + b.e;
                return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z;
            }
            // Closest points of the two convex cores by alternating projection.
            Vector3 p = a.c, q = p;
            for (int i = 0; i < 8; i++)
            {
                q = b.ClosestCore(p);
                p = a.ClosestCore(q);
            }
            float rr = a.r + b.r;
            return (p - q).sqrMagnitude <= rr * rr;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = WorldScale;
            return new Shape { c = WorldPoint(center), r = radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)) };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Shape GetShape()
        {
            Vector3 e = Vector3.Scale(new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)), WorldScale) * 0.5f;
            // A turned box is taken as the axis-aligned box around it (exact for quarter turns, such as an open door).
            Quaternion q = transform.rotation;
            Vector3 x = q * new Vector3(e.x, 0, 0), y = q * new Vector3(0, e.y, 0), z = q * new Vector3(0, 0, e.z);
            e = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Shape { box = true, c = WorldPoint(center), e = e };
        }
    }

    // The capsule stays upright; Move/SimpleMove stand it on the solid collider below.
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2f;
        public float radius = 0.5f;
        /// <summary>
        /// slopeLimit, stepOffset and skinWidth are stored but Move never reads them, unlike
        /// Unity's controller, which uses them to limit climbable slopes, step up ledges and keep a
        /// skin gap.
        /// </summary>
        public float slopeLimit = 45f;
        public float stepOffset = 0.3f;
        public float skinWidth = 0.08f;
        bool m_Grounded;
        float m_FallSpeed;
        Vector3 m_Velocity;
        CollisionFlags m_Flags;

        public bool isGrounded { get { return m_Grounded; } }
        public Vector3 velocity { get { return m_Velocity; } }
        public CollisionFlags collisionFlags { get { return m_Flags; } }

        internal override Shape GetShape()
        {
            Vector3 s = WorldScale;
            float r = radius * Mathf.Max(s.x, s.z), half = Mathf.Max(height * s.y * 0.5f, r);
            return new Shape { c = WorldPoint(center), r = r, h = half - r };
        }

        public bool SimpleMove(Vector3 speed)
        {
            float dt = Time.deltaTime;
            m_FallSpeed = m_Grounded ? Physics.gravity.y * dt : m_FallSpeed + Physics.gravity.y * dt;
            Move(new Vector3(speed.x * dt, m_FallSpeed * dt, speed.z * dt));
            if (m_Grounded) m_FallSpeed = 0;
            return m_Grounded;
        }

        // Sideways it slides along the solid colliders beside it; vertically it stops on (or steps onto) the
        // solid collider under its centre.
        public CollisionFlags Move(Vector3 motion)
        {
            Transform t = transform;
            Vector3 start = t.position;
            Vector3 side = new Vector3(motion.x, 0, motion.z), pos = start;
            int steps = Mathf.Max(1, Mathf.CeilToInt(side.magnitude / (GetShape().r * 0.5f)));
            for (int i = 0; i < steps; i++)
            {
                t.position = pos + side / steps;
                pos = t.position + Physics.PushOut(this, GetShape());
            }
            t.position = pos;
            Shape sh = GetShape();
            Vector3 c = sh.c;
            float half = sh.h + sh.r, bottom = c.y - half, target = bottom + motion.y;
            RaycastHit hit;
            // Only Below can be reported here, and sideways contacts leave None, whereas Unity
            // also sets Sides, and sets Above when the capsule hits something overhead.
            m_Flags = CollisionFlags.None;
            m_Grounded = false;
            if (Physics.CastFor(this, c, Vector3.down, half + Mathf.Max(0, -motion.y) + 0.01f, out hit) && hit.point.y >= target - 0.01f)
            {
                pos.y += hit.point.y - bottom;
                m_Grounded = true;
                m_Flags = CollisionFlags.Below;
            }
            else
            {
                // Upward motion is applied with no check against colliders, so the capsule passes
                // through ceilings that Unity's Move would stop it at.
                pos.y += motion.y;
            }
            t.position = pos;
            float dt = Time.deltaTime;
            m_Velocity = dt > 0 ? (pos - start) / dt : Vector3.zero;
            return m_Flags;
        }
    }

    public class Joint : Component
    {
        /// <summary>
        /// Fields only: nothing constrains this body to connectedBody here, whereas a Unity joint
        /// holds the two bodies together.
        /// </summary>
        public Rigidbody connectedBody;
        public bool enableCollision;
    }

    public class CharacterJoint : Joint
    {
    }
}
