/*
 * Casts a ray from raycastPoint along its forward axis each physics step, using 2D or 3D physics
 * by is2D. It invokes OnRaycastHit with the hit collider whenever the ray hits something the base
 * filters accept.
 */
using UnityEngine;

namespace Zenrovan.FauxPhysics.Triggers
{
    public class RaycastTrigger : TriggerBase 
    {
        [Tooltip("The point from which we will raycast")]
        [SerializeField] private Transform raycastPoint;
        [Tooltip("The length of our raycast")]
        [SerializeField] private float raycastLength = 1f;
        [Tooltip("Methods to invoke whent the raycast hits something")]
        [SerializeField] public UnityComponentEvent OnRaycastHit;

        private void FixedUpdate()
        {
            if (is2D)
            {
                var hit = Physics2D.Raycast(raycastPoint.position, raycastPoint.forward, raycastLength, layerFilter);

                // The event repeats on every step the ray keeps hitting, not only on the first
                // hit.
                if (hit && CheckFilters(hit.collider.gameObject))
                    OnRaycastHit.Invoke(hit.collider);
            }
            else
            {
                var ray = new Ray(raycastPoint.position, raycastPoint.forward);

                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, raycastLength, layerFilter) && CheckFilters(hit.collider.gameObject))
                    OnRaycastHit.Invoke(hit.collider);
            }
        }
    }
}
