/*
 * A GlobalEvent that, when triggered, fires a list of other GlobalEvents, each after its own delay
 * in seconds, either globally or on the component it was triggered on. Delayed steps run as
 * coroutines on ApplicationManager.Instance. Each delayed step adds to lockCount until a matching
 * Release timer expires, and when lockWhenCalled is set a new trigger is ignored while that count
 * is above zero. Stop cancels every pending step, timer and InvokeGlobalAfter call and clears the
 * lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Events
{
    /// <summary>
    /// This is just a series of timed events
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Event/Event Timeline")]
    public class EventTimeline : GlobalEvent
    {
        #region Variables
        [SerializeField, Tooltip("If only one call should be allowed to the timeline at once")]
        private bool lockWhenCalled;

        [Tooltip("All of the events to trigger"), SerializeField]
        private EventPlayer[] events;

        /// <summary>
        /// Number of delayed steps whose delay has not yet elapsed; zero-delay steps never add to
        /// it.
        /// </summary>
        private int lockCount;

        private List<Coroutine> timers = new List<Coroutine>();
        private List<Coroutine> routines = new List<Coroutine>();
        #endregion


        #region Setup
        public void Stop()
        {
            for (int i = timers.Count - 1; i >= 0; i--)
            {
                ApplicationManager.Instance.StopCoroutine(timers[i]);
                timers.RemoveAt(i);
            }

            for (var i = routines.Count - 1; i >= 0; i--)
            {
                ApplicationManager.Instance.StopCoroutine(routines[i]);
                routines.RemoveAt(i);
            }

            for (int i = invokes.Count - 1; i >= 0; i--)
            {
                ApplicationManager.Instance.StopCoroutine(invokes[i]);
                invokes.RemoveAt(i);
            }
            lockCount = 0;
        }

        private void Awake()
        {
            lockCount = 0;
        }
        #endregion

        #region Functionality
        protected override void TriggerGlobal(object obj = null)
        {
            Invoke(null, obj);
        }

        protected override void TriggerOn(Component component, object obj = null)
        {
            Invoke(component, obj);
        }

        private void Invoke(Component component, object data)
        {
            // The lock is checked once per call, so a whole trigger is either run or dropped. For
            // example, with steps at 0 and 2 seconds, a second trigger 1 second after the first is
            // ignored, while one after 3 seconds runs.
            if (!lockWhenCalled || lockCount == 0)
            {
                for (int i = 0; i < events.Length; i++)
                {
                    var routine = events[i].Trigger(component, data);
                    if (events[i].time != 0)
                    {
                        lockCount++;
                        routines.Add(routine);

                        // The Release timer waits the same time as the step's own delay, so the
                        // lock clears at about the moment that step fires.
                        timers.Add(ApplicationManager.Instance.StartCoroutine(Release(routine, events[i].time)));
                    }
                }
            }
        }

        private void Unlock()
        {
            lockCount--;
        }

        private System.Collections.IEnumerator Release(Coroutine routine, float time)
        {
            yield return new WaitForSeconds(time);
            Unlock();
            routines.Remove(routine);
        }
        #endregion

        [Serializable]
        private class EventPlayer
        {
            public GlobalEvent globalEvent;
            public event StateChanged OnInvoke;
            public float time;

            public Coroutine Trigger(Component component, object data)
            {
                // Zero-delay steps fire synchronously and return null, which is why Invoke records
                // routines only for nonzero times.
                if (time == 0)
                {
                    Invoke(component, data);
                }
                else
                {
                    return ApplicationManager.Instance.StartCoroutine(DelayedInvoke(component, data));
                }
                return null;
            }

            public void SetTime(float time)
            {
                this.time = time;
            }

            private System.Collections.IEnumerator DelayedInvoke(Component component, object data)
            {
                yield return new WaitForSeconds(time);
                Invoke(component, data);
            }

            private void Invoke(Component component, object data)
            {
                // Unity's null check on component decides the target: a live component receives
                // the event via InvokeOn, otherwise it goes out globally. A null data picks the
                // parameterless overload.
                if (component)
                {
                    if (data != null)
                    {
                        globalEvent.InvokeOn(component, data);
                    }
                    else
                    {
                        globalEvent.InvokeOn(component);
                    }
                }
                else
                {
                    if (data != null)
                    {
                        globalEvent.InvokeGlobal(data);
                    }
                    else
                    {
                        globalEvent.InvokeGlobal();
                    }
                }
                if (OnInvoke != null)
                {
                    OnInvoke();
                }
            }
        }

    }

}
