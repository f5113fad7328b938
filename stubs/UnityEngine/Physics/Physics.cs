// Stand-in for UnityEngine.Physics (Unity's engine is not available here): queries answered from the colliders' world bounds, and the contact messages sent in each fixed step; no dynamics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        /// <summary>
        /// Unity gives the hit rigidbody's transform when there is one; this stub always gives the
        /// collider's own transform.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    /// <summary>A contact as seen by one side: collider, rigidbody and the rest describe the other side.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        /// <summary>
        /// Unity's Collision gives the rigidbody's object and transform when the other side has a
        /// rigidbody; this stub always gives the collider's.
        /// </summary>
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Vector3 relativeVelocity { get; internal set; }
        public Vector3 impulse { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public int contactCount { get { return contacts.Length; } }
        public ContactPoint GetContact(int index) { return contacts[index]; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static readonly List<Collider> colliders = new List<Collider>();
        private static HashSet<(Collider, Collider, bool)> touching = new HashSet<(Collider, Collider, bool)>(PairComparer<Collider>.Instance);

        static Physics() { StandIn.FixedStep += Step; }

        internal static void Register(Collider collider) { colliders.Add(collider); }

        internal static Collider[] Live()
        {
            colliders.RemoveAll(c => c.destroyed);
            return colliders.Where(c => c.Live).ToArray();
        }

        private static bool Passes(Collider c, int layerMask, QueryTriggerInteraction query)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0 && (!c.isTrigger || query != QueryTriggerInteraction.Ignore);
        }

        #region Queries
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
        /// <summary>The nearest collider the ray enters within maxDistance; one the ray starts inside is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction, null, out hitInfo);
        }

        /// <summary>Sweeps a sphere along the ray (against the bounds grown by the radius); colliders the sphere starts in are not hit.</summary>
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, radius, maxDistance, layerMask, queryTriggerInteraction, null, out hitInfo);
        }

        /// <summary>
        /// Every cast tests each collider's world axis-aligned bounds, grown by the radius, not its
        /// real shape as Unity does, so a ray can hit the empty corners of the box around a sphere,
        /// wheel or turned collider.
        /// </summary>
        internal static bool Cast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query, Func<Collider, bool> skip, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in Live())
            {
                if (!Passes(c, layerMask, query) || (skip != null && skip(c))) continue;
                Bounds b = c.bounds;
                b.Expand(radius * 2f);
                if (!EnterBox(b, ray.origin, ray.direction, out float distance, out Vector3 normal) || distance > maxDistance) continue;
                if (found && distance >= hitInfo.distance) continue;
                found = true;
                hitInfo = new RaycastHit { collider = c, distance = distance, normal = normal, point = ray.GetPoint(distance) - normal * radius };
            }
            return found;
        }

        /// <summary>Where a ray starting outside the box enters it, and the normal of the face it enters through.</summary>
        internal static bool EnterBox(Bounds b, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            normal = Vector3.zero;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (direction[i] == 0f)
                {
                    if (origin[i] < b.min[i] || origin[i] > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - origin[i]) / direction[i], t2 = (b.max[i] - origin[i]) / direction[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > near) { near = t1; axis = i; }
                far = Mathf.Min(far, t2);
            }
            if (axis < 0 || near > far || near < 0f) return false;
            distance = near;
            normal[axis] = direction[axis] > 0f ? -1f : 1f;
            return true;
        }

        /// <summary>
        /// Unity measures against the collider's shape; here the distance is to its bounds, so
        /// colliders whose box corner reaches the sphere are returned too.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Live().Where(c => Passes(c, layerMask, queryTriggerInteraction) && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(OverlapSphere(position, radius, layerMask, queryTriggerInteraction), results);
        }
        /// <summary>The colliders whose bounds meet the axis-aligned box around the turned box; only the first n slots are written.</summary>
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var box = new Bounds(center, Vector3.zero);
            for (int i = 0; i < 8; i++)
                box.Encapsulate(center + orientation * Vector3.Scale(halfExtents, Collider.Corner(i)));
            return Fill(Live().Where(c => Passes(c, layerMask, queryTriggerInteraction) && c.bounds.Intersects(box)).ToArray(), results);
        }

        internal static int Fill<T>(T[] found, T[] results)
        {
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }
        #endregion

        #region Contacts
        /// <summary>Unity reports a pair only when a rigidbody takes part: any one for triggers, a non-kinematic one for collisions; colliders of one body never pair.</summary>
        private static bool Reported(Collider a, Rigidbody ra, Collider b, Rigidbody rb, out bool trigger)
        {
            trigger = a.isTrigger || b.isTrigger;
            if (ra != null && ra == rb) return false;
            if (trigger) return ra != null || rb != null;
            return (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
        }

        /// <summary>Each fixed step: Enter for pairs that began to overlap, Stay for those that go on, Exit for those that parted (a pair whose collider was disabled or destroyed ends without Exit, as in Unity).</summary>
        private static void Step()
        {
            // Unlike Unity, nothing keeps bodies apart: a pair is touching whenever two colliders'
            // bounds overlap at this step.
            Collider[] live = Live().Where(c => !(c is WheelCollider)).ToArray();
            Bounds[] bounds = live.Select(c => c.bounds).ToArray();
            Rigidbody[] bodies = live.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider, Collider, bool)>(PairComparer<Collider>.Instance);
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                    if (bounds[i].Intersects(bounds[j]) && Reported(live[i], bodies[i], live[j], bodies[j], out bool trigger))
                        now.Add(live[i].GetInstanceID() < live[j].GetInstanceID() ? (live[i], live[j], trigger) : (live[j], live[i], trigger));
            var before = touching;
            touching = now;
            foreach (var pair in now) Send(pair, before.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in before)
                if (!now.Contains(pair) && pair.Item1.Live && pair.Item2.Live) Send(pair, "Exit");
        }

        private static void Send((Collider a, Collider b, bool trigger) pair, string phase)
        {
            if (pair.trigger)
            {
                SendTo(pair.a, "OnTrigger" + phase, pair.b);
                SendTo(pair.b, "OnTrigger" + phase, pair.a);
                return;
            }
            SendTo(pair.a, "OnCollision" + phase, Describe(pair.a, pair.b, phase != "Exit"));
            SendTo(pair.b, "OnCollision" + phase, Describe(pair.b, pair.a, phase != "Exit"));
        }

        /// <summary>To the collider's object and to its rigidbody's object, disabled scripts included, as Unity does.</summary>
        internal static void SendTo(Component receiver, string message, object argument)
        {
            GameObject go = receiver.gameObject;
            if (!go) return;
            go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            Component body = receiver is Collider c ? (Component)c.attachedRigidbody : ((Collider2D)receiver).attachedRigidbody;
            if (body != null && body.gameObject != go && body.gameObject) body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>The collision as self sees it, with one contact at the middle of the overlap.</summary>
        private static Collision Describe(Collider self, Collider other, bool withContacts)
        {
            Rigidbody selfBody = self.attachedRigidbody, otherBody = other.attachedRigidbody;
            Vector3 relative = (otherBody != null ? otherBody.velocity : Vector3.zero) - (selfBody != null ? selfBody.velocity : Vector3.zero);
            var collision = new Collision { collider = other, rigidbody = otherBody, relativeVelocity = relative };
            if (!withContacts) return collision;
            Contact(self.bounds, other.bounds, 3, out Vector3 point, out Vector3 normal);
            collision.contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } };
            float selfMass = selfBody != null && !selfBody.isKinematic ? selfBody.mass : 0f, otherMass = otherBody != null && !otherBody.isKinematic ? otherBody.mass : 0f;
            float mass = selfMass > 0f && otherMass > 0f ? selfMass * otherMass / (selfMass + otherMass) : Mathf.Max(selfMass, otherMass);
            // Unity reports the solver's impulse; here it is the closing speed along the normal
            // times the reduced mass. For example, 2 kg and 2 kg closing at 3 m/s give a mass of 4
            // / 4 = 1 and an impulse of 3.
            collision.impulse = normal * (Mathf.Abs(Vector3.Dot(relative, normal)) * mass);
            return collision;
        }

        /// <summary>The middle of the overlap of two boxes, and the normal out of b toward a along the shallowest of the first dims axes.</summary>
        internal static void Contact(Bounds a, Bounds b, int dims, out Vector3 point, out Vector3 normal)
        {
            Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max), depth = hi - lo;
            int axis = 0;
            for (int i = 1; i < dims; i++) if (depth[i] < depth[axis]) axis = i;
            point = (lo + hi) * 0.5f;
            normal = Vector3.zero;
            normal[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
        }

        /// <summary>Pairs compared by reference, so that destroyed colliders (equal to null) stay apart.</summary>
        internal sealed class PairComparer<T> : IEqualityComparer<(T, T, bool)> where T : class
        {
            internal static readonly PairComparer<T> Instance = new PairComparer<T>();
            public bool Equals((T, T, bool) x, (T, T, bool) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2) && x.Item3 == y.Item3; }
            public int GetHashCode((T, T, bool) p) { return (RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2)) * 2 + (p.Item3 ? 1 : 0); }
        }
        #endregion
    }
}
