/*
 * Raises onTriggerStay for every physics stay callback from an object that passes the filters.
 * Optionally, the event fires only once that object's position lies inside the trigger's bounds.
 * The 3D and 2D stay callbacks both route to OnStay, each gated by is2D, and the trigger component
 * resolved in Awake supplies the bounds for the position test.
 */
using UnityEngine;
using Zenrovan.Events;

namespace Zenrovan.FauxPhysics.Triggers
{
    /// <summary>
    /// Makes an event agent activate when some object is within the vicinity
    /// </summary>
    public class TriggerStay : TriggerBase
    {
        /// <summary>
        /// If the position of the object also needs to be inside the trigger
        /// </summary>
        [Tooltip("If the position of the object also needs to be inside the trigger")]
        [SerializeField]
        public bool positionPerfect = false;

        /// <summary>
        /// Methods to invoke when the trigger is entered
        /// </summary>
        [SerializeField]
        [Tooltip("Methods to invoke when the trigger is entered")]
        public UnityComponentEvent onTriggerStay;

        /// <summary>
        /// The trigger component
        /// </summary>
        private Component trigger;

        #region Methods
        /// <summary>
        /// Awake is called when the object is created
        /// </summary>
        private void Awake()
        {
            // find out what type of trigger we have (3d or 2d)
            trigger = GetTrigger();
        }

        /// <summary>
        /// If the trigger is 3D and something stays inside the collider
        /// </summary>
        /// <param name="collider"></param>
        protected void OnTriggerStay(Collider collider)
        {
            // This is the same dimension gate as in the entry handlers: a 2D trigger ignores 3D
            // stay messages, and the reverse below.
            if (is2D)
            {
                return;
            }

            OnStay(collider);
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
        /// Monitors collider that stayed inside
        /// </summary>
        protected virtual bool OnStay(Component collider)
        {
            if (debug)
            {
                print("Trigger stayed on " + name + " by " + collider.name + " and filtering = " + CheckFilters(collider.gameObject));
            }

            // Ignore objects in the layermask
            if (!CheckFilters(collider.gameObject))
            {
                // Filtered objects are ignored without raising the event, and the false result
                // reports that to overriding callers.
                return false;
            }

            // If we need the object centered as well
            if (positionPerfect)
            {
                // if we're using 2d colliders
                if (is2D)
                {
                    // if the object is not perfectly within the bounds
                    if (!(trigger as Collider2D).bounds.Contains((Vector2)collider.transform.position))
                    {
                        // In 2D the test uses the collider's own transform position, cast to
                        // Vector2 so depth is dropped.
                        return false;
                    }
                }
                else
                {
                    // if the object is not perfectly within the bounds
                    if (!(trigger as Collider).bounds.Contains(collider.transform.position))
                    {
                        // In 3D the test uses the collider's own transform position, so a
                        // collider nested under a container counts by where it sits itself.
                        return false;
                    }
                }
            }

            // Otherwise the object is inside the group and we're not waiting on position
            onTriggerStay.Invoke(collider);
            // The event fires on each stay callback that passes, so listeners are called
            // repeatedly while the object remains rather than once per entry.
            return true;
        }
        #endregion
    }
}
