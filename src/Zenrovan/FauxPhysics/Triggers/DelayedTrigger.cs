/*
 * Adds a delayed event to the base trigger: each accepted entry starts a timer, and after delay
 * seconds onDelayedEnter fires if the base trigger still lists the collider among its monitored
 * colliders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.FauxPhysics.Triggers
{
    public class DelayedTrigger : Trigger 
    {
        [Tooltip("The delay until the portal triggers")]
        [SerializeField] private float delay = 1f;
        [Tooltip("The delayed enter event")]
        [SerializeField] public UnityComponentEvent onDelayedEnter;

        protected override void Awake()
        {
            base.Awake();
            // Turns on collider tracking, which the delayed check depends on.
            monitorColliders = true;
        }

        protected override bool OnEnter(Component collider)
        {
            if (base.OnEnter(collider))
            {
                // Each accepted entry starts its own timer, so leaving and re-entering within the
                // delay can fire the event twice.
                StartCoroutine(TimeCollisionStay(collider));
                return true;
            }

            return false;
        }

        protected IEnumerator TimeCollisionStay(Component collider)
        {
            yield return new WaitForSeconds(delay);

            if (monitoredColliders.Contains(collider))
            {
                if (debug)
                    print("Delay Trigger " + name + " invoking delayed event for " + collider.name);

                onDelayedEnter.Invoke(collider);
            }
        }
    }
}
