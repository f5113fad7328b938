/*
 * Applies a constant local force to the rigidbody on the root object while fuel lasts, optionally
 * only when an IContactControl on the same object reports contact. Initialize, run from Awake,
 * finds both, and the remaining fuel doubles as the Mass this object reports.
 */
using UnityEngine;

namespace Zenrovan.FauxPhysics
{
    public class Thruster : MonoBehaviour, IMassObject, IInitializable
    {
        [Tooltip("The amount of fuel we have to burn")]
        [SerializeField] private float fuel = 1f;
        [Tooltip("The rate at which we burn fuel in seconds")]
        [SerializeField] private float fuelRate = 0.1f;
        [Tooltip("If we must be grounded to be enabled")]
        [SerializeField] private bool mustBeGrounded;
        [Tooltip("The point to apply the force")]
        [SerializeField] private Transform forcePoint;
        [Tooltip("The force that we will apply")]
        [SerializeField] private Vector3 force;

        private Rigidbody rBody;
        private IContactControl groundedControl;

        public float Mass { get { return fuel; } }
        public bool Initialized { get { return rBody; } }

        private void Awake()
        {
            Initialize();
        }

        private void FixedUpdate()
        {
            if (fuel <= 0)
                return;

            if (rBody)
            {
                // With no contact control found, the grounded requirement is skipped rather than
                // blocking the thrust.
                if (!mustBeGrounded || groundedControl == null || groundedControl.Contacting)
                {
                    if (forcePoint)
                        rBody.AddForceAtPosition(transform.TransformVector(force), forcePoint.position);
                    else
                        rBody.AddForce(transform.TransformVector(force));
                }
            }

            // Fuel drains every step until it runs out, even when no force was applied; fuel 1 at
            // rate 0.1 lasts 10 seconds.
            fuel -= Time.deltaTime * fuelRate;
        }

        public void Initialize()
        {
            rBody = transform.root.GetComponent<Rigidbody>();
            groundedControl = GetComponent<IContactControl>();
        }
    }
}
