// Stand-in for UnityEngine.Rigidbody (Unity's engine is not available here): holds its values; forces change velocity, nothing integrates position.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_Drag;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private float m_AngularDrag = 0.05f;
        [SerializeField] private bool m_UseGravity = true;

        public Vector3 velocity { get; set; }
        /// <summary>In radians per second.</summary>
        public Vector3 angularVelocity { get; set; }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        /// <summary>In local space; the stand-in starts it at the object's origin.</summary>
        public Vector3 centerOfMass { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        private Vector3 WorldCenter { get { return transform.TransformPoint(centerOfMass); } }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        /// <summary>A sleeping body stands still; a force or a new velocity wakes it.</summary>
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() { }

        public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - WorldCenter); }

        /// <summary>The change of velocity a force gives in one fixed step, per Unity's force modes; a kinematic body takes none.</summary>
        private Vector3 Change(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return Vector3.zero;
            switch (mode)
            {
                case ForceMode.Force: return force / m_Mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / m_Mass;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
        /// <summary>Torque changes angular velocity as force changes velocity, the mass standing in for the inertia tensor.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Change(torque, mode); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - WorldCenter, force), mode);
        }

        /// <summary>A push away from the explosion (lowered by upwardsModifier), falling off linearly to nothing at the radius (a radius of 0 reaches everywhere at full force).</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            float distance = Vector3.Distance(WorldCenter, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius) return;
            Vector3 direction = (WorldCenter - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(direction * (explosionForce * (explosionRadius > 0f ? 1f - distance / explosionRadius : 1f)), mode);
        }
    }
}
