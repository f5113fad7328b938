/*
 * Relays this collider's enter, stay and exit callbacks to every ICollisionReceiver on this object
 * or its children, such as ColliderGroundedControl. The receiver list is built once in Awake,
 * inactive children included, so receivers added later are reached only after Initialize runs
 * again. Each receiver gets the same Collision, in list order.
 */
namespace Zenrovan.FauxPhysics.Colliders
{
    using UnityEngine;


    /// Description: Propagates collision events to other colliders on our grid
    public class CollisionPropagator : MonoBehaviour, IInitializable
    {
        #region Variables

        ICollisionReceiver[] receivers;

        #endregion

        #region Methods
        public bool Initialized
        {
            get {
                return false;
            }
        }

        void Awake ()
        {
            Initialize ();
        }

        /// <summary>
        /// Callback that gets called when our collider starts to collide
        /// </summary>
        /// <param name="collision">The collision with the other collider</param>
        void OnCollisionEnter(Collision collision)
        {
            for (int i = 0; i < receivers.Length; i++) 
            {
                receivers [i].TriggerCollisionEnter (collision);
            }
        }

        /// <summary>
        /// Callback that gets called when our collider stays colliding
        /// </summary>
        /// <param name="collision">The collision with the other collider</param>
        void OnCollisionStay(Collision collision)
        {
            for (int i = 0; i < receivers.Length; i++) 
            {
                receivers [i].TriggerCollisionStay (collision);
            }
        }

        /// <summary>
        /// Callback that gets called when our collider stops colliding
        /// </summary>
        /// <param name="collision">The collision with the other collider</param>
        void OnCollisionExit(Collision collision)
        {
            for (int i = 0; i < receivers.Length; i++) 
            {
				receivers[i].TriggerCollisionExit(collision);
            }
        }

		public void Initialize()
		{
			// Passing true includes inactive objects, so receivers on disabled children still get
			// the calls.
			receivers = GetComponentsInChildren<ICollisionReceiver>(true);
		}
        #endregion
    }
}
