/*
 * Combines several Trigger components into a single on/off signal. Each frame, Update asks the
 * triggers in order whether any of them is intersecting, and it raises onIntersect or
 * onNotIntersect only when that combined state flips. The intersecting flag is the edge detector
 * shared with ManualCheckIntersecting, which instead fires its event on every call.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.FauxPhysics.Triggers
{
    /// <summary>
    /// Relates a grouping of triggers with a single UnityEvent
    /// </summary>
    public class TriggerGroup : MonoBehaviour
    {
        /// <summary>
        /// If we should find all the triggers under the root object
        /// </summary>
        [Tooltip("If we should find all the triggers under the root object")]
        [SerializeField]
        private bool autoFindTriggers;

        /// <summary>
        /// All of the triggers for the collection
        /// </summary>
        [Tooltip("All of the triggers for the collection")]
        [SerializeField]
        private Trigger[] triggers;

        /// <summary>
        /// Methods to invoke when at least one object intersects
        /// </summary>
        [Tooltip("Methods to invoke when at least one object intersects")]
        public UnityEvent onIntersect;

        /// <summary>
        /// Methods to invoke when no objects intersect
        /// </summary>
        [Tooltip("Methods to invoke when no objects intersect")]
        public UnityEvent onNotIntersect;

        /// <summary>
        /// If the group is intersecting anything
        /// </summary>
        private bool intersecting = false;
        
        #region Methods
        /// <summary>
        /// Awake is called when the object is created
        /// </summary>
        private void Awake()
        {
            // if we need to find all of the triggers automatically
            if (autoFindTriggers)
            {
                // The search starts from the hierarchy root rather than this object, includes
                // inactive triggers and overwrites any array set in the inspector. Update then
                // skips the inactive triggers each frame.
                triggers = transform.root.GetComponentsInChildren<Trigger>(true);
            }
        }

        /// <summary>
        /// Update is called once per frame
        /// </summary>
        private void Update()
        {
            // go through all the triggers
            for (int i = 0; i < triggers.Length; i++)
            {
                // If the collider is active and intersecting
                if (triggers[i].gameObject.activeInHierarchy && triggers[i].IsIntersecting())
                {
                    // if we arent intersecting yet
                    if (!intersecting)
                    {
                        // we are
                        intersecting = true;

                        // invoke the methods
                        onIntersect.Invoke();
                    }

                    // Returning on the first hit means later triggers are not asked, so they also
                    // skip their pruning. The not-intersecting branch below is reached only when
                    // no active trigger overlaps.
                    return;
                }
            }

            // if we are intersecting
            if (intersecting)
            {
                // we're not anymore
                intersecting = false;

                // invoke the non colliding methods
                onNotIntersect.Invoke();
            }
        }

        /// <summary>
        /// Manually checks whether this object is intersecting anything or not
        /// </summary>
        public void ManualCheckIntersecting()
        {
            // go through all the triggers
            for (int i = 0; i < triggers.Length; i++)
            {
                // If the collider is active and intersecting
                if (triggers[i].gameObject.activeInHierarchy && triggers[i].IsIntersecting())
                {
                    // Unlike Update, this sets the state and invokes the event even when nothing
                    // has changed, so listeners can be told the same thing twice in a row.
                    intersecting = true;

                    // Invoke the methods
                    onIntersect.Invoke();
                    return;
                }
            }

            intersecting = false;

            // Invoke the methods
            onNotIntersect.Invoke();
        }
        #endregion
    }
}
