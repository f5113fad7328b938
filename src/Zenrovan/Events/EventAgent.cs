using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenrovan.Events
{
    /// <summary>
    /// This is the base event agent that is used by EventTrigger's to listen for
    /// relevant events to trigger subsequent behaviours
    /// </summary>
    [ExecuteInEditMode]
    public class EventAgent : BaseMonoBehaviour
    {
        [Tooltip("All of the handlers for events"), SerializeField]
        private EventHandlerAdvanced[] handlers = new EventHandlerAdvanced[0];
        private Dictionary<Key, List<IZenrovanEvent>> events;
        private Dictionary<Key, List<IZenrovanEvent>> Events
        {
            get
            {
                if (events == null)
                {
                    events = events.Initialize(handlers.Select(handler => handler.eventKey).ToArray(), handlers);
                }
                return events;
            }
        }

        #region Setup
        /// <summary>
        /// This initializes any of the objects
        /// </summary>
        private void Awake()
        {
            for (int i = 0; i < handlers.Length; i++)
            {
                handlers[i].Initialize(gameObject);
            }
        }

        private void OnValidate()
        {
            if (handlers != null)
            {
                for (int i = 0; i < handlers.Length; i++)
                {
                    handlers[i].UpdateName();
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            for (int i = 0; i < handlers.Length; i++)
            {
                handlers[i].Destroy();
            }
        }
        #endregion

        #region Functionality
        /// <summary>
        /// This invokes every handler registered on this agent for the given event key
        /// </summary>
        public virtual void InvokeEvent(Key key)
        {
            if (!HasEvent(key))
                return;

            List<IZenrovanEvent> events = Events[key];
            for (int i = 0; i < events.Count; i++)
            {
                events[i].InvokeEvent();
            }
        }

        /// <summary>
        /// This is the same as <see cref="InvokeEvent(Key)"/> but uses generic data, this will be ignored
        /// if the given event isn't using some parsable type
        /// </summary>
        public virtual void InvokeEvent(Key key, object value)
        {
            if (!HasEvent(key))
                return;

            List<IZenrovanEvent> events = Events[key];
            for (int i = 0; i < events.Count; i++)
            {
                events[i].InvokeEvent(value);
            }
        }
        
        /// <summary>
        /// This uses the <see cref="GlobalEvent"/> class instead of passing its key, this is to 
        /// prevent having to rigorously pass the key around with events
        /// </summary>
        public void InvokeGlobalEvent(GlobalEvent eventBase)
        {
            eventBase.InvokeGlobal();
        }

        /// <summary>
        /// Checks to see if this event agent has a certain event, and is debug mode is enabled, it will trigger
        /// and error if its missing
        /// </summary>
        private bool HasEvent(Key eventKey)
        {
            if (debug && !Events.ContainsKey(eventKey))
            {
                Debug.LogError("Event with key " + eventKey + " invoked on " + name + " but the event does not exist");
            }
            return Events.ContainsKey(eventKey);
        }
        #endregion
    }

}
