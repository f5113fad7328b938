using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Contains specific information about a <see cref="Rigidbody"/>
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class RigidbodyExtension : MonoBehaviour
    {
        [Tooltip("The center of mass")]
        [Header("Center of Mass")]
        [SerializeField]
        protected Vector3 centerOfMassOffset;

        [Tooltip("If we want to see debug info")]
        [SerializeField]
        protected bool debug;

        /// <summary>
        /// The cached rigidbody attached to this object.
        /// </summary>
        protected Rigidbody rBody;

        public Rigidbody RigidBody
        {
            get
            {
                if (!rBody)
                {
                    rBody = GetComponent<Rigidbody>();
                }
                return rBody;
            }
        }
        public bool CanMove { get; set; }
        public bool CanRotate { get; set; }
        public float Speed { get; private set; }
        public float ForwardSpeed
        {
            get
            {
                return LocalVelocity.z;
            }
        }
        public Vector3 LocalVelocity { get; private set; }
        public Vector3 LocalAngularVelocity { get; private set; }
        public Vector3 NormalizedVelocity { get; private set; }


        protected virtual void Awake()
        {
            CanMove = true;
            CanRotate = true;

            SetCOM();
        }

        protected virtual void FixedUpdate()
        {
            Speed = RigidBody.velocity.magnitude;
            LocalVelocity = transform.InverseTransformVector(RigidBody.velocity);
            LocalAngularVelocity = transform.InverseTransformVector(rBody.angularVelocity);
            NormalizedVelocity = rBody.velocity.normalized;

            if(NormalizedVelocity == Vector3.zero)
            {
                NormalizedVelocity = transform.forward;
            }
        }

        protected virtual void OnDrawGizmos()
        {
            if (debug)
            {
                float radius = 0.2f;

                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(RigidBody.position + transform.TransformVector(RigidBody.centerOfMass), radius);
            }
        }

        public void RestoreDefaultCOM()
        {
            RigidBody.centerOfMass = Vector3.zero;
        }
        public void SetCOM()
        {
            RestoreDefaultCOM();
            RigidBody.centerOfMass += centerOfMassOffset;
        }
        public void SetCOM(bool usePreset)
        {
            if (!usePreset)
            {
                RestoreDefaultCOM();
            }
            else
            {
                SetCOM();
            }
        }
        public void RemoveRigidbody()
        {
            Destroy(RigidBody);
        }

        /// <summary>
        /// Sets the local velocity of just the z axis. This is running into the object.
        /// </summary>
        public void SetLocalZVelocity(float velocity)
        {
            //This only cares about Z AND is rotation sensitive
            Vector3 localVelocity = transform.InverseTransformVector(RigidBody.velocity);
            RigidBody.velocity = transform.TransformVector(new Vector3(localVelocity.x, localVelocity.y, velocity));
        }
        /// <summary>
        /// Sets the local velocity of just the y axis.
        /// </summary>
        public void SetLocalYVelocity(float velocity)
        {
            Vector3 localVelocity = transform.InverseTransformVector(RigidBody.velocity);
            RigidBody.velocity = transform.TransformVector(new Vector3(localVelocity.x, velocity, localVelocity.z));
        }
        /// <summary>
        /// Sets the local y axis spin. Use this to get things to spin about their own axis. This is useful when doing slap turns.
        /// </summary>
        public void SetLocalYAngularVelocity(float velocity)
        {
            Vector3 localAngularVelocity = transform.InverseTransformVector(RigidBody.angularVelocity);
            RigidBody.angularVelocity = transform.TransformVector(new Vector3(localAngularVelocity.x, velocity, localAngularVelocity.z));
        }
        /// <summary>
        /// Sets the local x axis angular velocity.
        /// </summary>
        public void SetLocalXAngularVelocity(float velocity)
        {
            Vector3 localAngularVelocity = transform.InverseTransformVector(RigidBody.angularVelocity);
            RigidBody.angularVelocity = transform.TransformVector(new Vector3(velocity, localAngularVelocity.y, localAngularVelocity.z));
        }
        /// <summary>
        /// Adds force forwards.
        /// </summary>
        public void AddForwardForce(float force)
        {
            RigidBody.AddRelativeForce(Vector3.forward * force);
        }
    }
}
