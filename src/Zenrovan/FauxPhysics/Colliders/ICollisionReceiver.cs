using UnityEngine;

namespace Zenrovan.FauxPhysics.Colliders
{
    /// <summary>
    /// A component that is handed the collisions of another collider by a CollisionPropagator
    /// </summary>
    public interface ICollisionReceiver
    {
        void TriggerCollisionEnter(Collision collision);
        void TriggerCollisionStay(Collision collision);
        void TriggerCollisionExit(Collision collision);
    }
}
