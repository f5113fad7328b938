using UnityEngine;

namespace Zenrovan.FauxPhysics
{
    /// <summary>
    /// A component that reacts to a force applied at a point
    /// </summary>
    public interface IForceReceiver
    {
        void ApplyForce(Vector3 position, Vector3 force);
    }
}
