/*
 * Exaggerates hard impacts on a 3D rigidbody. When a collision with an object on the chosen layers
 * carries enough impulse, the body gets an extra explosion force at the first contact point
 * shifted by forceOffset, plus a random spin. HollywoodCollision only bundles the tuning values so
 * they show as one group in the inspector.
 */
using UnityEngine;

namespace Zenrovan.FauxPhysics
{
    [RequireComponent(typeof(Rigidbody))]
    public class HollywoodCollisions : MonoBehaviour 
    {
        [Tooltip("The layers that we will trigger events when colliding with")]
        [SerializeField] private LayerMask layerMask;
        [Tooltip("The hollywood collsiion to occur")]
        [SerializeField] private HollywoodCollision hollywoodCollision;

        private Rigidbody rBody;

        private void Awake()
        {
              rBody = GetComponent<Rigidbody>();
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (layerMask.ContainsLayer(collision.gameObject.layer))
            {
                // Compares the squared impulse, so the default threshold of 10 is passed by an
                // impulse magnitude above about 3.16.
                if (collision.impulse.sqrMagnitude > hollywoodCollision.forceThreshold)
                {
                    rBody.AddExplosionForce(hollywoodCollision.explosionForce,
                        collision.contacts[0].point + hollywoodCollision.forceOffset, hollywoodCollision.explosionRadius);
                    // Random.value gives each axis a value from 0 to 1, so the spin varies in size
                    // but is never negative on any local axis.
                    rBody.AddRelativeTorque(new Vector3(Random.value, Random.value, Random.value) * hollywoodCollision.explosiveTorque);
                }
            }
        }
    }

    [System.Serializable]
    public class HollywoodCollision
    {
        [Tooltip("The offset of the force to apply")]
        [SerializeField] public Vector3 forceOffset;
        [Tooltip("The amount of extra force to add")]
        [SerializeField] public float explosionForce = 100f;
        [Tooltip("The radius of the extra force")]
        [SerializeField] public float explosionRadius = 1f;
        [Tooltip("The torque that should be added")]
        [SerializeField] public float explosiveTorque = 10f;
        [Tooltip("The magnitude required to trigger a collision")]
        [SerializeField] public float forceThreshold = 10f;
    }
}
