// Stand-in for Unity's 2D physics (Unity's engine is not available here): 2D colliders and bodies that hold their values, queries from the colliders' bounds, and the 2D contact messages; no dynamics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps 2D collider and body values and answers overlap and ray queries from the colliders'
    /// axis-aligned bounds. Each fixed step sends contact messages, where Unity also moves bodies,
    /// applies gravity and pushes overlapping colliders apart; here nothing moves.
    /// </summary>
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    /// <summary>Live while enabled on an active object; its bounds lie in the plane z = 0.</summary>
    public class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private Vector2 m_Offset;

        public Collider2D() { Physics2D.Register(this); }

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }
        public Bounds bounds
        {
            get
            {
                Bounds b = WorldBounds();
                return new Bounds(new Vector3(b.center.x, b.center.y, 0f), new Vector3(b.size.x, b.size.y, 0f));
            }
        }

        internal bool Live { get { return !destroyed && gameObjectValue != null && isActiveAndEnabled; } }
        internal virtual Bounds WorldBounds() { return Collider.BoxBounds(transform, m_Offset, Vector2.one); }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        internal override Bounds WorldBounds() { return Collider.BoxBounds(transform, offset, m_Size); }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            return new Bounds(transform.TransformPoint(offset), Vector3.one * (2f * m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y))));
        }
    }

    /// <summary>Holds its values; forces change velocity, nothing integrates position.</summary>
    public class Rigidbody2D : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_GravityScale = 1f;
        [SerializeField] private bool m_IsKinematic;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        /// <summary>In degrees about the z axis.</summary>
        public float rotation { get { return transform.eulerAngles.z; } set { transform.rotation = Quaternion.Euler(0f, 0f, value); } }

        /// <summary>
        /// Sets the position at once, where Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) { this.position = position; }
        /// <summary>A sleeping body stands still; a force or a new velocity wakes it.</summary>
        public void Sleep() { velocity = Vector2.zero; angularVelocity = 0f; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // In Force mode, velocity changes at the time of the call by force / mass *
            // fixedDeltaTime. Unity adds the force up and applies it in the physics step.
            if (!m_IsKinematic) velocity += mode == ForceMode2D.Impulse ? force / m_Mass : force / m_Mass * Time.fixedDeltaTime;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    /// <summary>A 2D contact as seen by one side: collider, rigidbody and the rest describe the other side.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
        public int contactCount { get { return contacts.Length; } }
        public ContactPoint2D GetContact(int index) { return contacts[index]; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = Physics.DefaultRaycastLayers;
        public const int AllLayers = ~0;

        private static readonly List<Collider2D> colliders = new List<Collider2D>();
        private static HashSet<(Collider2D, Collider2D, bool)> touching = new HashSet<(Collider2D, Collider2D, bool)>(Physics.PairComparer<Collider2D>.Instance);

        static Physics2D() { StandIn.FixedStep += Step; }

        internal static void Register(Collider2D collider) { colliders.Add(collider); }

        private static IEnumerable<Collider2D> Live(int layerMask)
        {
            colliders.RemoveAll(c => c.destroyed);
            return colliders.Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0).ToArray();
        }

        #region Queries
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            // Tests each collider's bounds, not its shape. A circle counts as its square bounds,
            // so a point near a corner of that square is a hit, where Unity tests the actual
            // circle.
            return Live(layerMask).Where(c => c.bounds.SqrDistance(point) <= radius * radius).ToArray();
        }

        /// <summary>The nearest collider on the ray; one the ray starts inside is hit at distance 0, as Unity does by default.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var best = default(RaycastHit2D);
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Live(layerMask))
            {
                Bounds b = c.bounds;
                b.Expand(new Vector3(0f, 0f, 1f));
                float d;
                Vector3 normal;
                if (b.Contains(origin)) { d = 0f; normal = -dir; }
                else if (!Physics.EnterBox(b, origin, dir, out d, out normal)) continue;
                if (d > distance || (best && d >= best.distance)) continue;
                best = new RaycastHit2D { collider = c, distance = d, normal = normal, point = origin + dir * d };
            }
            return best;
        }
        #endregion

        #region Contacts
        private static bool Reported(Collider2D a, Rigidbody2D ra, Collider2D b, Rigidbody2D rb, out bool trigger)
        {
            trigger = a.isTrigger || b.isTrigger;
            if (ra != null && ra == rb) return false;
            if (trigger) return ra != null || rb != null;
            return (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
        }

        /// <summary>Each fixed step: Enter, Stay and Exit messages as pairs of live 2D colliders meet, go on and part, on the rules of the 3D step; a pair also ends with Exit when a collider is disabled (Unity's callbacksOnDisable).</summary>
        private static void Step()
        {
            // Pairs on every layer are checked. Unity's 2D layer collision matrix is not applied.
            Collider2D[] live = Live(AllLayers).ToArray();
            Bounds[] bounds = live.Select(c => c.bounds).ToArray();
            Rigidbody2D[] bodies = live.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider2D, Collider2D, bool)>(Physics.PairComparer<Collider2D>.Instance);
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                    if (bounds[i].Intersects(bounds[j]) && Reported(live[i], bodies[i], live[j], bodies[j], out bool trigger))
                        now.Add(live[i].GetInstanceID() < live[j].GetInstanceID() ? (live[i], live[j], trigger) : (live[j], live[i], trigger));
            var before = touching;
            touching = now;
            foreach (var pair in now) Send(pair, before.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in before) if (!now.Contains(pair)) Send(pair, "Exit");
        }

        private static void Send((Collider2D a, Collider2D b, bool trigger) pair, string phase)
        {
            string message = (pair.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            bool contacts = phase != "Exit";
            Physics.SendTo(pair.a, message, pair.trigger ? (object)pair.b : Describe(pair.a, pair.b, contacts));
            Physics.SendTo(pair.b, message, pair.trigger ? (object)pair.a : Describe(pair.b, pair.a, contacts));
        }

        private static Collision2D Describe(Collider2D self, Collider2D other, bool withContacts)
        {
            Rigidbody2D selfBody = self.attachedRigidbody, otherBody = other.attachedRigidbody;
            var collision = new Collision2D
            {
                collider = other, otherCollider = self, rigidbody = otherBody, otherRigidbody = selfBody,
                relativeVelocity = (otherBody != null ? otherBody.velocity : Vector2.zero) - (selfBody != null ? selfBody.velocity : Vector2.zero),
            };
            if (!withContacts) return collision;
            // Reports one point made from the two bounds. Unity reports the points of the actual
            // shape contact.
            Physics.Contact(self.bounds, other.bounds, 2, out Vector3 point, out Vector3 normal);
            collision.contacts = new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } };
            return collision;
        }
        #endregion
    }
}
