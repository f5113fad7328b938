/*
 * Waypoint that also sets the agent's desired speed, besides handing the agent its next target.
 * The agent is searched for anywhere under the entering collider's root, and only one with a
 * matching key is affected.
 */
using UnityEngine;

namespace Zenrovan.Navigation
{
    public class SpeedWaypoint : Waypoint
    {
        [SerializeField]
        [Tooltip("The desired speed to be upon reaching this waypoint")]
        private float desiredSpeed;

        protected override void OnTriggerEnter(Collider collider)
        {
            IWaypointAgent waypointAgent = collider.transform.root.GetComponentInChildren<IWaypointAgent>();
            if(waypointAgent != null && waypointAgent.Key == key)
            {
                waypointAgent.Target = transform;
                waypointAgent.DesiredSpeed = desiredSpeed;
            }
        }
    }
}
