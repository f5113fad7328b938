using System.Collections;
using UnityEngine;

namespace Zenrovan.Events
{
    /// <summary>
    /// This is a special type of chainable event, where it just acts as a simple counter, when the event has been called X amount of times
    /// it will invoke a chainEvent
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Event/Counter Event")]
    public class CounterEvent : GlobalEvent
    {
        #region Variables
        [Tooltip("The amount of events needed to trigger the event"), SerializeField]
        private int eventCount = 2;

        [SerializeField, Tooltip("If we should reset the event counter once it triggered")]
        private bool resetOnComplete;

        public int TriggerCount { get; private set; }
        private Coroutine delayIncrementCoroutine;
        #endregion

        #region Functionality
        /// <summary>
        /// Increments the trigger count, and if its above the event count, it says its complete
        /// </summary>
        public void Increment()
        {
            TriggerCount++;

            if (TriggerCount >= eventCount)
            {
                InvokeGlobal();
                if (resetOnComplete)
                {
                    TriggerCount = 0;
                }
            }
        }

        /// <summary>
        /// Increments the counter after a certain amount of seconds
        /// </summary>
        public void IncrementDelayed(float delay)
        {
            delayIncrementCoroutine = ApplicationManager.Instance.StartCoroutine(DelayedIncrement(delay));
        }

        /// <summary>
        /// Increments the number of events needed to trigger this counter event
        /// </summary>
        public void IncrementEventCount()
        {
            eventCount++;
        }

        /// <summary>
        /// Resets the current trigger count
        /// </summary>
        public void ResetCounter()
        {
            if (delayIncrementCoroutine != null)
            {
                ApplicationManager.Instance.StopCoroutine(delayIncrementCoroutine);
            }

            TriggerCount = 0;

            if (debug)
            {
                Debug.Log("Reseting counter on " + name);
            }
        }

        /// <summary>
        /// Resets the amount of events needed to trigger this counter event
        /// </summary>
        public void ResetEventCount()
        {
            eventCount = 0;
        }

        /// <summary>
        /// Resets the entire counter event
        /// </summary>
        public void ResetAll()
        {
            ResetCounter();
            ResetEventCount();

            if (debug)
            {
                Debug.Log("Reseting event count on " + name);
            }
        }

        private IEnumerator DelayedIncrement(float delay)
        {
            yield return new WaitForSeconds(delay);
            delayIncrementCoroutine = null;
            Increment();
        }
        #endregion
    }
}
