/*
 * Teleports objects between two linked triggers. An accepted entry moves the entering object's
 * root to the linked portal, keeping its offset from the portal, then notifies the linked portal
 * and the object's EventAgent.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenrovan.Events;

namespace Zenrovan.FauxPhysics.Triggers
{
    public class PortalTrigger : Trigger
    {
        [Tooltip("The other portal that we will teleport to")]
        [SerializeField] private PortalTrigger linkedPortal;
        [Tooltip("The event to invoke on the other object when they travel throudh the portal")]
        [SerializeField] private Key portalEvent;
        [Tooltip("When an object exits this portal")]
        [SerializeField] public UnityComponentEvent onPortalTraversed;
        /// <summary>
        /// Objects that just arrived here through the linked portal; they are ignored until they
        /// exit, so arriving does not send them straight back.
        /// </summary>
        private List<GameObject> ignoreList = new List<GameObject>();

        protected override bool OnEnter(Component collider)
        {
            if (ignoreList.Contains(collider.gameObject))
                return false;

            if (base.OnEnter(collider))
            {
                var positionOffset = collider.transform.root.position - transform.position;
                // Only position changes: a root 2 units right of this portal lands 2 units right
                // of the linked one, with its rotation untouched.
                collider.transform.root.position = linkedPortal.transform.position + positionOffset;
                linkedPortal.ignoreList.Add(collider.gameObject);
                linkedPortal.onPortalTraversed.Invoke(collider);

                if (portalEvent != null)
                {
                    var agent = collider.GetComponentInParent<EventAgent>();

                    if (agent)
                        agent.InvokeEvent(portalEvent);
                }

                return true;
            }

            return false;
        }

        protected override bool OnExit(Component collider)
        {
            if (base.OnExit(collider) && ignoreList.Contains(collider.gameObject))
            {
                ignoreList.Remove(collider.gameObject);

                return true;
            }

            return false;
        }
    }
}
