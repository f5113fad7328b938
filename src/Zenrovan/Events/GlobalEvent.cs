/*
 * An event asset that objects subscribe to through a static registry mapping each event to its
 * IZenrovanEvent handlers, shared by every instance. InvokeGlobal and its overloads reach all
 * registered handlers through TriggerGlobal. InvokeOn goes only to the EventAgent on one
 * component's GameObject, which runs its own handlers keyed by this event. Subclasses replace
 * TriggerGlobal and TriggerOn to change what a trigger does, and in debug mode each delivered call
 * is logged with a timestamp and stack trace.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Events
{
    /// <summary>
    /// An event is a simple way to trigger something happening in the game, rather than using
    /// hard references, it uses a shared key asset to make it more flexible, so if objects need
    /// to do things when this event is fired, it uses a registered <see cref="EventHandlerBasic"/>
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Event/Event Base")]
    public class GlobalEvent : Key
    {
        #region Variables
        protected class EventCallLog
        {
            public bool showing;
            public string log;
            public string name;

            public EventCallLog(string name, string log)
            {
                this.name = name;
                this.log = log;
            }
        }

        /// <summary>
        /// Static and shared by all events, keyed by event asset. RegisterHandler does not check
        /// for duplicates, so a handler added twice runs twice per trigger.
        /// </summary>
        protected static Dictionary<GlobalEvent, List<IZenrovanEvent>> eventHandlers = new Dictionary<GlobalEvent, List<IZenrovanEvent>>();

        protected List<EventCallLog> calls = new List<EventCallLog>();
        protected List<Coroutine> invokes = new List<Coroutine>();
        #endregion

        #region Setup
        private void Awake()
        {
            // Empties this event's handler list when the asset wakes, keeping the dictionary entry
            // for later registrations.
            if (eventHandlers.ContainsKey(this))
            {
                eventHandlers[this].Clear();
            }
        }
        #endregion

        #region Functionality
        public void InvokeGlobal()
        {
            TriggerGlobal();
        }

        public void InvokeGlobalAfter(float seconds)
        {
            // The coroutine is kept in invokes while pending so it can be stopped, and a second
            // coroutine with the same wait drops it from the list afterwards.
            var invoke = ApplicationManager.Instance.StartCoroutine(DelayedInvoke(seconds));
            invokes.Add(invoke);
            ApplicationManager.Instance.StartCoroutine(ForgetInvoke(invoke, seconds));
        }

        private IEnumerator ForgetInvoke(Coroutine invoke, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            invokes.Remove(invoke);
        }

        /// <summary>
        /// The bool, int, float and string overloads only box the value into the object path.
        /// </summary>
        public void InvokeGlobal(bool obj)
        {
            TriggerGlobal(obj);
        }

        public void InvokeGlobal(int obj)
        {
            TriggerGlobal(obj);
        }

        public void InvokeGlobal(float obj)
        {
            TriggerGlobal(obj);
        }

        public void InvokeGlobal(string obj)
        {
            TriggerGlobal(obj);
        }

        public void InvokeGlobal(object obj)
        {
            TriggerGlobal(obj);
        }

        public void InvokeOn(Component component)
        {
            TriggerOn(component);
        }

        public void InvokeOn(Component component, object obj)
        {
            TriggerOn(component, obj);
        }

        public static void RegisterHandler(IZenrovanEvent receiver, GlobalEvent key)
        {
            if (!eventHandlers.ContainsKey(key))
            {
                eventHandlers.Add(key, new List<IZenrovanEvent>());
            }
            eventHandlers[key].Add(receiver);
        }

        public static void DeregisterHandler(IZenrovanEvent receiver, GlobalEvent key)
        {
            if (eventHandlers.ContainsKey(key))
            {
                eventHandlers[key].Remove(receiver);
            }
        }
        #endregion

        #region Triggers
        protected virtual void TriggerGlobal(object obj = null)
        {
            if (eventHandlers.ContainsKey(this))
            {
                // Nullness picks the handler overload: a boxed 0 or false is non-null, so
                // InvokeGlobal(0) still reaches InvokeEvent(object).
                if (obj == null)
                {
                    for (int i = 0; i < eventHandlers[this].Count; i++)
                    {
                        eventHandlers[this][i].InvokeEvent();
                    }
                }
                else
                {
                    for (int i = 0; i < eventHandlers[this].Count; i++)
                    {
                        eventHandlers[this][i].InvokeEvent(obj);
                    }
                }

                if (debug)
                {
                    // Logged whenever a handler list exists for this event, even an empty one,
                    // with the time as hours:minutes:seconds:milliseconds and the current stack
                    // trace.
                    calls.Add(new EventCallLog(System.DateTime.Now.ToString("H:m:s:fff") + " Invoke", System.Environment.StackTrace));
                }
            }
            else if (debug)
            {
                Debug.LogError("Global event with key " + name + " has no registered receivers");
            }
        }
        protected virtual void TriggerOn(Component component, object obj = null)
        {
            // Only the component's own GameObject is searched, not its parents or children, and
            // the static registry is not involved.
            var eventAgent = component.GetComponent<EventAgent>();
            if (eventAgent)
            {
                if (obj == null)
                {
                    eventAgent.InvokeEvent(this);
                }
                else
                {
                    eventAgent.InvokeEvent(this, obj);
                }
                if (debug)
                {
                    calls.Add(new EventCallLog(System.DateTime.Now.ToString("H:m:s:fff") + " Invoke with data " + obj, System.Environment.StackTrace));
                }
            }
            else if (debug)
            {
                Debug.LogWarning("Trying to invoke event " + name + " on " + component.name + " but it does not contain an event receiver");
            }
            return;
        }
        #endregion


        /// <summary>
        /// Goes through InvokeGlobal, so a subclass's TriggerGlobal override applies to delayed
        /// calls too.
        /// </summary>
        private System.Collections.IEnumerator DelayedInvoke(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            InvokeGlobal();
        }
    }
}
