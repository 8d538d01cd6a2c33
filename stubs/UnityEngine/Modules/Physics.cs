// Stand-in for Unity's physics module: box colliders in world space from their transforms, ray/line casts,
// overlap queries and trigger messages. There are no forces: a Rigidbody only marks what moves (kinematic).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public abstract class Collider : Component
    {
        internal static readonly List<Collider> s_All = new List<Collider>();
        public bool enabled { get; set; } = true; // a property, as in Unity: SaveLoadComponents finds it by reflection
        public bool isTrigger;
        protected Collider() { s_All.Add(this); }

        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
        /// <summary>The world-space box that holds the collider.</summary>
        public Bounds bounds
        {
            get
            {
                var b = World();
                var e = Vector3.zero;
                for (int i = 0; i < 3; i++) e += Abs(b.axis[i] * b.half[i]);
                return new Bounds(b.center, e * 2);
            }
        }
        internal bool Live => !m_Destroyed && enabled && gameObject.activeInHierarchy && gameObject.InLoadedScene;
        internal override void OnComponentDestroy() => s_All.Remove(this);

        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalSize { get; }
        static Vector3 Abs(Vector3 v) => new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));

        /// <summary>An oriented box: centre, unit axes and half sizes along them.</summary>
        internal struct Box { public Vector3 center; public Vector3[] axis; public float[] half; }
        internal Box World()
        {
            var t = transform; var r = t.rotation; var s = t.lossyScale; var size = LocalSize;
            return new Box
            {
                center = t.TransformPoint(LocalCenter),
                axis = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
                half = new[] { Mathf.Abs(s.x * size.x) / 2, Mathf.Abs(s.y * size.y) / 2, Mathf.Abs(s.z * size.z) / 2 },
            };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    /// <summary>Kinematic only: the body goes where it is moved.</summary>
    public class Rigidbody : Component
    {
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
    }

    public class Joint : Component
    {
        public Vector3 connectedAnchor;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static bool queriesHitTriggers { get; set; } = true;
        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Query(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            return Collider.s_All.ToList().Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger));
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hit = default;
            var dir = direction.normalized;
            float best = maxDistance;
            bool any = false;
            foreach (var c in Query(layerMask, q))
                if (RayBox(c.World(), origin, dir, out float d) && d <= best)
                {
                    best = d; any = true;
                    hit = new RaycastHit { collider = c, distance = d, point = origin + dir * d };
                }
            return any;
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, q);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(start, end - start, out hit, (end - start).magnitude, layerMask, q);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Linecast(start, end, out _, layerMask, q);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Query(layerMask, q).Where(c =>
            {
                var b = c.World(); var d = position - b.center; var closest = b.center;
                for (int i = 0; i < 3; i++) closest += b.axis[i] * Mathf.Clamp(Vector3.Dot(d, b.axis[i]), -b.half[i], b.half[i]);
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var box = new Collider.Box
            {
                center = center,
                axis = new[] { orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward },
                half = new[] { Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z) },
            };
            return Query(layerMask, q).Where(c => Overlap(box, c.World())).ToArray();
        }

        /// <summary>Slab test in the box's frame; a ray starting inside the box or on its face does not hit it, as in Unity.</summary>
        static bool RayBox(Collider.Box b, Vector3 o, Vector3 dir, out float dist)
        {
            dist = 0;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            var p = o - b.center;
            for (int i = 0; i < 3; i++)
            {
                float e = Vector3.Dot(p, b.axis[i]), f = Vector3.Dot(dir, b.axis[i]);
                if (Mathf.Abs(f) < 1e-7f) { if (Mathf.Abs(e) > b.half[i]) return false; continue; }
                float t1 = (-b.half[i] - e) / f, t2 = (b.half[i] - e) / f;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Mathf.Max(tmin, t1);
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin <= 0) return false;
            dist = tmin;
            return true;
        }

        /// <summary>Separating-axis test of two oriented boxes.</summary>
        static bool Overlap(Collider.Box a, Collider.Box b)
        {
            var axes = new List<Vector3>(a.axis.Concat(b.axis));
            foreach (var x in a.axis) foreach (var y in b.axis) { var c = Vector3.Cross(x, y); if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized); }
            var d = b.center - a.center;
            foreach (var ax in axes)
            {
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++) { ra += a.half[i] * Mathf.Abs(Vector3.Dot(a.axis[i], ax)); rb += b.half[i] * Mathf.Abs(Vector3.Dot(b.axis[i], ax)); }
                if (Mathf.Abs(Vector3.Dot(d, ax)) > ra + rb) return false;
            }
            return true;
        }

        /// <summary>
        /// The frame's physics step, called once a frame by the engine loop. It first moves the agents, then sends
        /// OnTriggerExit, then Enter/Stay, as Unity does: for a pair of overlapping colliders, at least one a trigger and
        /// at least one with a Rigidbody; last it steps the other modules that move on their own (animators, sounds, web requests).
        /// </summary>
        internal static void Simulate(float step)
        {
            AI.NavMeshAgent.StepAll();
            Collider.s_All.RemoveAll(c => c.m_Destroyed);
            var live = Collider.s_All.Where(c => c.Live).Select(c => (c, box: c.World(), rb: c.attachedRigidbody)).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in live)
            {
                if (a.rb == null) continue;
                foreach (var b in live)
                    if (a.c != b.c && (a.c.isTrigger || b.c.isTrigger) && a.rb != b.rb
                        && (b.rb == null || a.c.GetInstanceID() < b.c.GetInstanceID()) && Overlap(a.box, b.box))
                        now.Add((a.c, b.c));
            }
            foreach (var p in s_Touching.Where(p => !now.Contains(p)).ToList()) Send(p, "OnTriggerExit");
            foreach (var p in now) Send(p, s_Touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            s_Touching.Clear();
            s_Touching.UnionWith(now);
            Animator.StepAll();
            AudioSource.StepAll();
            Networking.UnityWebRequest.StepAll();
        }

        static void Send((Collider a, Collider b) p, string message)
        {
            Deliver(p.a, p.b, message);
            Deliver(p.b, p.a, message);
        }
        static void Deliver(Collider to, Collider other, string message)
        {
            if (!to.Live || !other.Live) return;
            to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            var rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }

    public abstract class Collider2D : Component
    {
        public Vector2 offset;
        public abstract bool OverlapPoint(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override bool OverlapPoint(Vector2 point)
        {
            var p = transform.InverseTransformPoint(point);
            return Mathf.Abs(p.x - offset.x) <= size.x / 2 && Mathf.Abs(p.y - offset.y) <= size.y / 2;
        }
    }
}
