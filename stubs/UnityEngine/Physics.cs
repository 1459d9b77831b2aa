// Stand-in for Unity's physics, kept plain: colliders are axis-aligned world boxes; a Rigidbody's
// velocity moves it each fixed step, gravity pulls it, and an enabled non-trigger collider under it
// holds it up; raycasts and sphere checks test the boxes (filtered by layer mask); trigger messages
// fire when two boxes start, keep or stop overlapping, one is a trigger and one side has a Rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Trigger pairs live in static fields of Physics and carry over from one Simulate call to the
    /// next until Reset clears them, while colliders and bodies are read fresh from Engine's
    /// component list on each call. ForceMode here has no Force member, which Unity's has.
    /// </summary>
    public enum ForceMode { Acceleration = 1, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag;
        public bool useGravity = true, isKinematic, detectCollisions = true, freezeRotation;
        [NonSerialized] internal Vector3? movePos;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 p) => movePos = p;
        public void AddForce(Vector3 f, ForceMode mode)
        {
            // Velocity changes at once here and the mode has no default; in Unity an added force
            // takes effect at the next physics step, and the mode defaults to ForceMode.Force.
            if (!isKinematic) velocity += mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime : mode == ForceMode.Impulse ? f / mass : f;
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal bool Active
        {
            get
            {
                if (!m_Enabled || !gameObject.IsLive || !gameObject.activeInHierarchy) return false;
                var r = attachedRigidbody;
                return r == null || r.detectCollisions;
            }
        }
        protected Bounds Box(Vector3 center, Vector3 size)
        {
            var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var c = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(c, size)));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds => Box(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds => Box(center, Vector3.one * radius * 2);
    }



    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~4;
        static readonly HashSet<long> touching = new HashSet<long>();
        static readonly Dictionary<long, KeyValuePair<Collider, Collider>> pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0);
            touching.Clear();
            pairs.Clear();
        }

        static List<Collider> Colliders()
        {
            var l = new List<Collider>();
            foreach (var c in Engine.components)
            {
                var k = c as Collider;
                if (k != null && k.Active) l.Add(k);
            }
            return l;
        }

        // One fixed step: move bodies, hold them on colliders below, then trigger messages.
        internal static void Simulate(float dt)
        {
            var cols = Colliders();
            foreach (var c in Engine.components.ToArray())
            {
                var rb = c as Rigidbody;
                if (rb == null || !rb.gameObject.IsLive || !rb.gameObject.activeInHierarchy) continue;
                // The base is taken before a MovePosition, so a move down into a floor is held by it.
                var own = rb.GetComponent<Collider>();
                float before = own != null ? own.bounds.min.y : rb.transform.position.y;
                if (rb.movePos.HasValue) rb.transform.position = rb.movePos.Value;
                rb.movePos = null;
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
                if (rb.angularVelocity != Vector3.zero && !rb.freezeRotation)
                {
                    rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
                }
                // Contact is handled only by lifting a falling body onto the top of a box beneath
                // it; unlike Unity, sides and ceilings do not block it, and no OnCollision
                // messages are sent.
                if (rb.velocity.y > 0 || !rb.detectCollisions) continue;
                var b = own != null ? own.bounds : new Bounds(rb.transform.position, Vector3.zero);
                foreach (var s in cols)
                {
                    if (s.isTrigger || s.attachedRigidbody == rb) continue;
                    var sb = s.bounds;
                    float top = sb.max.y;
                    if (b.max.x < sb.min.x || b.min.x > sb.max.x || b.max.z < sb.min.z || b.min.z > sb.max.z) continue;
                    if (b.min.y > top || before < top - 1e-3f) continue;
                    rb.transform.position += new Vector3(0, top - b.min.y, 0);
                    rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                    b = own != null ? own.bounds : new Bounds(rb.transform.position, Vector3.zero);
                }
            }
            Triggers(Colliders());
        }

        static void Triggers(List<Collider> cols)
        {
            var now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
            var boxes = cols.ConvertAll(c => c.bounds);
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    var ra = a.attachedRigidbody;
                    var rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra == rb) continue;
                    if (!boxes[i].Intersects(boxes[j])) continue;
                    int x = a.GetInstanceID(), y = b.GetInstanceID();
                    now[x < y ? (long)x << 32 | (uint)y : (long)y << 32 | (uint)x] = new KeyValuePair<Collider, Collider>(a, b);
                }
            }
            foreach (var kv in pairs)
            {
                if (!now.ContainsKey(kv.Key) && kv.Value.Key.Active && kv.Value.Value.Active) Send(kv.Value, "OnTriggerExit");
            }
            foreach (var kv in now) Send(kv.Value, pairs.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            pairs.Clear();
            foreach (var kv in now) pairs[kv.Key] = kv.Value;
        }

        static void Send(KeyValuePair<Collider, Collider> p, string msg)
        {
            To(p.Key, p.Value, msg);
            To(p.Value, p.Key, msg);
        }

        static void To(Collider self, Collider other, string msg)
        {
            if (!self.Active || !other.Active) return;
            var go = self.gameObject;
            Notify(go, other, msg);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go) Notify(rb.gameObject, other, msg);
        }

        static void Notify(GameObject go, Collider other, string msg)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, msg, other);
            }
        }

        // ---- queries ----
        internal static RaycastHit Hit(Collider c, Ray ray, float d, float radius)
        {
            var p = ray.GetPoint(d);
            var b = c.bounds;
            var q = p - b.center;
            var n = Vector3.zero;
            float best = -1;
            for (int i = 0; i < 3; i++)
            {
                float e = b.extents[i] + radius, f = Mathf.Abs(q[i]) / (e > 0 ? e : 1);
                if (f > best) { best = f; n = Vector3.zero; n[i] = Mathf.Sign(q[i]); }
            }
            // A sphere touches the box at the box's point nearest its centre.
            return new RaycastHit { point = radius > 0 ? b.ClosestPoint(p) : p, normal = n, distance = d, collider = c };
        }

        static bool Cast(Ray ray, float radius, out RaycastHit hit, float max, int mask)
        {
            hit = new RaycastHit();
            bool got = false;
            foreach (var c in Colliders())
            {
                if ((mask & 1 << c.gameObject.layer) == 0) continue;
                var b = c.bounds;
                b.extents += Vector3.one * radius;
                float d;
                if (!b.IntersectRay(ray, out d) || d > max || got && d >= hit.distance) continue;
                hit = Hit(c, ray, d, radius);
                got = true;
            }
            return got;
        }

        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float max = Mathf.Infinity, int mask = DefaultRaycastLayers)
        {
            return Cast(new Ray(origin, dir), 0, out hit, max, mask);
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float max = Mathf.Infinity, int mask = DefaultRaycastLayers)
        {
            return Cast(ray, 0, out hit, max, mask);
        }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 dir, out RaycastHit hit, float max = Mathf.Infinity, int mask = DefaultRaycastLayers)
        {
            return Cast(new Ray(origin, dir), radius, out hit, max, mask);
        }
        public static bool CheckSphere(Vector3 p, float radius, int mask = DefaultRaycastLayers)
        {
            return Colliders().Exists(c => (mask & 1 << c.gameObject.layer) != 0 && c.bounds.SqrDistance(p) <= radius * radius);
        }
    }
}
