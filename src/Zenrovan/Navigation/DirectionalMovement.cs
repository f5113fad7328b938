/*
 * Transform-driven mover. Each frame it translates along its own forward axis and turns toward the
 * velocity that Target.DesiredVelocity reports, and it checks for arrival on the slower interval
 * tick.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace Zenrovan.Navigation
{
    public class DirectionalMovement : TransformMovement
    {                     
        protected override void NewUpdate()
        {
            UpdateMovement();
            UpdateRotation();
        }

        protected override void IntervalUpdate()
        {
            UpdateNavigation();
        }

        public void Avoid(Vector3 target, float avoidDistance = 2f)
        {
            // The point avoidDistance units from this object, directly away from target
            Target = new Target(transform.position + (-(target - transform.position).normalized) * avoidDistance);
        }

        protected override void UpdateRotation()
        {
            if (CanRotate)
            {
                if (!Target.IsEmpty && RemainingDistance > stoppingDistance)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(this.Target.DesiredVelocity(transform)), rotationSpeed * Time.deltaTime);
                }
            }
        }

        protected override void UpdateMovement()
        {
            if (CanMove && !Target.IsEmpty && RemainingDistance >= stoppingDistance)
            {
                // Acceleration is per second, as in TransformMovement.
                Speed = Mathf.Clamp(Speed + acceleration * Time.deltaTime, 0, maxSpeed);
                transform.Translate(transform.forward * Speed * Time.deltaTime, Space.World);
            }
        }

        protected void UpdateNavigation()
        {
            if (CanMove)
            {
                if (!Target.IsEmpty && RemainingDistance < stoppingDistance)
                {
                    // Fires on every interval tick while the object is inside stoppingDistance,
                    // not once per arrival.
                    ReachedTarget();
                }
            }
        }
    }
}
