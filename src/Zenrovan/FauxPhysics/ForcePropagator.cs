using UnityEngine;

namespace Zenrovan.FauxPhysics
{
    /// <summary>
    /// Passes along an apply force to all of its children who have IForceReceivers on them
    /// </summary>
    public class ForcePropagator : MonoBehaviour, IForceReceiver, IInitializable
    {
        private IForceReceiver[] receivers;

        public bool Initialized { get { return false; } }

        private void Awake()
        {
            Initialize();
        }

        public void Initialize()
        {
            receivers = GetComponentsInChildren<IForceReceiver>();
        }

        public void ApplyForce(Vector3 position, Vector3 force)
        {
            for (int i = 0; i < receivers.Length; i++)
            {
                if (receivers[i] != (IForceReceiver)this)
                    receivers[i].ApplyForce(position, force);
            }
        }
    }
}
