// Stand-in for the Unity engine (UnityEngine): physics over sphere and box colliders (overlap messages each fixed step, raycasts) and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        internal Vector3 w_Center;   // world shape, refreshed by UpdateShape
        internal float w_Bound;      // radius of a sphere holding the shape
        internal Rigidbody w_Body;
        internal bool w_InStep;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        internal bool Live { get { return !m_Destroyed && m_Enabled && m_GameObject.activeInHierarchy; } }

        internal Rigidbody FindBody()
        {
            for (Transform t = transform; (object)t != null; t = t.m_Parent)
            {
                Rigidbody body = t.m_GameObject.GetComponent<Rigidbody>();
                if ((object)body != null) return body;
            }
            return null;
        }

        internal virtual void UpdateShape() { }
        internal virtual Vector3 ClosestPoint(Vector3 p) { return w_Center; }
        internal virtual bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        internal float w_Radius;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override void UpdateShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            w_Center = t.TransformPoint(m_Center);
            w_Radius = w_Bound = Mathf.Abs(m_Radius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 d = p - w_Center;
            float m = d.magnitude;
            return m <= w_Radius ? p : w_Center + d * (w_Radius / m);
        }

        internal override bool Raycast(Vector3 o, Vector3 d, float maxDistance, out float distance)
        {
            distance = 0f;
            Vector3 m = o - w_Center;
            float c = Vector3.Dot(m, m) - w_Radius * w_Radius;
            if (c <= 0f) return false;   // starts inside
            float b = Vector3.Dot(m, d);
            float disc = b * b - c;
            if (b > 0f || disc < 0f) return false;
            distance = -b - MathF.Sqrt(disc);
            return distance <= maxDistance;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        internal Vector3[] w_Axes = new Vector3[3];
        internal float[] w_Half = new float[3];

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override void UpdateShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Quaternion r = t.rotation;
            w_Center = t.TransformPoint(m_Center);
            w_Axes[0] = r * Vector3.right;
            w_Axes[1] = r * Vector3.up;
            w_Axes[2] = r * Vector3.forward;
            w_Half[0] = Mathf.Abs(m_Size.x * s.x) * 0.5f;
            w_Half[1] = Mathf.Abs(m_Size.y * s.y) * 0.5f;
            w_Half[2] = Mathf.Abs(m_Size.z * s.z) * 0.5f;
            w_Bound = MathF.Sqrt(w_Half[0] * w_Half[0] + w_Half[1] * w_Half[1] + w_Half[2] * w_Half[2]);
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 d = p - w_Center, q = w_Center;
            for (int i = 0; i < 3; i++) q += w_Axes[i] * Mathf.Clamp(Vector3.Dot(d, w_Axes[i]), -w_Half[i], w_Half[i]);
            return q;
        }

        internal override bool Raycast(Vector3 o, Vector3 d, float maxDistance, out float distance)
        {
            distance = 0f;
            Vector3 rel = o - w_Center;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float p = Vector3.Dot(rel, w_Axes[i]), v = Vector3.Dot(d, w_Axes[i]);
                if (Mathf.Abs(p) > w_Half[i]) inside = false;
                if (Mathf.Abs(v) < 1e-9f)
                {
                    if (Mathf.Abs(p) > w_Half[i]) return false;
                    continue;
                }
                float t1 = (-w_Half[i] - p) / v, t2 = (w_Half[i] - p) / v;
                float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                tMin = Mathf.Max(tMin, near);
                tMax = Mathf.Min(tMax, far);
                if (tMin > tMax) return false;
            }
            if (inside || tMin < 0f || tMin > maxDistance) return false;
            distance = tMin;
            return true;
        }
    }

    /// <summary>
    /// Rigidbody has no members in this stub. It only marks which colliders belong to a body.
    /// Unlike Unity, nothing here applies gravity, forces, velocity or mass, or moves a body.
    /// </summary>
    public class Rigidbody : Component
    {
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point;
        public Vector3 point { get { return m_Point; } }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal ContactPoint[] m_Contacts;

        public Collider collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Collider.gameObject; } }
        public ContactPoint[] contacts { get { return (ContactPoint[])m_Contacts.Clone(); } }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } }
        public float distance { get { return m_Distance; } }
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        static int s_NextLayer = 8;

        [SerializeField] int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

        // Unity's built-in names, and the next free user layer for any other name.
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name that is not set up as a layer in the project. This stub
            // instead gives any unknown name the next free layer from 8 upward on its first use.
            // The number a name gets therefore depends on the order of calls over the whole run,
            // and -1 comes only once layers 8 to 31 are used up.
            int layer;
            if (s_Layers.TryGetValue(layerName, out layer)) return layer;
            if (s_NextLayer > 31) return -1;
            s_Layers[layerName] = s_NextLayer;
            return s_NextLayer++;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool queriesHitTriggers = true;

        struct Pair
        {
            public Collider a, b;
            public bool trigger;
            public Vector3 point;
        }

        static Dictionary<long, Pair> s_Pairs = new Dictionary<long, Pair>(), s_Next = new Dictionary<long, Pair>();
        static readonly List<Collider> s_Live = new List<Collider>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            Vector3 origin = ray.origin, direction = ray.direction.normalized;
            bool found = false;
            foreach (Collider c in Engine.s_Colliders)
            {
                if (!c.Live || ((1 << c.m_GameObject.layer) & layerMask) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
                c.UpdateShape();
                float distance;
                if (!c.Raycast(origin, direction, maxDistance, out distance)) continue;
                maxDistance = distance;
                hitInfo.m_Collider = c;
                hitInfo.m_Distance = distance;
                hitInfo.m_Point = origin + direction * distance;
                found = true;
            }
            return found;
        }

        internal static void Clear()
        {
            s_Pairs.Clear();
            s_Next.Clear();
            s_Live.Clear();
            queriesHitTriggers = true;
        }

        // One fixed step: the overlapping pairs in which a body takes part, then the enter/exit messages.
        internal static void Simulate()
        {
            // Unlike Unity, a step sends only OnTriggerEnter, OnTriggerExit and OnCollisionEnter.
            // There is no Stay message and no OnCollisionExit, and overlapping bodies are never
            // pushed apart.
            s_Live.Clear();
            foreach (Collider c in Engine.s_Colliders)
            {
                c.w_InStep = c.Live;
                if (!c.w_InStep) continue;
                c.UpdateShape();
                c.w_Body = c.FindBody();
                s_Live.Add(c);
            }
            s_Next.Clear();
            foreach (Collider a in s_Live)
            {
                if ((object)a.w_Body == null) continue;
                foreach (Collider b in s_Live)
                {
                    if (ReferenceEquals(a, b)) continue;
                    if ((object)b.w_Body != null && (ReferenceEquals(a.w_Body, b.w_Body) || b.m_Id < a.m_Id)) continue;
                    long key = a.m_Id < b.m_Id ? ((long)a.m_Id << 32) | (uint)b.m_Id : ((long)b.m_Id << 32) | (uint)a.m_Id;
                    if (s_Next.ContainsKey(key)) continue;
                    Vector3 point;
                    if (!Overlap(a, b, out point)) continue;
                    s_Next[key] = new Pair { a = a, b = b, trigger = a.isTrigger || b.isTrigger, point = point };
                }
            }
            List<Pair> exits = new List<Pair>(), enters = new List<Pair>();
            foreach (KeyValuePair<long, Pair> old in s_Pairs)
                if (!s_Next.ContainsKey(old.Key) && old.Value.trigger && old.Value.a.w_InStep && old.Value.b.w_InStep) exits.Add(old.Value);
            foreach (KeyValuePair<long, Pair> now in s_Next)
                if (!s_Pairs.ContainsKey(now.Key)) enters.Add(now.Value);
            Dictionary<long, Pair> swap = s_Pairs;
            s_Pairs = s_Next;
            s_Next = swap;

            foreach (Pair p in exits)
            {
                Notify(p.a, Msg.OnTriggerExit, p.b);
                Notify(p.b, Msg.OnTriggerExit, p.a);
            }
            foreach (Pair p in enters)
            {
                if (p.trigger)
                {
                    Notify(p.a, Msg.OnTriggerEnter, p.b);
                    Notify(p.b, Msg.OnTriggerEnter, p.a);
                }
                else
                {
                    Notify(p.a, Msg.OnCollisionEnter, MakeCollision(p.b, p.point));
                    Notify(p.b, Msg.OnCollisionEnter, MakeCollision(p.a, p.point));
                }
            }
        }

        static Collision MakeCollision(Collider other, Vector3 point)
        {
            return new Collision { m_Collider = other, m_Contacts = new[] { new ContactPoint { m_Point = point } } };
        }

        // The message goes to the collider's object and to its rigidbody's object, disabled scripts included (as Unity does).
        static void Notify(Collider self, Msg msg, object arg)
        {
            GameObject go = self.m_GameObject;
            SendAll(go, msg, arg);
            Rigidbody body = self.w_Body;
            if ((object)body != null && !ReferenceEquals(body.m_GameObject, go)) SendAll(body.m_GameObject, msg, arg);
        }

        static void SendAll(GameObject go, Msg msg, object arg)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awake) Engine.Send(mb, msg, arg);
        }

        static bool Overlap(Collider a, Collider b, out Vector3 point)
        {
            point = Vector3.zero;
            float reach = a.w_Bound + b.w_Bound;
            if ((a.w_Center - b.w_Center).sqrMagnitude > reach * reach) return false;
            SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
            if (sa != null && sb != null)
            {
                point = sa.ClosestPoint(sb.w_Center);
                return true;   // the bounding test was the exact one
            }
            if (sa != null || sb != null)
            {
                SphereCollider s = sa ?? sb;
                Collider box = sa != null ? b : a;
                point = box.ClosestPoint(s.w_Center);
                return (point - s.w_Center).sqrMagnitude <= s.w_Radius * s.w_Radius;
            }
            BoxCollider ba = a as BoxCollider, bb = b as BoxCollider;
            if (ba == null || bb == null || !BoxesOverlap(ba, bb)) return false;
            // Unity reports contact points found by its physics solver. Here a box pair has one
            // contact point: the midpoint between each box's closest point to the other box's
            // centre.
            point = (ba.ClosestPoint(bb.w_Center) + bb.ClosestPoint(ba.w_Center)) * 0.5f;
            return true;
        }

        // Separating-axis test of two oriented boxes: their 3 + 3 face axes and the 9 cross products.
        static bool BoxesOverlap(BoxCollider a, BoxCollider b)
        {
            Vector3 t = b.w_Center - a.w_Center;
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis = i < 3 ? a.w_Axes[i] : i < 6 ? b.w_Axes[i - 3] : Vector3.Cross(a.w_Axes[(i - 6) / 3], b.w_Axes[(i - 6) % 3]);
                if (axis.sqrMagnitude < 1e-10f) continue;
                float ra = 0f, rb = 0f;
                for (int k = 0; k < 3; k++)
                {
                    ra += a.w_Half[k] * Mathf.Abs(Vector3.Dot(a.w_Axes[k], axis));
                    rb += b.w_Half[k] * Mathf.Abs(Vector3.Dot(b.w_Axes[k], axis));
                }
                if (Mathf.Abs(Vector3.Dot(t, axis)) > ra + rb) return false;
            }
            return true;
        }
    }
}
