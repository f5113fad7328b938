/*
 * Sends a Key event to every EventAgent whose GameObject has a collider on the chosen layers
 * within radius of this transform, using 3D or 2D physics as configured.
 */
using UnityEngine;

namespace Zenrovan.Events
{
    /// <summary>
    /// This simple component is used to invoke an event on every agent within a radius of it
    /// </summary>
    public class OverlapEvent : MonoBehaviour
    {
        [Tooltip("The layers we want to send events to"), SerializeField]
        private LayerMask layerMask;

        [Tooltip("The radius of the overlapping"), SerializeField]
        private float radius = 1f;

        [Tooltip("If we should use 2D physics"), SerializeField]
        private bool is2D;

        public void InvokeOverlap(Key sendEvent)
        {
            if (is2D)
            {
                OverlapCircle(sendEvent);
            }
            else
            {
                OverlapSphere(sendEvent);
            }
        }

        private void OverlapSphere(Key sendEvent)
        {
            var hits = Physics.OverlapSphere(transform.position, radius, layerMask);
            SendEvent(hits, sendEvent);
        }

        private void OverlapCircle(Key sendEvent)
        {
            var hits = Physics2D.OverlapCircleAll(transform.position, radius, layerMask);
            SendEvent(hits, sendEvent);
        }

        /// <summary>
        /// Both collider array types pass as Component[]. Agents are found per collider, so an
        /// object with two colliders in range receives the event twice.
        /// </summary>
        private void SendEvent(Component[] components, Key sendEvent)
        {
            for (int i = 0; i < components.Length; i++)
            {
                // Colliders without an EventAgent on the same GameObject are skipped.
                var handler = components[i].GetComponent<EventAgent>();
                if (handler)
                {
                    handler.InvokeEvent(sendEvent);
                }
            }
        }
    }
}
