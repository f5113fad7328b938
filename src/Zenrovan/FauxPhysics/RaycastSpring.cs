/*
 * Simulates a suspension spring with a ray instead of a collider. The ray runs from this transform
 * along direction for the spring length, and while it hits, FixedUpdate pushes the attached
 * rigidbody at forcePoint. That push combines a spring force from the compression with a damping
 * force from how fast the hit distance changes. Update moves an optional wheel mesh to the hit
 * point or to full extension, and SpringRayCheck, shared by both loops, refreshes Grounded,
 * springHit and worldDirection. The public methods copy settings to other springs, push the body,
 * or change its link and length.
 */
using UnityEngine;
using System.Collections;

namespace Zenrovan.FauxPhysics
{
    public class RaycastSpring : MonoBehaviour
    {
        #region Springs Properties
        [Header("Spring")]
        [Tooltip("The rebound force of the spring (or K)")]
        [SerializeField] protected float rebound = 5000;
        [Tooltip("The length of the spring")]
        [SerializeField] protected float length = 0.5f;
        [Tooltip("The max force that the spring can exert")]
        [SerializeField] private float maxForce = 4000;
        [Tooltip("The damping force that slows the spring movement (shock absorber)")]
        [SerializeField] protected float damping = 200;
        [Tooltip("The compression graph that the spring follows")]
        [SerializeField] private AnimationCurve compressionGraph;
        [Tooltip("The direction that the spring faces")]
        [SerializeField] protected Vector3 direction = -Vector3.up;
        #endregion
        #region Rigidbody
        [Header("Rigidbody")]
        [Tooltip("The rigid body that this spring is attached to")]
        [SerializeField] private Rigidbody rBody;
        [Tooltip("The point to apply the force on the rigidbody")]
        [SerializeField] private Transform forcePoint;
        #endregion
        #region Connected Body
        [Header("Connected Body (Wheel Mesh)")]
        [Tooltip("The connected object that should move with this spring (ie. wheel) this is optional")]
        [SerializeField] private Transform connectedBody;
        [Tooltip("The distance we are from the connected body")]
        [SerializeField] private float connectedBodyOffset;
        #endregion
        [Tooltip("If we should draw spring information")]
        [SerializeField] private bool debug;
        [Tooltip("Which layers that the spring can interact with")]
        [SerializeField] protected LayerMask layerMask;

        public bool Grounded { get; private set; }

        protected Ray springRay;
        protected RaycastHit springHit;

        private Vector3 connectedBodyDefaultPosition;
        private Vector3 worldDirection;
        private Vector3 appliedForce;
        private float force;
        private float dampingForce;
        private float springSpeed;
        private float lastDistance;
        private float easeInMultiplier;
        private float predictedSpeed;
        /// <summary>
        /// Time of the last ray cast, so Update can skip casting when a physics step has cast
        /// recently.
        /// </summary>
        private float lastRaycastTime;

        protected virtual void Awake()
        {
            if (connectedBody)
                connectedBodyDefaultPosition = connectedBody.localPosition;

            // Starts the body asleep; it stays at rest until a force or contact wakes it.
            if (rBody)
                rBody.Sleep();
        }

        private void Update()
        {
            if (!rBody)
                return;

            SpringRayCheck();
            
            // Slides the wheel along the spring axis to the hit distance minus
            // connectedBodyOffset; when airborne it sits at full length minus the offset, e.g.
            // length 0.5 and offset 0.2 give 0.3 from its default position.
            if (Grounded)
            {
                if (connectedBody)
                    connectedBody.localPosition = connectedBodyDefaultPosition + (direction * springHit.distance) - (direction * connectedBodyOffset);
            }
            else if (connectedBody)
                connectedBody.localPosition = connectedBodyDefaultPosition + (direction * length) - (direction * connectedBodyOffset);
        }

        protected virtual void FixedUpdate()
        {
            if (!rBody)
                return;

            SpringRayCheck();

            // A zero length would divide by zero in the compression below, so no force is applied.
            if (length == 0)
                return;

            if (Grounded)
            {
                // Fraction of the length taken up: with length 0.5 and a hit at 0.3, compression
                // is 0.4, which is then multiplied by the curve's value at 0.4.
                var compression = (length - springHit.distance) / length;
                compression *= compressionGraph.Evaluate(compression);

                // Negative along the spring direction, so with the default downward direction the
                // push is upward: rebound 5000 and compression 0.4 with a curve value of 1 give
                // -2000.
                force = -rebound * compression;

                // The hit distance shrinks while compressing, so the speed is negative then;
                // lastDistance is set to length whenever not grounded, so the first contact
                // measures from full extension.
                springSpeed = (springHit.distance - lastDistance) / Time.fixedDeltaTime;

                // predict future speed
                springSpeed -= force * Time.fixedDeltaTime / rBody.mass / 8;

                // Damping has the sign of springSpeed, so it adds to the push while compressing
                // and subtracts from it while extending.
                dampingForce = damping * springSpeed;

                // The total is clamped to plus or minus maxForce before being turned into a world
                // vector and scaled by the fixed step.
                appliedForce = Mathf.Clamp(force + dampingForce, -maxForce, maxForce) * worldDirection * Time.fixedDeltaTime;

                rBody.AddForceAtPosition(appliedForce, forcePoint.position);
            }

            lastDistance = Grounded ? springHit.distance : length;
        }

        void OnDrawGizmos()
        {
            if (debug)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(transform.position, transform.position + transform.TransformDirection(direction) * springHit.distance);
            }
        }

        #region Propagation
        /// <summary>
        /// Overwrites the settings shared between springs; maxForce, forcePoint and the connected
        /// body stay as they are.
        /// </summary>
        public void Set(Rigidbody rBody, float rebound, float length, float damping, Vector3 direction, LayerMask layerMask, AnimationCurve compressionGraph)
        {
            this.rBody = rBody;

            this.rebound = rebound;
            this.length = length;
            this.damping = damping;
            this.direction = direction;
            this.layerMask = layerMask;
            this.compressionGraph = compressionGraph;
        }

        /// <summary>
        /// Applies this springs properties to its sibilings
        /// </summary>
        public void ApplyToSiblingSprings()
        {
            // The parent's children include this spring and any springs nested deeper under it,
            // and the call needs a parent.
            RaycastSpring[] springs = transform.parent.GetComponentsInChildren<RaycastSpring>();

            for (int i = 0; i < springs.Length; i++)
                springs[i].Set(rBody, rebound, length, damping, direction, layerMask, compressionGraph);
        }

        /// <summary>
        /// Applies this springs properties to all springs attached to the rbody
        /// </summary>
        public void ApplyToAllRigidbodySprings()
        {
            // Covers every spring under the topmost transform, including this one.
            RaycastSpring[] springs = transform.root.GetComponentsInChildren<RaycastSpring>();

            for (int i = 0; i < springs.Length; i++)
                springs[i].Set(rBody, rebound, length, damping, direction, layerMask, compressionGraph);
        }

        /// <summary>
        /// Pop the spring force backwards
        /// </summary>
        public void PopSpring()
        {
            // Uses direction as a world vector without transforming it; scaling by mass gives
            // every body the same change in velocity.
            rBody.AddForceAtPosition(-direction * rBody.mass * 100, transform.position);
        }

        /// <summary>
        /// Pop the rigidbody force backwards
        /// </summary>
        public void PopRigidbody()
        {
            rBody.AddForce(-direction * rBody.mass * 100);
        }

        /// <summary>
        /// Compress the spring force inwards
        /// </summary>
        public void CompressSpring()
        {
            rBody.AddForceAtPosition(direction * rBody.mass * 100, transform.position);
        }

        /// <summary>
        /// Compress the rigidbody force inwards
        /// </summary>
        public void CompressRigidBody()
        {
            rBody.AddForce(direction * rBody.mass * 100);
        }

        /// <summary>
        /// Attaches this spring to the rigidbody at the root
        /// </summary>
        public void AttachToRootRigidbody()
        {
            rBody = transform.root.GetComponent<Rigidbody>();
        }

        /// <summary>
        /// Removes the rigidbody connection from this spring
        /// </summary>
        public void RemoveRigidbodyConnection()
        {
            rBody = null;
        }

        /// <summary>
        /// Sets the length (distance before contact) of the spring
        /// </summary>
        /// <param name="length"></param>
        public void SetLength(float length)
        {
            this.length = length;
        }
        #endregion

        private void SpringRayCheck()
        {
            // Physics steps always cast; a call from Update casts only if more than one fixed step
            // has passed since the last cast, e.g. with a 0.02 step, frames drawn faster than 50
            // per second reuse the last result.
            if (Time.inFixedTimeStep || Time.time - lastRaycastTime > Time.fixedDeltaTime)
            {
                worldDirection = transform.TransformDirection(direction);
                springRay.origin = transform.position;
                springRay.direction = worldDirection;

                Grounded = Physics.Raycast(springRay, out springHit, length, layerMask);
                lastRaycastTime = Time.time;
            }
        }

        private IEnumerator EaseSuspensionForceIn()
        {
            float delay = 0.1f;
            float increment = 0.1f;

            while (easeInMultiplier < 1)
            {
                easeInMultiplier += increment;
                yield return new WaitForSeconds(delay);
            }
        }
    }
}
