// Stand-in for Unity's Physics: the fixed step (bodies, push-out, trigger/collision messages) and casts against collider boxes (triggers included).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        /// <summary>
        /// Here this is always the collider's own object. Unity returns the other rigidbody's
        /// object when there is one, which differs when the collider sits on a child of its body.
        /// </summary>
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        const float Skin = 0.001f;
        static Dictionary<long, Pair> pairs = new Dictionary<long, Pair>();

        class Pair { public Collider a, b; public bool trigger; public Vector3 point, normal; }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        internal static void Reset()
        {
            pairs.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        // The world-space box around a local box put through the transform.
        internal static Bounds WorldBox(Transform t, Bounds local)
        {
            Vector3 mn = local.min, mx = local.max;
            var b = new Bounds(t.TransformPoint(mn), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
            return b;
        }

        static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        internal static void Simulate(float dt)
        {
            var bodies = Object.FindObjectsOfType<Rigidbody>();
            foreach (var rb in bodies)
                if (rb != null) rb.Step(dt);
            var joined = new HashSet<(Rigidbody, Rigidbody)>();
            foreach (var j in Object.FindObjectsOfType<FixedJoint>())
            {
                j.Hold();
                Rigidbody own = j.GetComponent<Rigidbody>();
                if (j.connectedBody != null && own != null) { joined.Add((own, j.connectedBody)); joined.Add((j.connectedBody, own)); }
            }

            var cols = LiveColliders();
            int n = cols.Count;
            var box = new Bounds[n];
            var body = new Rigidbody[n];
            for (int i = 0; i < n; i++) { box[i] = cols[i].bounds; body[i] = cols[i].attachedRigidbody; }
            var order = new int[n];
            for (int i = 0; i < n; i++) order[i] = i;
            Array.Sort(order, (p, q) => box[p].min.x.CompareTo(box[q].min.x));

            var now = new Dictionary<long, Pair>();
            for (int oi = 0; oi < n; oi++)
            {
                int i = order[oi];
                for (int oj = oi + 1; oj < n; oj++)
                {
                    int j = order[oj];
                    if (box[j].min.x > box[i].max.x + Skin) break;
                    Rigidbody ri = body[i], rj = body[j];
                    // Layers play no part in pairing here, whereas Unity skips pairs whose layers
                    // the layer collision matrix keeps apart.
                    if (ri == null && rj == null || ri == rj || joined.Contains((ri, rj))) continue;
                    if (ri != null && !ri.detectCollisions || rj != null && !rj.detectCollisions) continue;
                    Collider a = cols[i], b = cols[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool di = ri != null && ri.IsDynamic, dj = rj != null && rj.IsDynamic;
                    if (!trigger && !di && !dj) continue;
                    Vector3 overlap;
                    if (!Overlap(box[i], box[j], out overlap)) continue;
                    int axis = MinAxis(overlap, null);
                    var pair = new Pair { a = a, b = b, trigger = trigger };
                    if (!trigger && overlap.x > 0f && overlap.y > 0f && overlap.z > 0f)
                    {
                        int pushAxis = MinAxis(overlap, di ? ri : rj);
                        if (pushAxis >= 0)
                        {
                            axis = pushAxis;
                            float sign = box[i].center[axis] >= box[j].center[axis] ? 1f : -1f, share = di && dj ? 0.5f : 1f;
                            if (di) Push(ri, cols, box, body, axis, sign * overlap[axis] * share);
                            if (dj) Push(rj, cols, box, body, axis, -sign * overlap[axis] * share);
                            Overlap(box[i], box[j], out overlap);
                        }
                    }
                    // This gives a single contact at the centre of the two boxes' overlap, while
                    // Unity reports points on the shapes' surfaces, often several per pair.
                    Vector3 mn = Vector3.Max(box[i].min, box[j].min), mx = Vector3.Min(box[i].max, box[j].max);
                    pair.point = (mn + mx) * 0.5f;
                    var normal = Vector3.zero;
                    normal[axis] = box[i].center[axis] >= box[j].center[axis] ? 1f : -1f;
                    pair.normal = normal;
                    now[Key(a, b)] = pair;
                }
            }

            var old = pairs;
            pairs = now;
            foreach (var kv in now)
            {
                Pair p = kv.Value;
                bool stay = old.TryGetValue(kv.Key, out Pair was) && was.trigger == p.trigger;
                Dispatch(p, p.trigger ? (stay ? "OnTriggerStay" : "OnTriggerEnter") : (stay ? "OnCollisionStay" : "OnCollisionEnter"));
            }
            foreach (var kv in old)
            {
                Pair p = kv.Value;
                if (now.ContainsKey(kv.Key) || p.a == null || p.b == null || !p.a.enabled || !p.b.enabled
                    || !p.a.gameObject.activeInHierarchy || !p.b.gameObject.activeInHierarchy) continue;
                Dispatch(p, p.trigger ? "OnTriggerExit" : "OnCollisionExit");
            }
            foreach (var rb in bodies)
                if (rb != null) rb.EndStep();
        }

        static bool Overlap(Bounds a, Bounds b, out Vector3 o)
        {
            o = Vector3.Min(a.max, b.max) - Vector3.Max(a.min, b.min);
            return o.x >= -Skin && o.y >= -Skin && o.z >= -Skin;
        }

        // The axis of least overlap; with a body, only the axes its constraints leave free.
        static int MinAxis(Vector3 o, Rigidbody rb)
        {
            Vector3 free = rb != null ? rb.Freeze(Vector3.one, RigidbodyConstraints.FreezePositionX) : Vector3.one;
            int best = -1;
            for (int k = 0; k < 3; k++)
                if (free[k] != 0f && (best < 0 || o[k] < o[best])) best = k;
            return best;
        }

        /// <summary>
        /// Depenetration here moves the transform straight out along one world axis and zeroes any
        /// velocity heading into the contact. Unity's solver works from the real shapes, with
        /// friction and bounce.
        /// </summary>
        static void Push(Rigidbody rb, List<Collider> cols, Bounds[] box, Rigidbody[] body, int axis, float amount)
        {
            var d = Vector3.zero;
            d[axis] = amount;
            rb.transform.position += d;
            var v = rb.velocity;
            if (v[axis] * amount < 0f) { v[axis] = 0f; rb.velocity = v; }
            for (int k = 0; k < cols.Count; k++)
                if (body[k] == rb) box[k].center += d;
        }

        static void Dispatch(Pair p, string message)
        {
            if (p.trigger)
            {
                Send(p.a, message, p.b);
                Send(p.b, message, p.a);
                return;
            }
            Send(p.a, message, MakeCollision(p.a, p.b, p.point, p.normal, message));
            Send(p.b, message, MakeCollision(p.b, p.a, p.point, -p.normal, message));
        }

        static Collision MakeCollision(Collider self, Collider other, Vector3 point, Vector3 normal, string message)
        {
            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            bool exit = message == "OnCollisionExit";
            return new Collision
            {
                collider = other,
                relativeVelocity = (rs != null ? rs.velocity : Vector3.zero) - (ro != null ? ro.velocity : Vector3.zero),
                contacts = exit ? new ContactPoint[0] : new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } }
            };
        }

        // Unity's message to every script on the collider's object, and on its rigidbody's object when that is another one.
        static void Send(Collider self, string message, object arg)
        {
            if (self == null) return;
            SendToObject(self.gameObject, message, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) SendToObject(rb.gameObject, message, arg);
        }

        static void SendToObject(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                var m = mb == null ? null : Runtime.Method(mb.GetType(), message, -1);
                if (m != null && (m.param == null || m.param.IsInstanceOfType(arg))) Runtime.Invoke(mb, m, arg);
            }
        }

        // Ray against one box: the entry distance and the face normal; false when the ray starts inside or misses.
        internal static bool Cast(Bounds b, Collider c, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            Vector3 o = ray.origin, d = ray.direction, mn = b.min, mx = b.max;
            for (int k = 0; k < 3; k++)
            {
                if (Math.Abs(d[k]) < 1e-8f)
                {
                    if (o[k] < mn[k] || o[k] > mx[k]) return false;
                    continue;
                }
                float t1 = (mn[k] - o[k]) / d[k], t2 = (mx[k] - o[k]) / d[k];
                if (Math.Min(t1, t2) > tMin) { tMin = Math.Min(t1, t2); axis = k; }
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (axis < 0 || tMin > tMax || tMin < 0f || tMin > maxDistance) return false;
            var n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            hit = new RaycastHit { point = ray.GetPoint(tMin), normal = n, distance = tMin, collider = c };
            return true;
        }

        static List<RaycastHit> CastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                // The box grows by the radius on every side, so its edges and corners stay square
                // rather than rounded as a swept sphere's would be.
                b.Expand(radius * 2f);
                RaycastHit hit;
                if (!Cast(b, c, ray, maxDistance, out hit)) continue;
                if (radius > 0f) hit.point -= hit.normal * radius;
                hits.Add(hit);
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        static bool First(Ray ray, float radius, float maxDistance, int layerMask, out RaycastHit hit)
        {
            var hits = CastAll(ray, radius, maxDistance, layerMask);
            hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return First(ray, 0f, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return First(new Ray(origin, direction), 0f, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return First(new Ray(origin, direction), 0f, maxDistance, layerMask, out hit);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return First(new Ray(origin, direction), radius, maxDistance, layerMask, out hitInfo);
        }
    }

    public struct LayerMask
    {
        internal static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
    }
}
