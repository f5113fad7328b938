using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Events
{
    /// <summary>
    /// The event property search for any EventHandler in any parent, which
    /// will be able to be triggered using this object, usually used in the
    /// case where a UnityEvent needs to call some sort of objects event
    /// </summary>
    public class EventPropagator : EventAgent
    {
        [Tooltip("The events that we want to propagate"), SerializeField]
        private List<Key> filter = new List<Key>();
        private EventAgent parentHandler;

        private void Awake()
        {
            Transform parent = transform;
            while ((parent = parent.parent) != null && !parentHandler)
            {
                parentHandler = parent.GetComponent<EventAgent>();
            }
            if (!parentHandler)
            {
                Debug.LogError(name + " could not find a parent handler to propagate events to");
            }
        }

        public override void InvokeEvent(Key key)
        {
            if (filter.Contains(key))
            {
                parentHandler.InvokeEvent(key);
            }
        }

        public override void InvokeEvent(Key key, object value)
        {
            if (filter.Contains(key))
            {
                parentHandler.InvokeEvent(key, value);
            }
        }
    }
}
