/*
 * Forward raycast probe that turns the distance to the nearest hit into a danger level in [0, 1].
 * It can also rewrite its own steering control from the angle of the hit surface.
 */
using UnityEngine;

namespace Zenrovan.Navigation.Avoidance
{
    public class AvoidanceRay : AvoidanceBase
    {
        [Tooltip("If we should base the desired direction based on the angle of the hit"), Header("Ray")]
        [SerializeField]
        private bool evaluateHitAngle;

        [Tooltip("Must encounter (angle / 180) greater than this to take effect")]
        [SerializeField]
        private float requiredEvaluationAngleControl = 0.25f;

        private void OnDrawGizmos()
        {
            if (debug)
            {
                if (hit.collider != null)
                {
                    if (hit.distance < dangerRange)
                    {
                        Gizmos.color = Color.red;
                    }
                    else
                    {
                        Gizmos.color = Color.yellow;
                    }
                    Gizmos.DrawLine(transform.position, hit.point);
                }
                else
                {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawLine(transform.position, transform.position + transform.forward * CalculatedRange);
                }
            }
        }

        protected override void IntervalUpdate()
        {
            Ray ray = new Ray();
            ray.origin = transform.position;
            ray.direction = transform.forward;

            if (Physics.Raycast(ray, out hit, CalculatedRange, layerMask, QueryTriggerInteraction.Ignore))
            {
                if (evaluateHitAngle)
                {
                    EvaluateHitAngle(ray);
                }

                // Danger falls off with the square of the distance between dangerRange and the
                // configured range, not CalculatedRange. With range 25 and dangerRange 15, a hit
                // at 20 gives (1 - 5/10)^2 = 0.25, and any hit at 15 or closer gives 1.
                DangerLevel = Mathf.Pow(Mathf.Clamp01(1f - (hit.distance - dangerRange) / (range - dangerRange)), 2f);
            }
            else
            {
                DangerLevel = 0f;
            }
        }

        private void EvaluateHitAngle(Ray ray)
        {
            // Scales the signed angle between the hit normal and the ray by -1/180, then folds it
            // so values near ±1 end near 0. For example, 0.9 becomes 0.1 and -0.6 becomes -0.4.
            control = hit.normal.SignedAngle(ray.direction) / -180f;
            control = control > 0f ? 1f - control : -1f - control;
            // Values inside the dead zone become 0, which ObstacleAvoidance treats as automatic
            // steering. This overwrites the serialized control until the next evaluated hit.
            if (control < requiredEvaluationAngleControl && control > -requiredEvaluationAngleControl)
            {
                control = 0f;
            }
        }
    }
}
