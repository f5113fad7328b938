/*
 * Plays particle effects while a given collider slides against chosen physics materials. Each
 * CollisionStayEffect entry belongs to one collider. On every stay callback, the entries whose
 * collider owns the first contact play or stop, based on the parent RigidbodyExtension's Speed or
 * the collision impulse and on the other collider's shared material. On exit, the entries whose
 * collider isn't the first contact are stopped.
 */
using System.Linq;


namespace Zenrovan.FauxPhysics.Colliders
{
    using UnityEngine;
    using Behavioural;

    /// Description: Controls various OnCollisionStay events  
    public class CollisionStayEffects : MonoBehaviour 
    {
        #region Variables
        [Tooltip ("All of the effects to trigger")]
        [SerializeField] 
        CollisionStayEffect[] collisionEffects;
        private RigidbodyExtension rBody;

        #endregion

        #region Methods

        void Awake ()
        {
            // GetComponentInParent also searches this object, so the extension may sit here or on
            // any ancestor.
            rBody = GetComponentInParent<RigidbodyExtension>();
        }

        void OnCollisionStay(Collision collision)
        {
            for (int  i = 0;  i < collisionEffects.Length;  i++)
            {
                // Only the first contact decides which collider is involved, so a collision
                // touching several colliders drives only the entries tied to one of them.
                if (collisionEffects[i].IsColliding(collision)){
                    collisionEffects[i].CollsionStay(collision, rBody);
                }
            }
        }
        void OnCollisionExit(Collision collision)
        {
            for (int i = 0; i < collisionEffects.Length; i++)
            {
                // If the exit collision carries no contacts, IsColliding returns false and every
                // effect stops.
                if (!collisionEffects[i].IsColliding(collision))
                {
                    collisionEffects[i].Stop();
                }
            }
        }

        #endregion

    }


	/// <summary>
	/// A helper class to control a specfic effect. In this case a coliison particle effect, related to the material it's interacting with.
	/// </summary>
    [System.Serializable]
    public class CollisionStayEffect{

        #region variables
        [Tooltip ("The effect to trigger")]
        [SerializeField] 
        ParticleSystem effect;
        [Tooltip ("The object to show which displays the damage effect")]
        [SerializeField]
        GameObject damageObject;
        [Tooltip("The collider that triggers the effect")]
        [SerializeField]
        Collider colliderObject;
        [Tooltip ("All of the materials that will trigger the effect")]
        [SerializeField] 
        PhysicMaterial[] responsiveMaterials;
        /// <summary>
        /// Compared against RigidbodyExtension.Speed; passing either this or the impulse limit is
        /// enough.
        /// </summary>
        [Tooltip ("The speed that the collision must occur at to trigger the effect")]
        [SerializeField] 
        float speedThreshold = 10f;
        /// <summary>
        /// Compared against the squared impulse, so 10 means an impulse of about 3.16.
        /// </summary>
        [Tooltip("The magnitude of the collision that can trigger the effect")]
        [SerializeField]
        float impulseSqrMagnitudeThreshold = 10f;
        #endregion

        #region methods
        public void CollsionStay ( Collision collision, RigidbodyExtension rBody)
        {
            // Determines if the speed the RigidBody is travelling at, or the impact force is greater than the thresshold, and if the material collider is in the responsive materials.
            if ((rBody.Speed > speedThreshold|| collision.impulse.sqrMagnitude > impulseSqrMagnitudeThreshold) && responsiveMaterials.Contains(collision.collider.sharedMaterial)) 
            {
                // OnCollisionStay runs on every physics step of the contact, so Play is called
                // only while the effect is stopped.
                if (!effect.isPlaying) 
                {
					effect.Play ();
                }

            } 
            else 
            {
				// Any stay step that misses both thresholds or the material list stops the effect
				// at once.
				effect.Stop();
            }
        }
        public bool IsColliding(Collision collision)
        {
            // An empty contacts array counts as not colliding.
            if(collision.contacts.Length>0)
            return collision.contacts[0].thisCollider == colliderObject;

            return false;

        }
        public void Stop ()
        {
            effect.Stop ();
        }
        #endregion

    }

}
