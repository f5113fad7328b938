/*
 * Counts a value down from a set time each frame and fires onTimerEnd once it goes below zero. It
 * can be driven directly or through two event handlers that Awake subscribes and OnDestroy
 * releases. StopTimer is the reset path, setting the value back to time and pausing, while
 * PauseTimer only freezes it.
 */
using Zenrovan.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Zenrovan.Timing {
    public class Stopwatch : MonoBehaviour, ITimer {

        [Tooltip("The start handler")]
        [SerializeField]
        private EventHandlerBasic startHandler;

        [Tooltip("The stop handler")]
        [SerializeField]
        private EventHandlerBasic stopHandler;

        [Tooltip("Methods to invoke when the timer starts")]
        [SerializeField]
        public UnityEvent onTimerStart;

        [Tooltip("Methods to invoke when the timer ends")]
        [SerializeField]
        public UnityEvent onTimerEnd;

        [Tooltip("The time that the stop watch goes for")]
        [SerializeField]
        private float time = 10;

        public bool Active { get; set; }

        public float Value { get; protected set; }

        private void Awake() {
            // A handler is wired only when it exists and has an event key, and OnDestroy repeats
            // the same test so subscriptions stay matched.
            if(startHandler != null && startHandler.eventKey != null) {
                startHandler.Initialize(this);
                startHandler.onInvoke += StartTimer;
            }
            if(stopHandler != null && stopHandler.eventKey != null) {
                stopHandler.Initialize(this);
                stopHandler.onInvoke += StopTimer;
            }
            // Leaves the timer inactive with a full value; in LoopingStopwatch this call also
            // starts it.
            StopTimer();
        }

        protected virtual void Update() {
            if(Active) {
                Value = Value - Time.deltaTime;
                // Fires when the value drops below zero, not when it equals zero. It only pauses
                // afterwards, so the value stays negative until StopTimer resets it.
                if(Value < 0)
                {
                    onTimerEnd.Invoke();
                    PauseTimer();
                }
            }
        }

        private void OnDestroy() {
            if(startHandler != null && startHandler.eventKey != null) {
                startHandler.Destroy();
                startHandler.onInvoke -= StartTimer;
            }
            if(stopHandler != null && stopHandler.eventKey != null) {
                stopHandler.Destroy();
                stopHandler.onInvoke -= StopTimer;
            }
        }
       
        public virtual void StartTimer() {
            onTimerStart.Invoke();
            Active = true;
        }

        public virtual void PauseTimer() {
            Active = false;
        }

        public virtual void Restart() {
            StopTimer();
            // In LoopingStopwatch, StopTimer already starts the timer, so onTimerStart is invoked
            // twice here.
            StartTimer();
        }

        public virtual void StopTimer() {
            PauseTimer();
            Value = time;
        }
    }
}
