// Stand-in for UnityEngine.Physics, Rigidbody, RaycastHit and Collision (Unity engine): plain raycasts, overlaps, triggers, falling bodies.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        Vector3 m_Point, m_Normal;
        float m_Distance;
        Collider m_Collider;

        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
        {
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
            m_Collider = collider;
        }

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    public class Collision
    {
        Collider m_Collider;
        Rigidbody m_Body;
        Vector3 m_RelativeVelocity;

        internal Collision(Collider other, Rigidbody body, Vector3 relativeVelocity)
        {
            m_Collider = other;
            m_Body = body;
            m_RelativeVelocity = relativeVelocity;
        }

        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Body; } }
        public GameObject gameObject { get { return m_Body != null ? m_Body.gameObject : m_Collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public float maxAngularVelocity = 7f;
        bool m_Kinematic, m_Sleeping;
        Vector3 m_Velocity, m_AngularVelocity;

        public bool isKinematic { get { return m_Kinematic; } set { m_Kinematic = value; m_Sleeping = false; } }

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_Sleeping = false; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = Vector3.ClampMagnitude(value, maxAngularVelocity); m_Sleeping = false; } }

        internal bool Simulated { get { return !m_Kinematic && !m_Sleeping; } }

        public void Sleep() { m_Velocity = Vector3.zero; m_AngularVelocity = Vector3.zero; m_Sleeping = true; }

        // Forces act for one physics step of Physics.StepTime (0.02 s).
        static Vector3 Change(Vector3 f, ForceMode mode, float mass)
        {
            switch (mode)
            {
                // Unity spreads these changes over Time.fixedDeltaTime, which can be changed;
                // StepTime here stays 0.02 s whatever the time settings.
                case ForceMode.Force: return f * (Physics.StepTime / mass);
                case ForceMode.Acceleration: return f * Physics.StepTime;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity = m_Velocity + Change(force, mode, mass);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            angularVelocity = m_AngularVelocity + Change(torque, mode, mass);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

        // Pushes away from the point, fading to nothing at the radius; the upwards modifier lowers the point.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            float dist = Vector3.Distance(transform.position, explosionPosition);
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float k = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
            AddForce((d.sqrMagnitude > 1e-10f ? d.normalized : Vector3.up) * explosionForce * k, mode);
        }

        internal override void OnEngineEnable() { Physics.SetLive(this, true); }
        internal override void OnEngineDisable() { Physics.SetLive(this, false); }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;
        internal const float StepTime = 0.02f;

        static Vector3 s_Gravity = new Vector3(0, -9.81f, 0);
        static readonly List<Collider> s_Colliders = new List<Collider>();
        static readonly HashSet<Collider> s_ColliderSet = new HashSet<Collider>();
        static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        static readonly uint[] s_Ignore = new uint[32];
        static List<Pair> s_Pairs = new List<Pair>();
        static HashSet<Pair> s_PairSet = new HashSet<Pair>();
        static readonly Dictionary<Rigidbody, List<Collider>> s_Contacts = new Dictionary<Rigidbody, List<Collider>>();

        public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

        struct Pair : IEquatable<Pair>
        {
            public readonly Collider a, b;
            public Pair(Collider x, Collider y) { if (x.GetInstanceID() < y.GetInstanceID()) { a = x; b = y; } else { a = y; b = x; } }
            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
            public override int GetHashCode() { return a.GetInstanceID() * 7919 + b.GetInstanceID(); }
        }

        internal static void SetLive(Collider c, bool live)
        {
            if (live)
            {
                if (s_ColliderSet.Add(c)) s_Colliders.Add(c);
                return;
            }
            if (!s_ColliderSet.Remove(c)) return;
            s_Colliders.Remove(c);
            // A collider that leaves silently ends its pairs: no OnTriggerExit, as in Unity.
            s_Pairs.RemoveAll(p => ReferenceEquals(p.a, c) || ReferenceEquals(p.b, c));
            s_PairSet.RemoveWhere(p => ReferenceEquals(p.a, c) || ReferenceEquals(p.b, c));
        }

        internal static void SetLive(Rigidbody r, bool live)
        {
            if (live) { if (!s_Bodies.Contains(r)) s_Bodies.Add(r); }
            else { s_Bodies.Remove(r); s_Contacts.Remove(r); }
        }

        internal static void Reset()
        {
            s_Colliders.Clear();
            s_ColliderSet.Clear();
            s_Bodies.Clear();
            s_Pairs.Clear();
            s_PairSet.Clear();
            s_Contacts.Clear();
            Array.Clear(s_Ignore, 0, 32);
            s_Gravity = new Vector3(0, -9.81f, 0);
            Renderer.ResetAll();
            Camera.ResetAll();
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_Ignore[layer1] |= 1u << layer2; s_Ignore[layer2] |= 1u << layer1; }
            else { s_Ignore[layer1] &= ~(1u << layer2); s_Ignore[layer2] &= ~(1u << layer1); }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (s_Ignore[layer1] & (1u << layer2)) != 0; }

        // ---- queries ----

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(null, origin, direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Cast(null, origin, direction, maxDistance, layerMask, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(null, ray.origin, ray.direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Cast(null, ray.origin, ray.direction, maxDistance, layerMask, out hit);
        }

        // Downward probe of a CharacterController: ignores itself, its hierarchy and layers it does not collide with.
        internal static bool CastFor(CharacterController self, Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            return Cast(self, origin, direction, maxDistance, AllLayers, out hit);
        }

        // How far a CharacterController's capsule must go sideways to leave the solid colliders it overlaps above
        // its centre (a box on its nearest side, a sphere or capsule away from its axis); what is lower, its
        // downward probe stands it on.
        internal static Vector3 PushOut(CharacterController self, Shape sh)
        {
            Vector3 push = Vector3.zero;
            float low = sh.c.y, high = sh.c.y + sh.h + sh.r;
            foreach (Collider c in s_Colliders)
            {
                if (c.isTrigger || c.destroyed || IsUnder(c.transform, self.transform) || GetIgnoreLayerCollision(c.gameObject.layer, self.gameObject.layer)) continue;
                Shape o = c.GetShape();
                float extent = o.box ? o.e.y : o.h + o.r;
                if (o.c.y + extent <= low || o.c.y - extent >= high) continue;
                Vector3 p = sh.c + push, q = o.ClosestCore(p), d = new Vector3(p.x - q.x, 0, p.z - q.z);
                float reach = sh.r + (o.box ? 0 : o.r), dist = d.magnitude;
                if (dist >= reach) continue;
                if (dist > 1e-6f)
                {
                    push += d * ((reach - dist) / dist);
                    continue;
                }
                if (!o.box) continue;
                // The centre is inside the box: out through the nearer of its sides.
                float dx = p.x - o.c.x, dz = p.z - o.c.z, outX = o.e.x - Mathf.Abs(dx) + reach, outZ = o.e.z - Mathf.Abs(dz) + reach;
                push += outX < outZ ? new Vector3(dx < 0 ? -outX : outX, 0, 0) : new Vector3(0, 0, dz < 0 ? -outZ : outZ);
            }
            return push;
        }

        // Nearest solid collider along the ray, skipping triggers, masked layers and colliders the ray starts in.
        static bool Cast(Collider self, Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
        {
            // Triggers are always skipped here, so no Raycast overload can ever hit one; in Unity,
            // Physics.Raycast hits triggers by default, since Physics.queriesHitTriggers starts
            // out true.
            hit = default(RaycastHit);
            float len = direction.magnitude;
            if (len < 1e-9f) return false;
            Vector3 d = direction / len;
            bool found = false;
            foreach (Collider c in s_Colliders)
            {
                if (c.isTrigger || c.destroyed) continue;
                int layer = c.gameObject.layer;
                if ((layerMask & (1 << layer)) == 0) continue;
                if (self != null && (IsUnder(c.transform, self.transform) || GetIgnoreLayerCollision(layer, self.gameObject.layer))) continue;
                Shape sh = c.GetShape();
                Vector3 m = origin - sh.c;
                float br = sh.Bound, proj = Vector3.Dot(m, d), t;
                if (m.sqrMagnitude - proj * proj > br * br + 1e-4f) continue;
                if (sh.Contains(origin) || !sh.IntersectRay(origin, d, out t) || t > maxDistance) continue;
                Vector3 p = origin + d * t;
                if (!found || t < hit.distance) { hit = new RaycastHit(p, sh.NormalAt(p), t, c); found = true; }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in s_Colliders)
            {
                if (c.destroyed || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Shape sh = c.GetShape();
                float r = radius + sh.r;
                if ((sh.ClosestCore(position) - position).sqrMagnitude <= r * r) found.Add(c);
            }
            return found.ToArray();
        }

        internal static bool IsUnder(Transform t, Transform root)
        {
            for (; t != null; t = t.parent) if (t == root) return true;
            return false;
        }

        static bool HasBody(Collider c)
        {
            if (c is CharacterController) return true;
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody>() != null || t.GetComponent<CharacterController>() != null) return true;
            return false;
        }

        // ---- the frame step (called by the host after LateUpdate) ----

        internal static void Step()
        {
            s_Colliders.RemoveAll(c => c.destroyed && s_ColliderSet.Remove(c));
            s_Bodies.RemoveAll(b => b.destroyed);
            // Physics advances once per frame by the whole frame time; Unity instead steps in
            // fixed intervals of Time.fixedDeltaTime, possibly several times per frame, around
            // FixedUpdate.
            float dt = Time.deltaTime;
            if (dt <= 0) return;
            MoveBodies(dt);
            UpdateTriggers();
        }

        static void Notify(Collider c, string message, object arg)
        {
            if (c == null || !c.gameObject.activeInHierarchy) return;
            GameObject go = c.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody r = c.attachedRigidbody;
            if (r != null && r.gameObject != go && r.gameObject.activeInHierarchy) r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Only OnTriggerEnter and OnTriggerExit are ever sent here; Unity also sends OnTriggerStay
        /// on every physics step while a pair keeps overlapping.
        /// </summary>
        static void UpdateTriggers()
        {
            Collider[] all = s_Colliders.ToArray();
            int n = all.Length;
            Shape[] shape = new Shape[n];
            bool[] body = new bool[n];
            for (int i = 0; i < n; i++)
            {
                shape[i] = all[i].GetShape();
                body[i] = HasBody(all[i]);
            }
            List<Pair> now = new List<Pair>();
            HashSet<Pair> nowSet = new HashSet<Pair>();
            for (int i = 0; i < n; i++)
            {
                if (!all[i].isTrigger) continue;
                for (int j = 0; j < n; j++)
                {
                    if (i == j || (all[j].isTrigger && j < i) || (!body[i] && !body[j]) || !Shape.Overlap(shape[i], shape[j])) continue;
                    if (GetIgnoreLayerCollision(all[i].gameObject.layer, all[j].gameObject.layer)) continue;
                    Pair p = new Pair(all[i], all[j]);
                    if (nowSet.Add(p)) now.Add(p);
                }
            }
            List<Pair> exits = s_Pairs.FindAll(p => !nowSet.Contains(p));
            List<Pair> enters = now.FindAll(p => !s_PairSet.Contains(p));
            s_Pairs = now;
            s_PairSet = nowSet;
            foreach (Pair p in exits)
            {
                Notify(p.a, "OnTriggerExit", p.b);
                Notify(p.b, "OnTriggerExit", p.a);
            }
            // A pair that a message has just broken up (deactivated, disabled) sends nothing more.
            foreach (Pair p in enters)
            {
                if (s_PairSet.Contains(p)) Notify(p.a, "OnTriggerEnter", p.b);
                if (s_PairSet.Contains(p)) Notify(p.b, "OnTriggerEnter", p.a);
            }
        }

        static int FirstContact(Shape[] own, List<Shape> others, Vector3 offset)
        {
            for (int a = 0; a < own.Length; a++)
            {
                Shape s = own[a];
                s.c += offset;
                for (int b = 0; b < others.Count; b++) if (Shape.Overlap(s, others[b])) return a * others.Count + b;
            }
            return -1;
        }

        static int Depth(Transform t)
        {
            int n = 0;
            for (; t != null; t = t.parent) n++;
            return n;
        }

        static bool Linked(Rigidbody a, Rigidbody b)
        {
            if (a == null || b == null) return false;
            foreach (Joint j in a.GetComponents<Joint>()) if (j.connectedBody == b && !j.enableCollision) return true;
            foreach (Joint j in b.GetComponents<Joint>()) if (j.connectedBody == a && !j.enableCollision) return true;
            return false;
        }

        // Non-kinematic bodies fall and move; one touching a new solid collider stops and both sides get
        // OnCollisionEnter; one that stays on the same collider goes to sleep.
        static void MoveBodies(float dt)
        {
            List<Rigidbody> bodies = s_Bodies.FindAll(b => b.Simulated);
            if (bodies.Count == 0) return;
            bodies.Sort((x, y) => Depth(x.transform).CompareTo(Depth(y.transform)));
            List<Collider> solids = s_Colliders.FindAll(c => !c.isTrigger && !c.destroyed);
            List<Rigidbody> owners = solids.ConvertAll(c => c.attachedRigidbody);
            Vector3[] pos = new Vector3[bodies.Count];
            Quaternion[] rot = new Quaternion[bodies.Count];
            for (int i = 0; i < bodies.Count; i++) { pos[i] = bodies[i].transform.position; rot[i] = bodies[i].transform.rotation; }
            List<Action> events = new List<Action>();
            for (int i = 0; i < bodies.Count; i++)
            {
                Rigidbody b = bodies[i];
                if (b.destroyed || !b.Simulated) continue;
                Transform t = b.transform;
                t.position = pos[i];
                t.rotation = rot[i];
                // No drag or angular drag acts here, so velocity changes only through gravity,
                // forces and contacts, and spin never slows in flight; Unity damps spin by
                // default, with an angular drag of 0.05.
                if (b.useGravity) b.velocity += s_Gravity * dt;
                Vector3 move = b.velocity * dt;
                List<Collider> own = new List<Collider>(), others = new List<Collider>();
                List<Shape> otherShapes = new List<Shape>();
                float reach = move.magnitude, size = float.PositiveInfinity;
                for (int k = 0; k < solids.Count; k++)
                {
                    if (owners[k] != b) continue;
                    Shape sh = solids[k].GetShape();
                    own.Add(solids[k]);
                    reach = Mathf.Max(reach, Vector3.Distance(sh.c, pos[i]) + sh.Bound + move.magnitude);
                    size = Mathf.Min(size, sh.Bound);
                }
                Shape[] ownShapes = own.ConvertAll(c => c.GetShape()).ToArray();
                for (int k = 0; k < solids.Count && own.Count > 0; k++)
                {
                    Collider o = solids[k];
                    if (owners[k] == b || Linked(b, owners[k])) continue;
                    Shape os = o.GetShape();
                    if (Vector3.Distance(os.c, pos[i]) > reach + os.Bound) continue;
                    // Colliders it already overlaps do not stop it (as a ray that starts inside).
                    bool skip = false;
                    for (int m = 0; m < own.Count && !skip; m++) skip = GetIgnoreLayerCollision(own[m].gameObject.layer, o.gameObject.layer) || Shape.Overlap(ownShapes[m], os);
                    if (!skip) { others.Add(o); otherShapes.Add(os); }
                }
                Collider hitOwn = null, hitOther = null;
                int steps = others.Count == 0 ? 1 : Mathf.Clamp(Mathf.CeilToInt(move.magnitude / Mathf.Max(0.02f, size * 0.5f)), 1, 200);
                Vector3 from = pos[i];
                for (int k = 1; k <= steps && hitOther == null; k++)
                {
                    // Others stay put while it moves, so its own shapes just shift.
                    Vector3 prev = from + move * ((float)(k - 1) / steps), next = from + move * ((float)k / steps);
                    int hit = FirstContact(ownShapes, otherShapes, next - from);
                    if (hit < 0) continue;
                    hitOther = others[hit % others.Count];
                    hitOwn = own[hit / others.Count];
                    // Closes in on the touching point, so a resting body keeps touching the same collider.
                    for (int n = 0; n < 10; n++)
                    {
                        Vector3 mid = (prev + next) * 0.5f;
                        if (FirstContact(ownShapes, otherShapes, mid - from) >= 0) next = mid; else prev = mid;
                    }
                    t.position = prev;
                }
                if (hitOther == null) t.position = from + move;
                List<Collider> contacts;
                if (!s_Contacts.TryGetValue(b, out contacts)) s_Contacts[b] = contacts = new List<Collider>();
                if (hitOther == null)
                {
                    Vector3 w = b.angularVelocity;
                    if (w.sqrMagnitude > 1e-12f) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * t.rotation;
                    contacts.Clear();
                    continue;
                }
                Vector3 v = b.velocity;
                // A body that touches something stops dead, with no bounce, friction or sliding;
                // Unity's solver resolves the contact instead, so a body can slide, roll or bounce
                // on.
                b.velocity = Vector3.zero;
                b.angularVelocity = Vector3.zero;
                if (contacts.Contains(hitOther))
                {
                    b.Sleep();
                    continue;
                }
                contacts.Clear();
                contacts.Add(hitOther);
                Collider mine = hitOwn, theirs = hitOther;
                Rigidbody theirBody = theirs.attachedRigidbody;
                // Only OnCollisionEnter is sent here; Unity also sends OnCollisionStay while
                // bodies stay in contact and OnCollisionExit when they part.
                events.Add(() =>
                {
                    // relativeVelocity here is just this body's velocity before the stop, negated
                    // for the other side, whatever the other body is doing; in Unity it is the
                    // relative velocity of the two colliding objects.
                    Notify(mine, "OnCollisionEnter", new Collision(theirs, theirBody, v));
                    Notify(theirs, "OnCollisionEnter", new Collision(mine, b, -v));
                });
            }
            foreach (Action e in events) e();
        }
    }
}
