/*
 * Tracks whether this object touches something, which transform it touches and where. Unity's own
 * collision callbacks and the Trigger methods, which a CollisionPropagator on this object or an
 * ancestor calls, feed the same three handlers, so both paths write the same state. Enter and Stay
 * overwrite the state with the latest collision and Exit clears it. With several contacts at once,
 * the state follows whichever callback ran last.
 */
namespace Zenrovan.FauxPhysics.Colliders
{
  
    using UnityEngine;

    /// Description: Controls whether another object is grounded using OnCollision
    public class ColliderGroundedControl : MonoBehaviour, ICollisionReceiver, IContactControl, IInitializable
    {
        #region Properties

        /// <summary>
        /// Set to true if we're on the ground
        /// </summary>
        public bool Contacting { get; private set; }
        /// <summary>
        /// The transform we're in contact with
        /// </summary>
        public Transform Contact { get; private set; }
		/// <summary>
		/// The last contact point we made
		/// </summary>
		public Vector3 ContactPoint { get; private set; }
		public bool Initialized
		{
			get {
				return false;
			}
		}
        #endregion

        #region Fields
        [SerializeField] [Tooltip("Mask for our checks")] LayerMask layerMask;

        #endregion

        #region Methods
        /// <summary>
        /// Callbacks that gets called when our collider hits stuff
        /// </summary>
        /// <param name="collision">The collision with the other thing</param>
        void OnCollisionEnter(Collision collision)
        {
            Contacting = true;
            Contact = collision.transform;
			// Only the first contact point is kept.
			ContactPoint = collision.contacts[0].point;
        }
        void OnCollisionStay (Collision collision)
        {
            Contacting = true;
            Contact = collision.transform;
			ContactPoint = collision.contacts[0].point;
        }
        void OnCollisionExit(Collision collision)
        {
            Contacting = false;
            // ContactPoint is left as it is, so after contact ends it still holds the last point
            // touched.
            Contact = null;
        }
        /// <summary>
        /// Callback that gets called when our trigger starts colliding
        /// </summary>
        /// <param name="collision">The collision with the other collider</param>
        public void TriggerCollisionEnter(Collision collision)
        {
            OnCollisionEnter(collision);
        }
        /// <summary>
        /// Callback that gets called when our trigger stops colliding
        /// </summary>
        /// <param name="collision">The collision with the other collider</param>
        public void TriggerCollisionExit(Collision collision)
        {
            OnCollisionExit(collision);
        }
        /// <summary>
        /// Callback that gets called when our trigger keep colliding
        /// </summary>
        /// <param name="collision">The collision with the other collider</param>
        public void TriggerCollisionStay(Collision collision)
        {
            OnCollisionStay(collision);
        }
		/// <summary>
		/// Resets contacting state but leaves ContactPoint unchanged; nothing in this class calls
		/// it.
		/// </summary>
		public void Initialize()
		{
			Contacting = false;
			Contact = null;
		}
        #endregion
    }
}
