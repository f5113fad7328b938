/*
 * Reports how close the nearest object in the trigger is. OnStay keeps the closest accepted
 * collider, and LateUpdate turns its distance into Value, sends it through onSense and resets the
 * search.
 */
using UnityEngine;

namespace Zenrovan.FauxPhysics.Triggers
{
    public class ProximitySensor : Trigger 
    {
        [Tooltip("Methods to invoke with the sensor info")]
        [SerializeField] private UnityFloatEvent onSense;
        [Tooltip("The range to use for finding the sensor value")]
        [SerializeField] private float range = 1f;

        private float closestDistance;
        private Transform closest;

        public float Value { get; private set; }
        
        protected override bool OnStay(Component collider)
        {
            if (base.OnStay(collider))
            {
                var dist = Vector3.Distance(collider.transform.position, transform.position);

                if (dist < closestDistance)
                {
                    closest = collider.transform;
                    closestDistance = dist;
                }

                return true;
            }

            return false;
        }

        private void LateUpdate()
        {
            // Value is 1 minus distance over range and is not clamped: with range 1, a distance of
            // 0.25 gives 0.75 and 2 gives -1; with nothing found it is 0.
            if (closest)
                Value = 1 - (closestDistance / range);
            else
                Value = 0;

            onSense.Invoke(Value);

            closestDistance = float.MaxValue;
            closest = null;
        }
    }
}
