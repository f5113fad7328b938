/*
 * Passes collision strength to a list of CollisionEvent entries, for either 3D or 2D physics. is2D
 * picks which callback acts: the 3D one gets the force from the Collision alone, while the 2D one
 * also uses this object's Rigidbody2D, cached in Awake, and the other collider's. Every entry gets
 * the other GameObject and the force on each hit.
 */
namespace Zenrovan.FauxPhysics.Colliders
{
    using UnityEngine;
    using System.Linq;

    /// Description: Controls an event or events that can trigger from collisions 
    public class CollisionEvents : BaseMonoBehaviour
    {
        #region Variables

        [Tooltip ("If the collisions to monitor are 2D")]
        [SerializeField] bool is2D;
        [Tooltip ("All of the events to trigger")]
        [SerializeField] CollisionEvent[] collisionEvents;

        private Rigidbody2D rBody2D;

        #endregion

        #region Methods

        void Awake ()
        {
            rBody2D = GetComponent<Rigidbody2D> ();
        }

        void OnCollisionEnter (Collision collision)
        {
            if (!is2D) 
            {
                float force = collision.GetForce ();

                for (int i = 0; i < collisionEvents.Length; i++) 
                {
                    collisionEvents [i].CollsionEnter (collision.gameObject, force);
                }
            }
        }

        void OnCollisionEnter2D (Collision2D collision)
        {
            if (is2D) 
            {
                // GetComponent returns null when the other collider's object has no Rigidbody2D,
                // and that null is passed on as it is.
                Rigidbody2D otherRigidbody2D = collision.collider.GetComponent<Rigidbody2D> ();

                float force = collision.GetForce (rBody2D, otherRigidbody2D);

                for (int i = 0; i < collisionEvents.Length; i++) 
                {
                    collisionEvents [i].CollsionEnter (collision.gameObject, force);
                }
            }
        }
        #endregion
    }
}
