using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.Events
{
    /// <summary>
    /// This class is a simple wrapper around the unity invoke, which invokes the completion events after a delay
    /// </summary>
    public class TimerEvent : MonoBehaviour
    {
        #region Variables
        [Tooltip("If we should start the timer in the awake method"), SerializeField]
        private bool startOnAwake;

        [Tooltip("Methods to invoke every time the timer completes"), SerializeField]
        private UnityEvent onComplete;

        [Tooltip("The default delay to use when invoking events"), SerializeField]
        private float delay = 1f;
        #endregion

        #region Setup
        private void Awake()
        {
            if (startOnAwake)
            {
                InvokeAfter(delay);
            }
        }
        #endregion

        #region Functionality
        /// <summary>
        /// Invokes the completion of the event after a certain time period
        /// </summary>
        public void InvokeAfter(float seconds)
        {
            Invoke("TriggerEvent", seconds);
        }

        private void TriggerEvent()
        {
            onComplete.Invoke();
        }
        #endregion
    }
}
