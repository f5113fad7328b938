using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Extensions for collisions, layers and rigidbodies
    /// </summary>
    public static class PhysicsExtensions
    {
        /// <summary>
        /// The force of the collision: its impulse over one physics step
        /// </summary>
        public static float GetForce(this Collision collision)
        {
            return collision.impulse.magnitude / Time.fixedDeltaTime;
        }

        /// <summary>
        /// The force of a 2D collision: relative speed times the mass, the reduced mass of both bodies when the other is given
        /// </summary>
        public static float GetForce(this Collision2D collision, Rigidbody2D self, Rigidbody2D other)
        {
            float mass = self ? self.mass : 1f;
            if (other)
            {
                mass = mass * other.mass / (mass + other.mass);
            }
            return collision.relativeVelocity.magnitude * mass;
        }

        /// <summary>
        /// If the layer is in the mask
        /// </summary>
        public static bool ContainsLayer(this LayerMask mask, int layer)
        {
            return (mask.value & (1 << layer)) != 0;
        }

        /// <summary>
        /// The average point of the contacts
        /// </summary>
        public static Vector3 GetAveragePosition(this ContactPoint[] contacts)
        {
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < contacts.Length; i++)
            {
                sum += contacts[i].point;
            }
            return contacts.Length > 0 ? sum / contacts.Length : sum;
        }

        /// <summary>
        /// The components of type T on the components' objects or their parents, each once
        /// </summary>
        public static T[] GetComponentInParents<T>(this Component[] components) where T : Component
        {
            List<T> found = new List<T>();
            for (int i = 0; i < components.Length; i++)
            {
                T item = components[i].GetComponentInParent<T>();
                if (item && !found.Contains(item))
                {
                    found.Add(item);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// A push away from the explosion that falls off to nothing at the radius, as the 3D explosion force does
        /// </summary>
        public static void AddExplosionForce(this Rigidbody2D body, float force, Vector3 position, float radius, float upwardsModifier, ForceMode2D mode)
        {
            Vector3 center = body.position;
            float distance = Vector3.Distance(center, position);
            if (radius > 0f && distance > radius)
            {
                return;
            }
            Vector3 direction = (center - (position - Vector3.up * upwardsModifier)).normalized;
            body.AddForce(direction * (force * (radius > 0f ? 1f - distance / radius : 1f)), mode);
        }
    }
}
