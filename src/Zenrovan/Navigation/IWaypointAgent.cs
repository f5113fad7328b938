using UnityEngine;

namespace Zenrovan.Navigation
{
    /// <summary>
    /// An object that follows the waypoints of the path with its key
    /// </summary>
    public interface IWaypointAgent
    {
        Entity Key { get; }
        Transform Target { get; set; }
        float DesiredSpeed { get; set; }
    }
}
