// Stand-in for Unity's 3D colliders (Unity's engine is not available here): shapes whose world bounds come from their transform; no dynamics.
// A grounded wheel's forward slip is plain: its drive less its brake torque, over its radius, against the suspension force of its hit, clamped to -1..1.
namespace UnityEngine
{
    /// <summary>The game uses it as a key only.</summary>
    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    /// <summary>A collider is live (seen by queries and the contact step) while enabled on an active object.</summary>
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private PhysicMaterial m_Material;

        public Collider() { Physics.Register(this); }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public PhysicMaterial sharedMaterial { get { return m_Material; } set { m_Material = value; } }
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        /// <summary>The world axis-aligned box around the collider.</summary>
        public Bounds bounds { get { return WorldBounds(); } }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        internal bool Live { get { return !destroyed && gameObjectValue != null && m_Enabled && gameObject.activeInHierarchy; } }
        internal virtual Bounds WorldBounds() { return BoxBounds(transform, Vector3.zero, Vector3.one); }

        /// <summary>The axis-aligned box around a local box transformed to the world.</summary>
        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(size * 0.5f, Corner(i))));
            return b;
        }

        internal static Vector3 Corner(int i) { return new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1); }

        internal static Bounds SphereBounds(Transform t, Vector3 center, float radius)
        {
            Vector3 s = t.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            return new Bounds(t.TransformPoint(center), Vector3.one * (2f * r));
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        internal override Bounds WorldBounds() { return BoxBounds(transform, m_Center, m_Size); }
    }

    /// <summary>The box around the mesh's bounds; without a mesh, the stand-in treats the collider as a unit box.</summary>
    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh m_Mesh;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        internal override Bounds WorldBounds() { return m_Mesh != null ? BoxBounds(transform, m_Mesh.bounds.center, m_Mesh.bounds.size) : base.WorldBounds(); }
    }

    [System.Serializable]
    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    /// <summary>No tyre model: the sideways slip stays 0 and the forward slip is plain (see the top); force is the suspension spring's push at the contact's compression.</summary>
    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float force { get; set; }
        public float forwardSlip { get; set; }
    }

    /// <summary>A state holder for a wheel: its ground contact is a downward raycast of suspensionDistance + radius.</summary>
    public class WheelCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_SuspensionDistance = 0.3f;
        [SerializeField] private JointSpring m_SuspensionSpring = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float suspensionDistance { get { return m_SuspensionDistance; } set { m_SuspensionDistance = value; } }
        public JointSpring suspensionSpring { get { return m_SuspensionSpring; } set { m_SuspensionSpring = value; } }
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }

        /// <summary>Revolutions per minute that rolling over the ground at the body's speed gives; 0 off the ground.</summary>
        public float rpm
        {
            get
            {
                Rigidbody body = attachedRigidbody;
                if (body == null || !isGrounded) return 0f;
                Vector3 forward = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f) * Vector3.forward;
                return Vector3.Dot(body.GetPointVelocity(transform.TransformPoint(m_Center)), forward) / (2f * Mathf.PI * m_Radius) * 60f;
            }
        }
        public bool isGrounded { get { return GetGroundHit(out WheelHit _); } }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default(WheelHit);
            float reach = m_SuspensionDistance + m_Radius;
            Rigidbody body = attachedRigidbody;
            Vector3 down = -transform.up;
            if (!Physics.Cast(new Ray(transform.TransformPoint(m_Center), down), 0f, reach, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore,
                c => c == this || (body != null && c.attachedRigidbody == body), out RaycastHit ground))
                return false;
            float force = m_SuspensionSpring.spring * (reach - ground.distance), torque = motorTorque - brakeTorque;
            hit = new WheelHit { collider = ground.collider, point = ground.point, normal = ground.normal, force = force,
                forwardSlip = torque == 0f ? 0f : Mathf.Clamp(torque / m_Radius / force, -1f, 1f) };
            return true;
        }

        /// <summary>The wheel's centre on the ground, or hanging at full suspension reach, turned by the steer angle.</summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            Vector3 up = transform.up;
            pos = GetGroundHit(out WheelHit hit) ? hit.point + up * m_Radius : transform.TransformPoint(m_Center) - up * m_SuspensionDistance;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }

        internal override Bounds WorldBounds() { return SphereBounds(transform, m_Center, m_Radius); }
    }
}
