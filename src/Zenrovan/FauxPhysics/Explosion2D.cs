/*
 * Pushes 2D rigidbodies away from this object's position. Explode starts a coroutine that gathers
 * colliders on the chosen layers within the radius and resolves them to Rigidbody2D components in
 * their parents. It then gives each one an explosion impulse using the configured force, radius
 * and upward modifier.
 */
using System.Collections;
using UnityEngine;
using Zenrovan.FauxPhysics;

namespace Zenrovan.FauxPhysics
{
    public class Explosion2D : MonoBehaviour 
    {
        [Tooltip("The layers to make the explosion hit")]
        [SerializeField] private LayerMask layermask;

        [Tooltip("The force of the explosion")]
        [SerializeField] private float force = 4f;

        [Tooltip("The radius of the explosion")]
        [SerializeField] private float radius = 10f;

        [Tooltip("The amount of upwards force to add for hollywood effect")]
        [SerializeField] private float upwardsModifier = 1f;

        public void Explode()
        {
            StartCoroutine(CreateExplosion());
        }

        public IEnumerator CreateExplosion()
        {
            // Waits one frame, so the overlap and the impulses happen on the frame after Explode
            // is called.
            yield return null;
            
            var colliders = Physics2D.OverlapCircleAll(transform.position, radius, layermask);
            var rigidbodies = colliders.GetComponentInParents<Rigidbody2D>();

            for (int i = 0; i < rigidbodies.Length; i++)
            {
                rigidbodies[i].AddExplosionForce(force, transform.position, radius, upwardsModifier, ForceMode2D.Impulse);
            }
        }
    }
}
