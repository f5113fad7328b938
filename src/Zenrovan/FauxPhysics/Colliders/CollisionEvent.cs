using UnityEngine;

namespace Zenrovan.FauxPhysics.Colliders
{
    /// <summary>
    /// A helper class to the CollisionEvents class: invokes its event with the force of a collision
    /// </summary>
    [System.Serializable]
    public class CollisionEvent
    {
        #region Variables
        [Tooltip("What layers the event will occur when colliding with")]
        [SerializeField] LayerMask layermask;
        [Tooltip("The force that the collision must occur at to trigger the event")]
        [SerializeField] float forceThreshold = 10f;
        [Tooltip("Methods to invoke with the force of the collision")]
        [SerializeField] UnityFloatEvent onCollision;
        #endregion
        #region Methods
        public void CollsionEnter(GameObject other, float force)
        {
            if (layermask.ContainsLayer(other.layer) && force > forceThreshold)
            {
                onCollision.Invoke(force);
            }
        }
        #endregion
    }
}
