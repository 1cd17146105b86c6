// Stand-in for the Unity engine's 2D physics, plain: rigid bodies under gravity and drag (kinematic
// ones move only by their velocity), distance joints that hold their length, circle, polygon and
// box colliders. Each fixed step finds the colliders that overlap (never two static ones, two on
// one body or two on bodies joined by a joint), sends OnTriggerEnter2D or OnCollisionEnter2D when a
// pair starts touching, and pushes a moving circle out of solid ground.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        /// <summary>
        /// Fixed and internal here, unlike Unity, where Physics2D.gravity is public and can be set.
        /// </summary>
        internal static readonly Vector2 gravity = new Vector2(0, -9.81f);
        internal static List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static List<Collider2D> colliders = new List<Collider2D>();
        internal static List<DistanceJoint2D> joints = new List<DistanceJoint2D>();
        static HashSet<long> touching = new HashSet<long>();

        internal static void Clear()
        {
            bodies.Clear();
            colliders.Clear();
            joints.Clear();
            touching.Clear();
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in bodies.ToArray())
                if (rb.Simulated) rb.Integrate(dt);
            foreach (DistanceJoint2D j in joints.ToArray())
                if (j.enabled && j.gameObject.activeInHierarchy && j.gameObject.IsLive) j.Hold();

            var active = new List<Collider2D>();
            foreach (Collider2D c in colliders)
            {
                c.contacts.Clear();
                if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.IsLive)
                {
                    c.Prepare();
                    active.Add(c);
                }
            }

            var now = new HashSet<long>();
            var started = new List<Contact>();
            for (int i = 0; i < active.Count; i++)
            {
                for (int k = i + 1; k < active.Count; k++)
                {
                    Collider2D a = active[i], b = active[k];
                    // Only pairs with no body on either side are skipped, so two kinematic bodies,
                    // or a kinematic body and a static collider, still get OnCollisionEnter2D,
                    // where Unity reports such pairs only with useFullKinematicContacts.
                    if (a.body == null && b.body == null) continue;
                    if (!a.box.Overlaps(b.box) || a.body == b.body || Joined(a.body, b.body)) continue;
                    Vector2 normal;
                    float depth;
                    if (!Overlap(a, b, out normal, out depth)) continue;
                    a.contacts.Add(b);
                    b.contacts.Add(a);
                    long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
                    now.Add(key);
                    var contact = new Contact { a = a, b = b, normal = normal, depth = depth };
                    // Solid pairs that Resolve does not cover, such as two dynamic bodies or a
                    // dynamic polygon on the ground, are reported but left overlapping, unlike
                    // Unity's solver, which separates them.
                    if (!a.isTrigger && !b.isTrigger) contact.Resolve();
                    if (!touching.Contains(key)) started.Add(contact);
                }
            }
            touching = now;

            // Only the enter messages are sent; the Stay and Exit messages that Unity also sends
            // never arrive here.
            foreach (Contact c in started)
            {
                if (c.a.isTrigger || c.b.isTrigger)
                {
                    Send(c.a, "OnTriggerEnter2D", c.b);
                    Send(c.b, "OnTriggerEnter2D", c.a);
                }
                else
                {
                    Send(c.a, "OnCollisionEnter2D", new Collision2D(c.b, c.a, c.normal));
                    Send(c.b, "OnCollisionEnter2D", new Collision2D(c.a, c.b, -c.normal));
                }
            }
        }

        static void Send(Collider2D to, string message, object value)
        {
            if (to.destroyed) return;
            to.gameObject.Send(message, value, true, false);
            if (to.body != null && to.body.gameObject != to.gameObject && !to.body.destroyed)
                to.body.gameObject.Send(message, value, true, false);
        }

        static bool Joined(Rigidbody2D a, Rigidbody2D b)
        {
            foreach (DistanceJoint2D j in joints)
                if (j.enabled && !j.destroyed && ((j.Body == a && j.connectedBody == b) || (j.Body == b && j.connectedBody == a)))
                    return true;
            return false;
        }

        // normal points from b towards a.
        static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            if (a.worldRadius > 0 && b.worldRadius > 0)
            {
                Vector2 d = a.worldCenter - b.worldCenter;
                depth = a.worldRadius + b.worldRadius - d.magnitude;
                normal = d.magnitude > 1E-05f ? d.normalized : new Vector2(0, 1);
                return depth > 0;
            }
            if (a.worldRadius > 0) return CircleInPolygon(a.worldCenter, a.worldRadius, b.worldPoints, out normal, out depth);
            if (b.worldRadius > 0)
            {
                bool hit = CircleInPolygon(b.worldCenter, b.worldRadius, a.worldPoints, out normal, out depth);
                normal = -normal;
                return hit;
            }
            normal = (Centre(a.worldPoints) - Centre(b.worldPoints)).normalized;
            depth = 0;
            return PolygonsOverlap(a.worldPoints, b.worldPoints);
        }

        // normal points from the polygon towards the circle's centre.
        static bool CircleInPolygon(Vector2 c, float r, Vector2[] poly, out Vector2 normal, out float depth)
        {
            float best = float.MaxValue;
            Vector2 closest = c;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 p = ClosestOnSegment(c, poly[i], poly[(i + 1) % poly.Length]);
                float d = Vector2.Distance(c, p);
                if (d < best)
                {
                    best = d;
                    closest = p;
                }
            }
            bool inside = Inside(c, poly);
            Vector2 away = best > 1E-05f ? (c - closest).normalized : new Vector2(0, 1);
            normal = inside ? -away : away;
            depth = inside ? r + best : r - best;
            return inside || best < r;
        }

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = Vector2.Dot(ab, ab);
            float t = len > 0 ? Math.Max(0, Math.Min(1, Vector2.Dot(p - a, ab) / len)) : 0;
            return a + ab * t;
        }

        static bool Inside(Vector2 p, Vector2[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        static bool PolygonsOverlap(Vector2[] a, Vector2[] b)
        {
            if (Inside(a[0], b) || Inside(b[0], a)) return true;
            for (int i = 0; i < a.Length; i++)
                for (int k = 0; k < b.Length; k++)
                    if (Cross(a[i], a[(i + 1) % a.Length], b[k], b[(k + 1) % b.Length])) return true;
            return false;
        }

        static bool Cross(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            float d1 = Side(q1, q2, p1), d2 = Side(q1, q2, p2), d3 = Side(p1, p2, q1), d4 = Side(p1, p2, q2);
            return ((d1 > 0) != (d2 > 0)) && ((d3 > 0) != (d4 > 0));
        }

        static float Side(Vector2 a, Vector2 b, Vector2 p) { return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x); }

        static Vector2 Centre(Vector2[] poly)
        {
            Vector2 sum = Vector2.zero;
            foreach (Vector2 p in poly) sum += p;
            return sum / poly.Length;
        }

        class Contact
        {
            public Collider2D a, b;
            public Vector2 normal;
            public float depth;

            // A moving circle on a dynamic body is pushed out of solid ground (a static collider or
            // a kinematic body) and loses the speed it had into it.
            public void Resolve()
            {
                if (Movable(a, b)) Push(a.body, normal);
                else if (Movable(b, a)) Push(b.body, -normal);
            }

            static bool Movable(Collider2D c, Collider2D ground)
            {
                return c.worldRadius > 0 && c.body != null && !c.body.isKinematic && (ground.body == null || ground.body.isKinematic);
            }

            void Push(Rigidbody2D rb, Vector2 n)
            {
                rb.position += n * depth;
                float into = Vector2.Dot(rb.velocity, n);
                if (into < 0) rb.velocity -= n * into;
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1;
        public float drag;
        public float mass = 1;
        public bool freezeRotation;
        [NonSerialized] Vector2 force;
        [NonSerialized] float torque;

        internal override void Added() { Physics2D.bodies.Add(this); }
        internal override void Removed() { Physics2D.bodies.Remove(this); }

        internal bool Simulated { get { return !destroyed && gameObject.activeInHierarchy && gameObject.IsLive; } }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void AddForce(Vector2 f) { force += f; }
        public void AddTorque(float t) { torque += t; }

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                velocity *= 1 / (1 + drag * dt);
                // Torque is divided by mass, unlike Unity, which divides by the body's rotational
                // inertia.
                angularVelocity += torque / mass * dt * 180 / Mathf.PI;
            }
            force = Vector2.zero;
            torque = 0;
            if (freezeRotation) angularVelocity = 0;
            position += velocity * dt;
            if (angularVelocity != 0)
            {
                Vector3 e = transform.eulerAngles;
                transform.eulerAngles = new Vector3(e.x, e.y, e.z + angularVelocity * dt);
            }
        }
    }

    public class DistanceJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        /// <summary>
        /// Stays at 1 unless set, where Unity by default works the distance out from the bodies'
        /// positions when the joint starts.
        /// </summary>
        public float distance = 1;

        internal override void Added() { Physics2D.joints.Add(this); }
        internal override void Removed() { Physics2D.joints.Remove(this); }

        internal Rigidbody2D Body { get { return GetComponentInParent<Rigidbody2D>(); } }

        // Keeps the bodies `distance` apart, moving the dynamic ones, and takes away the speed
        // that would pull them apart.
        internal void Hold()
        {
            Rigidbody2D a = Body, b = connectedBody;
            // With no connectedBody nothing is held, unlike Unity, which then ties the body to a
            // fixed point in the world.
            if (a == null || b == null || !b.Simulated) return;
            Vector2 d = b.position - a.position;
            float len = d.magnitude;
            if (len < 1E-05f) return;
            Vector2 n = d / len;
            float error = len - distance;
            bool moveA = !a.isKinematic, moveB = !b.isKinematic;
            if (moveA && moveB)
            {
                a.position += n * error / 2;
                b.position -= n * error / 2;
            }
            else if (moveA) a.position += n * error;
            else if (moveB) b.position -= n * error;
            float apart = Vector2.Dot(b.velocity - a.velocity, n);
            if (moveB && !moveA) b.velocity -= n * apart;
            else if (moveA && !moveB) a.velocity += n * apart;
            else if (moveA && moveB)
            {
                a.velocity += n * apart / 2;
                b.velocity -= n * apart / 2;
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider { get; private set; }
        public Collider2D otherCollider { get; private set; }
        public ContactPoint2D[] contacts { get; private set; }

        // The normal points away from `collider`, the other object's collider.
        internal Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 normal)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            // A single contact that carries only a normal, where Unity's contact points also give
            // the point, separation and colliders.
            contacts = new[] { new ContactPoint2D { normal = normal } };
        }
    }

    public class Collider2D : Behaviour
    {
        static int lastId;
        [NonSerialized] internal int id = ++lastId;
        [NonSerialized] internal List<Collider2D> contacts = new List<Collider2D>();
        [NonSerialized] internal Rigidbody2D body;
        [NonSerialized] internal Vector2 worldCenter;
        [NonSerialized] internal float worldRadius;
        [NonSerialized] internal Vector2[] worldPoints;
        [NonSerialized] internal Rect box;
        public bool isTrigger;
        public Vector2 offset;

        internal override void Added() { Physics2D.colliders.Add(this); }
        internal override void Removed() { Physics2D.colliders.Remove(this); }

        public Bounds bounds
        {
            get
            {
                Prepare();
                // Only the size is set, so the centre stays at zero, unlike Unity, whose bounds
                // are centred on the collider in the world.
                return new Bounds { size = new Vector3(box.width, box.height, 0) };
            }
        }

        public bool IsTouchingLayers()
        {
            foreach (Collider2D c in contacts)
                if (!c.destroyed) return true;
            return false;
        }

        // Works out the collider's shape in the world for this step.
        internal void Prepare()
        {
            body = GetComponentInParent<Rigidbody2D>();
            Shape();
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            if (worldRadius > 0)
            {
                minX = worldCenter.x - worldRadius;
                maxX = worldCenter.x + worldRadius;
                minY = worldCenter.y - worldRadius;
                maxY = worldCenter.y + worldRadius;
            }
            else
            {
                foreach (Vector2 p in worldPoints)
                {
                    minX = Math.Min(minX, p.x);
                    maxX = Math.Max(maxX, p.x);
                    minY = Math.Min(minY, p.y);
                    maxY = Math.Max(maxY, p.y);
                }
            }
            box = new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        internal virtual void Shape() { }

        internal Vector2[] World(Vector2[] local)
        {
            var world = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++) world[i] = transform.TransformPoint(local[i] + offset);
            return world;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override void Shape()
        {
            Vector3 s = transform.lossyScale;
            worldCenter = transform.TransformPoint(offset);
            worldRadius = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[] path = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        // A copy: a changed array has to be assigned back.
        public Vector2[] points
        {
            get { return (Vector2[])path.Clone(); }
            set { path = (Vector2[])value.Clone(); }
        }

        internal override void Shape()
        {
            worldRadius = 0;
            worldPoints = World(path);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override void Shape()
        {
            worldRadius = 0;
            float w = size.x / 2, h = size.y / 2;
            worldPoints = World(new[] { new Vector2(-w, -h), new Vector2(w, -h), new Vector2(w, h), new Vector2(-w, h) });
        }
    }
}
