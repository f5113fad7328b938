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
            var t = Target;
            // Picks the point avoidDistance units from this object, directly away from target, and
            // passes it to Set on the value read from Target.
            t.Set(transform.position + (-(target - transform.position).normalized) * avoidDistance);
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
            if (CanMove && RemainingDistance >= stoppingDistance)
            {
                // Adds the full acceleration per call, not per second. With acceleration 10 and
                // maxSpeed 2, the clamp reaches maxSpeed on the first call.
                Speed = Mathf.Clamp(Speed + acceleration, 0, maxSpeed);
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
