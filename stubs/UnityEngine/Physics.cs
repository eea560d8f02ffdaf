// Stand-in for Unity's physics: colliders are boxes (oriented with their transform for raycasts,
// their world bounds for overlaps); Physics.Raycast/RaycastAll test them; OnTriggerEnter/Exit are
// sent when bounds meet and part, OnCollisionEnter when solid bounds meet and one body moves by
// physics; Rigidbody moves by its velocity (and gravity when not kinematic) and takes
// MovePosition/MoveRotation; a SpringJoint pulls its body toward its anchor. No collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> s_Layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        int m_Mask;
        public static implicit operator int(LayerMask m) { return m.m_Mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }
        /// <summary>Layers are named on first use (the project's tag manager is not here).</summary>
        public static int NameToLayer(string name)
        {
            int i = s_Layers.IndexOf(name);
            if (i >= 0) return i;
            if (s_Layers.Count >= 32) return -1;
            s_Layers.Add(name);
            return s_Layers.Count - 1;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    /// <summary>What OnCollisionEnter gets: the other collider.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        /// <summary>The box in the collider's own space.</summary>
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }
        public Bounds bounds
        {
            get
            {
                Bounds l = LocalBox;
                // The transform's world pose once, for the centre and the eight corners.
                Vector3 position = transform.position, scale = transform.lossyScale;
                Quaternion rotation = transform.rotation;
                var b = new Bounds(position + rotation * Vector3.Scale(scale, l.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(position + rotation * Vector3.Scale(scale, l.center + Vector3.Scale(l.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }

        internal bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            Vector3 scale = transform.lossyScale;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Bounds l = LocalBox;
            var box = new Bounds(Vector3.Scale(l.center, scale), Vector3.Scale(l.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z))));
            var local = new Ray(inv * (ray.origin - transform.position), inv * ray.direction);
            float d;
            if (!box.IntersectRay(local, out d) || d > maxDistance) return false;
            Vector3 p = local.GetPoint(d), rel = p - box.center, n = Vector3.zero;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float gap = Mathf.Abs(Mathf.Abs(rel[i]) - box.extents[i]);
                if (gap < best) { best = gap; n = Vector3.zero; n[i] = Mathf.Sign(rel[i]); }
            }
            hit = new RaycastHit { point = ray.GetPoint(d), normal = transform.rotation * n, distance = d, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
    }


    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        /// <summary>False: its colliders raise no collision or trigger messages.</summary>
        public bool detectCollisions = true;
        internal Vector3? m_MoveTo;
        internal Quaternion? m_RotateTo;

        public void MovePosition(Vector3 p) { m_MoveTo = p; }
        public void MoveRotation(Quaternion r) { m_RotateTo = r; }
        /// <summary>A force over one physics step: the velocity changes by force / mass * fixedDeltaTime.</summary>
        public void AddForce(Vector3 force)
        {
            if (!isKinematic) velocity += force / mass * Time.fixedDeltaTime;
        }
    }

    /// <summary>A spring from the body's anchor to the connected body's anchor (or, with no
    /// connected body, to the point in the world where the anchor was when the joint first ran).</summary>
    [RequireComponent(typeof(Rigidbody))]
    public class SpringJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor = Vector3.zero;
        public Vector3 connectedAnchor;
        public float spring = 10f;
        public float damper = 0.2f;
        [NonSerialized] bool m_Anchored;

        /// <summary>Backward Euler on the body's velocity, so stiff springs on light bodies stay
        /// stable: v' = (m v + dt k (target - p) - dt c v_rel) / (m + dt c + dt^2 k).</summary>
        internal void Apply(float dt)
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body == null || body.isKinematic) return;
            Vector3 p = transform.TransformPoint(anchor);
            if (!m_Anchored && connectedBody == null) { connectedAnchor = p; m_Anchored = true; }
            Vector3 target = connectedBody != null ? connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;
            Vector3 other = connectedBody != null ? connectedBody.velocity : Vector3.zero;
            float m = body.mass;
            body.velocity = (body.velocity * m + (target - p) * (dt * spring) + other * (dt * damper)) / (m + dt * damper + dt * dt * spring);
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders()
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled) yield return c;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            RaycastHit[] all = RaycastAll(ray, distance, layerMask);
            hit = all.Length > 0 ? all[0] : new RaycastHit();
            return all.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            return RaycastAll(new Ray(origin, direction), distance, layerMask);
        }
        /// <summary>Hits nearest first; triggers count, as by Unity's default.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                RaycastHit h;
                if (c.Raycast(ray, out h, distance)) hits.Add(h);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>One physics step: bodies move, then enter/exit messages for meeting bounds.</summary>
        internal static void Reset() { s_Touching.Clear(); }

        internal static void Simulate(float dt)
        {
            foreach (SpringJoint j in Object.FindObjectsOfType<SpringJoint>()) j.Apply(dt);
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.m_MoveTo.HasValue) { rb.transform.position = rb.m_MoveTo.Value; rb.m_MoveTo = null; }
                if (rb.m_RotateTo.HasValue) { rb.transform.rotation = rb.m_RotateTo.Value; rb.m_RotateTo = null; }
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
            }
            var colliders = new List<Collider>(Colliders());
            // Each collider's bounds and body, once per step (nothing moves while pairs are tested).
            var bounds = new Bounds[colliders.Count];
            var bodies = new Rigidbody[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) { bounds[i] = colliders[i].bounds; bodies[i] = colliders[i].attachedRigidbody; }
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
                    if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) continue;
                    if (bounds[i].Intersects(bounds[j])) now.Add(a.m_InstanceID < b.m_InstanceID ? (a, b) : (b, a));
                }
            foreach (var pair in now)
                if (!s_Touching.Contains(pair)) Contact(pair.Item1, pair.Item2, true);
            foreach (var pair in s_Touching)
                if (!now.Contains(pair) && pair.Item1 && pair.Item2) Contact(pair.Item1, pair.Item2, false);
            s_Touching.Clear();
            s_Touching.UnionWith(now);
        }

        static void Contact(Collider a, Collider b, bool enter)
        {
            if (a.isTrigger || b.isTrigger)
            {
                string m = enter ? "OnTriggerEnter" : "OnTriggerExit";
                Notify(a, m, b);
                Notify(b, m, a);
            }
            else if (enter && (Dynamic(a) || Dynamic(b)))
            {
                Notify(a, "OnCollisionEnter", new Collision { collider = b });
                Notify(b, "OnCollisionEnter", new Collision { collider = a });
            }
        }
        /// <summary>Solid colliders report collisions only when one of them moves by physics.</summary>
        static bool Dynamic(Collider c) { Rigidbody rb = c.attachedRigidbody; return rb != null && !rb.isKinematic; }

        /// <summary>The collider's object gets the message, and the rigidbody's object when that is another.</summary>
        static void Notify(Collider self, string message, object arg)
        {
            if (!self) return;
            Engine.Send(self.gameObject, message, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) Engine.Send(rb.gameObject, message, arg);
        }
    }
}
