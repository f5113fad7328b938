/*
 * Sphere-cast form of the obstacle probe. It sweeps a sphere of the configured radius forward over
 * CalculatedRange and scores the hit with the same squared falloff as the ray probe, so obstacles
 * within the radius of the line also register.
 */
using UnityEngine;

namespace Zenrovan.Navigation.Avoidance
{
    public class AvoidanceSphere : AvoidanceBase
    {
        [Tooltip("The radius of the casted sphere"), Header("Sphere")]
        [SerializeField]
        private float radius = 1f;

        public float CalculatedRadius
        {
            get;
            private set;
        }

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
                    // Draws the sphere around the contact point, not around the swept sphere's
                    // centre at impact.
                    Gizmos.DrawWireSphere(hit.point, CalculatedRadius);
                }
                else
                {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawWireSphere(transform.position + transform.forward * CalculatedRange, CalculatedRadius);
                }
            }
        }

        protected override void IntervalUpdate()
        {
            Ray ray = new Ray();
            ray.origin = transform.position;
            ray.direction = transform.forward;
            // Copied from the serialized radius on every tick, so changes in the inspector apply
            // from the next cast.
            CalculatedRadius = radius;
            if (Physics.SphereCast(ray, CalculatedRadius, out hit, CalculatedRange, layerMask, QueryTriggerInteraction.Ignore))
            {
                DangerLevel = Mathf.Pow(Mathf.Clamp01(1f - (hit.distance - dangerRange) / (range - dangerRange)), 2f);
            }
            else
            {
                DangerLevel = 0f;
            }
        }
    }
}
