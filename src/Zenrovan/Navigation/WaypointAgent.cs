/*
 * Holds the path key that a waypoint must match, and relays each new waypoint target and desired
 * speed through UnityEvents so listeners can react without polling.
 */
using UnityEngine;

namespace Zenrovan.Navigation
{
    public class WaypointAgent : MonoBehaviour, IWaypointAgent
    {
        [Tooltip("The key for the path we want to follow")]
        [SerializeField]
        private Entity key;

        [Tooltip("The target waypoint")]
        [SerializeField]
        private Transform target;

        [Tooltip("The desired speed;")]
        [SerializeField]
        private float desiredSpeed;

        [Tooltip("When a new waypoint is set")]
        [SerializeField]
        public UnityTransformEvent OnSetWaypoint;

        [Tooltip("When a new desired speed is aquired")]
        [SerializeField]
        public UnityFloatEvent OnSetDesiredSpeed;

        public Transform Target
        {
            get
            {
                return target;
            }

            set
            {
                target = value;
                // Raised on every assignment, even when the same transform is assigned again.
                OnSetWaypoint.Invoke(target);
            }
        }

        public float DesiredSpeed
        {
            get
            {
                return desiredSpeed;
            }

            set
            {
                desiredSpeed = value;
                OnSetDesiredSpeed.Invoke(value);
            }
        }

        public Entity Key
        {
            get
            {
                // Read-only here. Waypoints compare it with their own key before they touch Target
                // or DesiredSpeed.
                return key;
            }
        }
    }
}
