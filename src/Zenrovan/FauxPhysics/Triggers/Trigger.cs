/*
 * Tracks which colliders are inside a trigger volume and raises UnityComponentEvents as they enter
 * and leave. Unity's 3D and 2D physics callbacks all funnel into OnEnter, OnExit and OnStay, and
 * each callback is gated by is2D so only the ones matching this trigger's dimension act. When
 * monitorColliders is on, those handlers keep monitoredColliders in step with the physics events.
 * IsIntersecting later walks that list, prunes entries and tests bounds overlap against the
 * trigger component resolved in Awake. SendEventIfInsideCollider builds on IsIntersecting to pass
 * a key to the nearest EventAgent up the hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrovan.Events;

namespace Zenrovan.FauxPhysics.Triggers
{
    /// <summary>
    /// Makes an event agent activate when some object enters
    /// </summary>
    public class Trigger : TriggerBase
    {
        /// <summary>
        /// If we should monitor all colliders that enter the trigger
        /// </summary>
        [Tooltip("If we should monitor all colliders that enter the trigger")]
        [SerializeField]
        public bool monitorColliders = false;

        /// <summary>
        /// Methods to invoke when the trigger is entered
        /// </summary>
        [SerializeField]
        [Tooltip("Methods to invoke when the trigger is entered")]
        public UnityComponentEvent OnTriggerEntered;

        /// <summary>
        /// Methods to invoke when the trigger is exited
        /// </summary>
        [SerializeField]
        [Tooltip("Methods to invoke when the trigger is exited")]
        public UnityComponentEvent OnTriggerExited;

        /// <summary>
        /// The trigger component
        /// </summary>
        private Component trigger;

        /// <summary>
        /// If we should check intersection against trigger objects
        /// </summary>
        [Tooltip("If we should check intersection against trigger objects")]
        [DisplayIf("monitorColliders", true)]
        [SerializeField]
        public bool intersectTriggers = true;

        /// <summary>
        /// A monitored collection of all of the colliders intersecting
        /// </summary>
        protected List<Component> monitoredColliders = new List<Component>();
        
        #region Methods
        /// <summary>
        /// Awake is called when the object is created
        /// </summary>
        protected virtual void Awake()
        {
            // find out what type of trigger we have (3d or 2d)
            trigger = GetTrigger();
        }

        /// <summary>
        /// If the trigger is 3D and something enters the trigger
        /// </summary>
        /// <param name="collider"></param>
        protected void OnTriggerEnter(Collider collider)
        {
            // Unity can deliver both 3D and 2D messages to one object, so the is2D check drops the
            // ones that do not match this trigger. Every callback below follows the same pattern.
            if (is2D)
            {
                return;
            }

            OnEnter(collider);
        }

        /// <summary>
        /// If the trigger is 3D and something exits the trigger
        /// </summary>
        /// <param name="collider"></param>
        protected void OnTriggerExit(Collider collider)
        {
            if (is2D)
            {
                return;
            }

            OnExit(collider);
        }

        /// <summary>
        /// If the trigger is 3D and something stays inside the collider
        /// </summary>
        /// <param name="collider"></param>
        protected void OnTriggerStay(Collider collider)
        {
            if (is2D)
            {
                return;
            }

            OnStay(collider);
        }

        /// <summary>
        /// If the trigger is 2D and something enters the trigger
        /// </summary>
        /// <param name="collider"></param>
        protected void OnTriggerEnter2D(Collider2D collider)
        {
            // This mirrors the 3D guard: a 3D trigger ignores 2D messages.
            if (!is2D)
            {
                return;
            }

            OnEnter(collider);
        }

        /// <summary>
        /// If the trigger is 2D and something exits the trigger
        /// </summary>
        /// <param name="collider"></param>
        protected void OnTriggerExit2D(Collider2D collider)
        {
            if (!is2D)
            {
                return;
            }

            OnExit(collider);
        }

        /// <summary>
        /// If the trigger is 2D and something stays inside the collider
        /// </summary>
        /// <param name="collider"></param>
        protected void OnTriggerStay2D(Collider2D collider)
        {
            if (!is2D)
            {
                return;
            }

            OnStay(collider);
        }

        /// <summary>
        /// Checks during every frame to see if the trigger is intersecting with an object
        /// </summary>
        public void SendEventIfInsideCollider(Key eventData)
        {
            // Nothing is sent while the object is being torn down, while the component is
            // disabled, or while this object is inactive. activeSelf looks only at this object,
            // not at its parents.
            if (isDestroying || !enabled || !gameObject.activeSelf)
            {
                return;
            }
            
            if (IsIntersecting())
            {
                // try to find an event agent on this object or a parent
                EventAgent agent = GetComponentInParent<EventAgent>();

                // With no EventAgent on this object or an ancestor, the key is dropped without any
                // message.
                if (agent)
                {
                    agent.InvokeEvent(eventData);
                }
            }
        }

        /// <summary>
        /// Finds out if the trigger is intersecting anything that it is monitoring
        /// </summary>
        public bool IsIntersecting()
        {
            // A null ignore list means no object is excluded.
            return IsIntersecting(null);
        }

        /// <summary>
        /// Finds out if the trigger is intersecting anything that it is monitoring
        /// </summary>
        public bool IsIntersecting(List<GameObject> ignoreList)
        {
            // If the trigger is disabled then we're not intersecting anything
            if (!enabled)
            {
                // This returns before the list is touched, so no pruning happens while the
                // component is disabled.
                return false;
            }

            // Go through all the monitored colliders
            for (int i = 0; i < monitoredColliders.Count; i++)
            {
                Component col = monitoredColliders[i];

                // Destroyed colliders compare as false and are skipped here, but they are not
                // removed from the list.
                if (!col || (ignoreList != null && ignoreList.Contains(col.gameObject)))
                {
                    continue;
                }

                // Collider2D and Collider share no isTrigger base, so the flag is read per type.
                // Any other component counts as a non-trigger.
                bool isColTrigger = false;

                if (col is Collider2D)
                {
                    isColTrigger = (col as Collider2D).isTrigger;
                }
                else if (col is Collider)
                {
                    isColTrigger = (col as Collider).isTrigger;
                }

                // if we don't intersect triggers and the target is a trigger, stop monitoring it
                if (!intersectTriggers && isColTrigger)
                {
                    // RemoveAt(i--) steps the index back so the element that shifts into slot i is
                    // still visited. For example, with [A, B, C], B is removed at i = 1 and i
                    // becomes 0. The loop then raises i to 1, so C is checked next.
                    monitoredColliders.RemoveAt(i--);
                    continue;
                }

                // Ignore if the object is inactive
                if (!col.gameObject.activeInHierarchy)
                {
                    // remove the collider from the intersection started list because they're dead
                    monitoredColliders.RemoveAt(i--);
                    // Objects inactive in the hierarchy leave the list and count again only after
                    // a later enter or stay callback re-adds them.
                    continue;
                }

                // If we're intersecting, finish
                if (IsInside(col))
                {
                    // The first overlap ends the search, so entries after it are not pruned on
                    // this call.
                    return true;
                }
            }

            // There was nothing intersecting
            return false;
        }

        /// <summary>
        /// Invokes the entered method
        /// </summary>
        public void InvokeEnter()
        {
            // This fires the entered event with a null component, so listeners must cope with
            // having no collider.
            OnTriggerEntered.Invoke(null);
        }

        /// <summary>
        /// Invokes the exit method
        /// </summary>
        public void InvokeExit()
        {
            OnTriggerExited.Invoke(null);
        }

        /// <summary>
        /// Monitors collider that entered
        /// </summary>
        protected virtual bool OnEnter(Component collider)
        {
            if (debug)
            {
                print("Trigger entered on "+name+" by "+collider.name+" and filtering = "+CheckFilters(collider.gameObject));
            }

            // Ignore objects in the layermask
            if (!CheckFilters(collider.gameObject))
            {
                // Filtered-out objects neither join the list nor raise the event, and the false
                // result tells overriding callers that nothing happened.
                return false;
            }

            // If we're monitoring colliders and the collider isnt already being monitored.. add it
            if (monitorColliders && !monitoredColliders.Contains(collider))
            {
                // Contains keeps the list free of duplicates if the same collider enters twice.
                // With monitorColliders off the list stays empty, so IsIntersecting always returns
                // false.
                monitoredColliders.Add(collider);
            }

            OnTriggerEntered.Invoke(collider);
            return true;
        }

        /// <summary>
        /// Monitors collider that exited
        /// </summary>
        protected virtual bool OnExit(Component collider)
        {
            if (debug)
            {
                print("Trigger exited on " + name + " by " + collider.name + " and filtering = " + CheckFilters(collider.gameObject));
            }

            // Ignore objects in the layermask
            if (!CheckFilters(collider.gameObject))
            {
                return false;
            }

            // If we're monitoring colliders and it is already in the and stays list, remove it
            if (monitorColliders && monitoredColliders.Contains(collider))
            {
                // Removing the collider here is what ends its overlap for IsIntersecting.
                monitoredColliders.Remove(collider);
            }

            OnTriggerExited.Invoke(collider);
            return true;
        }

        /// <summary>
        /// Monitors collider that stayed inside
        /// </summary>
        protected virtual bool OnStay(Component collider)
        {
            // Ignore objects in the layermask
            if (!CheckFilters(collider.gameObject))
            {
                return false;
            }

            // If we're monitoring colliders and it is not in the list yet, add it
            if (monitorColliders && !monitoredColliders.Contains(collider))
            {
                // Stay callbacks re-add colliders that were pruned or never recorded on entry, and
                // no event is raised for them.
                monitoredColliders.Add(collider);
            }

            return true;
        }

        /// <summary>
        /// Method to verify whether the component is inside the trigger or not
        /// </summary>
        /// <param name="collider"></param>
        protected bool IsInside(Component collider)
        {
            // if we're using 2d colliders
            if (is2D)
            {
                // Overlap is judged on axis-aligned bounding boxes, so objects whose boxes touch
                // count as inside even if their shapes do not. The trigger resolved in Awake must
                // be the same kind of collider as the one passed in.
                return (collider as Collider2D).bounds.Intersects((trigger as Collider2D).bounds);
            }

            // otherwise use 3D
            return (collider as Collider).bounds.Intersects((trigger as Collider).bounds);
        }
        #endregion
    }
}
