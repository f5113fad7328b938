/*
 * Turns the object each update to look along its rigidbody's current direction of travel, aiming
 * at a point one normalized step times multiplier ahead of it.
 */
using UnityEngine;

namespace Zenrovan.Utility
{
    /// <summary>
    /// Rotates the object to face the direction of its rigidbody's velocity
    /// </summary>
    public class FaceVelocity : UpdatingBehaviour
    {
        [Tooltip("The rigidbody component")]
        [SerializeField]
        private Rigidbody rBody;

        [Tooltip("The multipler for the direction")]
        [SerializeField]
        private float multiplier = 1.0f;

        public override void ElectedUpdate()
        {
            var velocity = rBody.velocity.normalized;
            // The velocity is normalized, so a positive multiplier changes only the distance to
            // the look point, not the direction. A negative multiplier makes the object face away
            // from its motion.
            transform.LookAt(transform.position + velocity * multiplier);
        }
    }
}
