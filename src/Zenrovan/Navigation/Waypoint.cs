/*
 * Each waypoint registers itself, in the lifecycle callback that addMethod selects, into a list
 * shared by every waypoint with the same key, and records its 1-based place in that list. When an
 * agent with a matching key enters the trigger, this waypoint becomes the agent's target. Removal
 * in the matching callback takes it out of the list, has AdjustIndex shift the later indices down,
 * and raises OnPathShortened.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenrovan.Navigation
{
    public class Waypoint : MonoBehaviour
    {
        /// <summary>
        /// Static, so one list per key is shared by every Waypoint instance.
        /// </summary>
        protected static Dictionary<Entity, List<Waypoint>> wayPoints = new Dictionary<Entity, List<Waypoint>>();

        public delegate void PathShortened(int index);
        public event PathShortened OnPathShortened;

        [Tooltip("The key for this waypoint"), SerializeField]
        protected Entity key;

        [SerializeField]
        [Tooltip("Method to add the waypoint")]
        protected InitializeMethod addMethod;

        [SerializeField]
        [Tooltip("If we want to see debug info on the waypoints")]
        protected bool debug;

        protected int indexInPath;

        private void Awake()
        {
            if (addMethod == InitializeMethod.AWAKE)
            {
                Initialize();
            }
        }

        private void Start()
        {
            if (addMethod == InitializeMethod.START)
            {
                Initialize();
            }
        }

        private void OnEnable()
        {
            if (addMethod == InitializeMethod.ENABLE)
            {
                Initialize();
            }
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
            // Only a component on the collider's own object is found, unlike SpeedWaypoint, which
            // searches under the root.
            IWaypointAgent waypointAgent = collider.GetComponent<IWaypointAgent>();
            if(waypointAgent != null && waypointAgent.Key == key)
            {
                waypointAgent.Target = transform;
            }
        }

        private void OnDisable()
        {
            // Removal is reported from the callback that mirrors the one that registered the
            // waypoint.
            if(addMethod == InitializeMethod.ENABLE)
            {
                RemoveFromPath();
                if (OnPathShortened != null)
                {
                    OnPathShortened(indexInPath);
                }
            }
        }

        private void OnDestroy()
        {
            if (addMethod == InitializeMethod.AWAKE || addMethod == InitializeMethod.START)
            {
                RemoveFromPath();
                if (OnPathShortened != null)
                {
                    OnPathShortened(indexInPath);
                }
            }
        }

        private void Initialize()
        {
            if (!wayPoints.ContainsKey(key))
            {
                wayPoints.Add(key, new List<Waypoint>());
            }

            wayPoints[key].Add(this); 
            // Read after adding, so the first waypoint for a key gets index 1.
            indexInPath = wayPoints[key].Count;
            OnPathShortened += AdjustIndex;
        }

        private void RemoveFromPath()
        {
            List<Waypoint> path;
            if (wayPoints.TryGetValue(key, out path) && path.Remove(this))
            {
                path.ForEach(waypoint => waypoint.AdjustIndex(indexInPath));
            }
            // Initialize subscribes again when the waypoint is re-enabled.
            OnPathShortened -= AdjustIndex;
        }

        private void AdjustIndex(int destroyedIndex)
        {
            // Only waypoints after the removed one move down. With indices 1, 2 and 3, removing 2
            // leaves 1 unchanged and turns 3 into 2.
            if(destroyedIndex < indexInPath)
            {
                --indexInPath;
            }
        }
    }
}
