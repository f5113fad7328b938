/*
 * Moves an object by translating it along its own forward axis while turning it toward
 * Target.Position, so it travels on a curve whose shape depends on rotationSpeed. Its own update
 * methods never call ReachedTarget.
 */
using UnityEngine;

namespace Zenrovan.Navigation
{
    public class TransformMovement : Movement
    {
        /// <summary>
        /// The nav agent that moves the object
        /// </summary>
        protected Rigidbody rBody;

        [Tooltip("The max speed of the entity"), SerializeField, Header("Speed")]
        protected float maxSpeed = 2f;

        /// <summary>
        /// The acceleration of the entity
        /// </summary>
        [Tooltip("The acceleration of the entity towards the max speed"), SerializeField]
        protected float acceleration = 10f;

        protected override void NewUpdate()
        {
            UpdateMovement();
            UpdateRotation();
        }

        protected override void IntervalUpdate()
        {

        }

        protected virtual void UpdateRotation()
        {
            if (CanRotate)
            {
                if (!Target.IsEmpty)
                {
                    Quaternion rotation = Quaternion.LookRotation(Target.Position - transform.position);
                    transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * rotationSpeed);
                }
            }
        }

        protected virtual void UpdateMovement()
        {
            if (CanMove)
            {
                if (!Target.IsEmpty && RemainingDistance >= stoppingDistance)
                {
                    if (acceleration != 0f)
                    {
                        // Acceleration is per second. With acceleration 10, maxSpeed 2 and
                        // 0.02-second frames, speed rises 0.2 per frame and reaches the cap after
                        // 10 frames. Speed keeps its value when movement halts.
                        Speed = Mathf.Clamp(Speed + acceleration * Time.deltaTime, 0, maxSpeed);
                    }
                    else
                    {
                        // Zero acceleration means moving at full speed from the first frame.
                        Speed = maxSpeed;
                    }
                    transform.Translate(transform.forward * Speed * Time.deltaTime, Space.World);
                }
            }
        }
    }
}
