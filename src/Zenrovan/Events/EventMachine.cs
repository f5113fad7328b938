/*
 * A GlobalEvent whose triggers are routed through conditional machine events rather than its own
 * handlers. It keeps a string-keyed memory filled by SetMemory. On each trigger, every
 * MachineEvent reads the value stored under its condition's key and, if the condition accepts it,
 * fires its own GlobalEvent globally or on an EventAgent. Handlers registered under the machine's
 * own key are not called, since both trigger overrides skip the base implementation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Events
{
    /// <summary>
    /// This is a global event that keeps an internal memory log and compares it with MachineEvent so
    /// that an event can be invoked considering whatever operator it has
    /// </summary>
	public class EventMachine : GlobalEvent
	{
        [Tooltip("All of the machine events that we can invoke"), SerializeField]
        private MachineEvent[] machineEvents = new MachineEvent[0];

		protected Dictionary<string, object> memory = new Dictionary<string, object>();

        [Serializable]
        public class MachineEvent
        {
            [SerializeField]
            private GlobalEvent globalEvent;
            [SerializeField]
            private bool passValue;

            [SerializeField]
            private Condition condition;

            public void TryInvoke(EventMachine machine, object value)
            {
                object memory = machine.GetMemory(condition.key, condition.ValueType);

                // Payload priority: a non-null incoming value wins, else the remembered value if
                // passValue is set, else no value. For example, with passValue on and 3 stored
                // under the key, an accepted untyped trigger sends 3.
                if (condition.Compare(memory))
                {
                    if (value != null)
                    {
                        globalEvent.InvokeGlobal(value);
                    }
                    else if (passValue)
                    {
                        globalEvent.InvokeGlobal(memory);
                    }
                    else
                    {
                        globalEvent.InvokeGlobal();
                    }
                }
            }

            public void TryInvokeOn(EventAgent handler, EventMachine machine, object value)
            {
                object memory = machine.GetMemory(condition.key, condition.ValueType);

                if (condition.Compare(memory))
                {
                    if (value != null)
                    {
                        handler.InvokeEvent(globalEvent, value);
                    }
                    else if (passValue)
                    {
                        handler.InvokeEvent(globalEvent, memory);
                    }
                    else
                    {
                        handler.InvokeEvent(globalEvent);
                    }
                }
            }
        }

        private void Awake()
        {
            memory.Clear();
        }

        public object GetMemory(string key, Type type)
        {
            object value;
            if (!memory.TryGetValue(key, out value))
            {
                // Missing keys read as the type's default, such as 0 for int or false for bool,
                // and as null for reference types, so a condition still gets a value to compare
                // before anything is stored.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            return value;
        }

        public void SetMemory(string key, object value)
        {
            memory[key] = value;
        }
		
        protected override void TriggerGlobal(object obj = null)
        {
            for (int i = 0; i < machineEvents.Length; i++)
            {
                machineEvents[i].TryInvoke(this, obj);
            }
        }

        protected override void TriggerOn(Component component, object obj = null)
        {
            // Accepts an EventAgent directly or looks one up on the component's GameObject;
            // without one the trigger does nothing.
            var eventAgent = (component is EventAgent) ? (EventAgent)component : component.GetComponent<EventAgent>();
            if (eventAgent)
            {
                for (int i = 0; i < machineEvents.Length; i++)
                {
                    machineEvents[i].TryInvokeOn(eventAgent, this, obj);
                }
            }
        }
    }
}
