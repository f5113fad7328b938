/*
 * Serializable handlers that tie a GlobalEvent asset to a response. Initialize records the owner
 * and adds the handler to GlobalEvent's static registry under eventKey, Destroy removes it, and
 * GlobalEvent or an EventAgent then calls InvokeEvent. The basic handler raises its onInvoke C#
 * event and ignores any value. The advanced one runs a UnityEvent, and for a typed call it invokes
 * the persistent listeners' methods directly with the value through reflection.
 */
using UnityEngine;

namespace Zenrovan.Events
{
    [System.Serializable]
    public class EventHandlerBasic : IZenrovanEvent
    {
        [SerializeField]
        public bool debug;
        [SerializeField]
        public GlobalEvent eventKey;
        [HideInInspector, SerializeField]
        protected string name = "Handler";

        public Object Owner
        {
            get;
            private set;
        }

        public event StateChanged onInvoke;

        /// <summary>
        /// Registration happens only when eventKey is assigned; UpdateName then copies the key
        /// asset's name into the hidden name used by debug logs.
        /// </summary>
        public virtual void Initialize(Object owner)
        {
            Owner = owner;
            if (eventKey != null)
            {
                GlobalEvent.RegisterHandler(this, eventKey);
            }
            UpdateName();
        }

        public void Destroy()
        {
            if (eventKey != null)
            {
                GlobalEvent.DeregisterHandler(this, eventKey);
            }
        }

        public virtual void InvokeEvent()
        {
            if (debug)
            {
                Debug.Log("Invoking event privately " + name);
            }
            if (onInvoke != null)
            {
                onInvoke();
            }
        }

        /// <summary>
        /// The value is discarded, so a basic handler responds the same way to typed and untyped
        /// calls.
        /// </summary>
        public virtual void InvokeEvent(object value)
        {
            InvokeEvent();
        }

        public void UpdateName()
        {
            if (eventKey != null)
            {
                name = eventKey.name;
            }
        }
    }

    [System.Serializable]
    public class EventHandlerAdvanced : EventHandlerBasic
    {
        [SerializeField]
        public bool enabled = true;
        [SerializeField]
        public VariableType parameterType = VariableType.NONE;
        [SerializeField]
        public UnityEngine.Events.UnityEvent eventHandler;

        private System.Reflection.MethodInfo[] methods;

        /// <summary>
        /// With no eventKey this throws while playing, but in edit mode it just disables the
        /// handler and returns before base.Initialize, so the handler is neither registered nor
        /// given an Owner.
        /// </summary>
        public override void Initialize(Object owner)
        {
            if (eventKey == null)
            {
                if (Application.isPlaying)
                {
                    throw new System.Exception("Event key is null on " + owner.name);
                }
                else
                {
                    enabled = false;
                    return;
                }
            }
            // methods is indexed like the UnityEvent's persistent listeners; an entry stays null
            // when the listener has no target or no method by that name taking exactly the
            // parameterType argument (no arguments for NONE).
            methods = new System.Reflection.MethodInfo[eventHandler.GetPersistentEventCount()];

            System.Type[] parameterTypes = parameterType == VariableType.NONE ? System.Type.EmptyTypes : new System.Type[] { parameterType.ToType() };
            for (int i = 0; i < eventHandler.GetPersistentEventCount(); i++)
            {
                if (eventHandler.GetPersistentTarget(i) != null)
                {
                    System.Reflection.MethodInfo method = UnityEngine.Events.UnityEventBase.GetValidMethodInfo(eventHandler.GetPersistentTarget(i),
                        eventHandler.GetPersistentMethodName(i), parameterTypes);
                    methods[i] = method;
                }
            }
            base.Initialize(owner);
        }

        public override void InvokeEvent()
        {
            if (debug)
            {
                Debug.Log("Invoking event privately " + eventKey + " and event enabled is " + enabled);
            }
            // The untyped path calls the UnityEvent itself, which also runs listeners added at
            // runtime, while the typed path below reaches only persistent ones.
            if (enabled)
                eventHandler.Invoke();
        }

        public override void InvokeEvent(object value)
        {
            // A handler with no parameter type drops the value and takes the untyped path.
            if (parameterType == VariableType.NONE)
            {
                InvokeEvent();
                return;
            }
            if (debug)
            {
                Debug.Log("Invoking event privately " + name + " with value " + value + " and event enabled is " + enabled);
            }

            // The check is exact equality with parameterType.ToType(), so a value of a subtype of
            // the selected type also throws.
            if (value.GetType() != parameterType.ToType())
            {
                throw new System.Exception("Type mismatch between selected parameter type " + parameterType + " and given value type " + value.GetType());
            }
            if (enabled)
            {
                for (int i = 0; i < methods.Length; i++)
                {
                    if (methods[i] != null)
                    {
                        methods[i].Invoke(eventHandler.GetPersistentTarget(i), new object[] { value });
                    }
                }
            }
        }
    }
}
