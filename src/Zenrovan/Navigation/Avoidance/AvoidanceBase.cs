/*
 * Shared base for obstacle probes. Each physics step it sizes the probe's look-ahead range from
 * the speed of a RigidbodyExtension found on this object or a parent, and it can turn the probe to
 * point along the velocity. Subclasses cast along transform.forward in IntervalUpdate and store
 * the result in hit and DangerLevel. ObstacleAvoidance then reads hit, DangerLevel and control
 * from every probe to build its steering.
 */
using UnityEngine;

namespace Zenrovan.Navigation.Avoidance
{
    public abstract class AvoidanceBase : FastBehaviour
    {
        [Tooltip("If we should debug this component")]
        [SerializeField, Header("General")]
        protected bool debug;

        [Tooltip("The layers to check")]
        [SerializeField]
        protected LayerMask layerMask;

        [Tooltip("If we should face the velocity of the object")]
        [SerializeField]
        protected bool faceVelocity;

        protected RigidbodyExtension rigidbodyExtension;

        /// <summary>
        /// The current detected danger level of this component;
        /// </summary>
        public float DangerLevel
        {
            get;
            set;
        }

        /// <summary>
        /// The sign picks the steering side this probe pushes toward. ObstacleAvoidance treats
        /// exactly 0 as automatic and uses the hit collider's position instead.
        /// </summary>
        [Range(-1f, 1f)]
        [Tooltip("The control that this ray has on the output, use 0f for random")]
        [SerializeField]
        public float control = 1f;

        /// <summary>
        /// Result of the latest cast, which ObstacleAvoidance reads. A null collider means the last
        /// cast found nothing.
        /// </summary>
        public RaycastHit hit;

        /// <summary>
        /// The calculated range of this ray
        /// </summary>
        public float CalculatedRange
        {
            get;
            private set;
        }

        [Tooltip("If we should base the distance of the check on the speed of the object"), Header("Range")]
        [SerializeField]
        protected bool baseRangeOnSpeed = true;

        [Tooltip("The range to search forward for an obstacle")]
        [SerializeField]
        protected float range = 25f;

        [Tooltip("The range at which we need to take dramatic action")]
        [SerializeField]
        protected float dangerRange = 15f;

        [Tooltip("Speed that denotes high speed")]
        [SerializeField]
        protected float highSpeed = 100f;

        private void Awake()
        {
            rigidbodyExtension = GetComponentInParent<RigidbodyExtension>();
        }

        private void FixedUpdate()
        {
            float speed = rigidbodyExtension.Speed;
            if (baseRangeOnSpeed)
            {
                // Scales the look-ahead with speed. With range 25 and highSpeed 100, a speed of 40
                // gives 10, and any speed at or above highSpeed gives the full 25.
                CalculatedRange = range * Mathf.Clamp01(speed / highSpeed);
            }
            else
            {
                CalculatedRange = range;
            }

            if (faceVelocity)
            {
                // Turning the probe itself makes the subclasses' forward casts follow the
                // direction of travel.
                transform.LookAt(transform.position + rigidbodyExtension.NormalizedVelocity);
            }
        }
    }
}
