// Stand-in for Unity's UnityEngine.Events module (UnityEvent, persistent calls, UnityAction); Unity is not available here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    /// <summary>
    /// Only Off is skipped here, so RuntimeOnly and EditorAndRuntime calls both run; Unity also
    /// skips a RuntimeOnly call while the application is not playing.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>How a persistent call gets its argument: the event's own (EventDefined), none, or an inspector-given constant.</summary>
    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    /// <summary>The inspector-given constant argument of a persistent call.</summary>
    [Serializable]
    internal class ArgumentCache
    {
        [SerializeField] internal Object m_ObjectArgument;
        [SerializeField] internal string m_ObjectArgumentAssemblyTypeName;
        [SerializeField] internal int m_IntArgument;
        [SerializeField] internal float m_FloatArgument;
        [SerializeField] internal string m_StringArgument;
        [SerializeField] internal bool m_BoolArgument;
    }

    /// <summary>A call wired in the inspector: target, method name, mode and argument; serialized, so Instantiate copies and remaps it.</summary>
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal PersistentListenerMode m_Mode;
        [SerializeField] internal ArgumentCache m_Arguments = new ArgumentCache();
        [SerializeField] internal UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;

        internal object[] Arguments(object[] eventArgs)
        {
            ArgumentCache a = m_Arguments ?? new ArgumentCache();
            switch (m_Mode)
            {
                case PersistentListenerMode.EventDefined: return eventArgs;
                case PersistentListenerMode.Object: return new object[] { a.m_ObjectArgument == null ? null : a.m_ObjectArgument };
                case PersistentListenerMode.Int: return new object[] { a.m_IntArgument };
                case PersistentListenerMode.Float: return new object[] { a.m_FloatArgument };
                case PersistentListenerMode.String: return new object[] { a.m_StringArgument };
                case PersistentListenerMode.Bool: return new object[] { a.m_BoolArgument };
                default: return null;
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        private static readonly ConcurrentDictionary<(Type, Type, string, PersistentListenerMode, string), MethodInfo> methodCache =
            new ConcurrentDictionary<(Type, Type, string, PersistentListenerMode, string), MethodInfo>();
        private static readonly object[] noArgs = new object[0];

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private List<Delegate> m_RuntimeCalls; // not serialized: Instantiate does not copy runtime listeners

        private List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }
        private List<Delegate> Runtime { get { return m_RuntimeCalls ?? (m_RuntimeCalls = new List<Delegate>()); } }

        /// <summary>Finds the method a dynamic (EventDefined) persistent call of this event invokes.</summary>
        protected abstract MethodInfo FindMethod_Impl(string name, object targetObj);

        public int GetPersistentEventCount() { return Persistent.Count; }
        public Object GetPersistentTarget(int index) { return index >= 0 && index < Persistent.Count ? Persistent[index].m_Target : null; }
        public string GetPersistentMethodName(int index) { return index >= 0 && index < Persistent.Count ? Persistent[index].m_MethodName : string.Empty; }
        public void SetPersistentListenerState(int index, UnityEventCallState state) { if (index >= 0 && index < Persistent.Count) Persistent[index].m_CallState = state; }
        public UnityEventCallState GetPersistentListenerState(int index) { return Persistent[index].m_CallState; }

        /// <summary>Removes the listeners added from code; persistent (inspector) calls stay.</summary>
        public void RemoveAllListeners() { Runtime.Clear(); }

        #region Stand-in only: wiring persistent calls as the inspector does
        /// <summary>Stand-in only: a persistent call to target.methodName, passed the event's own arguments (dynamic) when such a method exists, else with no argument.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            PersistentListenerMode mode = PersistentListenerMode.Void;
            if (!ReferenceEquals(target, null) && FindMethod_Impl(methodName, target) != null) mode = PersistentListenerMode.EventDefined;
            var call = new PersistentCall { m_Target = target, m_MethodName = methodName, m_Mode = mode };
            WarnIfMissing(call);
            Persistent.Add(call);
        }

        /// <summary>Stand-in only: a persistent call with an inspector-given constant argument (int, float, string, bool or a UnityEngine.Object, null included).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            var call = new PersistentCall { m_Target = target, m_MethodName = methodName };
            switch (argument)
            {
                case int i: call.m_Mode = PersistentListenerMode.Int; call.m_Arguments.m_IntArgument = i; break;
                case float f: call.m_Mode = PersistentListenerMode.Float; call.m_Arguments.m_FloatArgument = f; break;
                case string s: call.m_Mode = PersistentListenerMode.String; call.m_Arguments.m_StringArgument = s; break;
                case bool b: call.m_Mode = PersistentListenerMode.Bool; call.m_Arguments.m_BoolArgument = b; break;
                case null:
                case Object _:
                    call.m_Mode = PersistentListenerMode.Object;
                    call.m_Arguments.m_ObjectArgument = (Object)argument;
                    call.m_Arguments.m_ObjectArgumentAssemblyTypeName = ObjectParameterType(target, methodName, argument?.GetType()).AssemblyQualifiedName;
                    break;
                default: throw new ArgumentException("A persistent call's argument is an int, float, string, bool or UnityEngine.Object, not " + argument.GetType());
            }
            WarnIfMissing(call);
            Persistent.Add(call);
        }

        private void WarnIfMissing(PersistentCall call)
        {
            if (!ReferenceEquals(call.m_Target, null) && FindMethod(call) == null)
                Debug.LogWarning("UnityEvent: no method " + call.m_MethodName + " (" + call.m_Mode + ") on " + call.m_Target.GetType().FullName);
        }

        // The parameter type of the one-parameter method named methodName that takes a UnityEngine.Object argument of the given type.
        private static Type ObjectParameterType(Object target, string methodName, Type argumentType)
        {
            if (!ReferenceEquals(target, null))
                for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        if (m.Name == methodName && ps.Length == 1 && typeof(Object).IsAssignableFrom(ps[0].ParameterType)
                            && (argumentType == null || ps[0].ParameterType.IsAssignableFrom(argumentType)))
                            return ps[0].ParameterType;
                    }
            return argumentType ?? typeof(Object);
        }
        #endregion

        internal MethodInfo FindMethod(PersistentCall call)
        {
            Object target = call.m_Target;
            if (ReferenceEquals(target, null) || string.IsNullOrEmpty(call.m_MethodName)) return null;
            string typeName = call.m_Mode == PersistentListenerMode.Object ? call.m_Arguments?.m_ObjectArgumentAssemblyTypeName : null;
            return methodCache.GetOrAdd((GetType(), target.GetType(), call.m_MethodName, call.m_Mode, typeName), key =>
            {
                switch (key.Item4)
                {
                    case PersistentListenerMode.EventDefined: return FindMethod_Impl(key.Item3, target);
                    case PersistentListenerMode.Void: return GetValidMethodInfo(key.Item2, key.Item3, Type.EmptyTypes);
                    case PersistentListenerMode.Int: return GetValidMethodInfo(key.Item2, key.Item3, new[] { typeof(int) });
                    case PersistentListenerMode.Float: return GetValidMethodInfo(key.Item2, key.Item3, new[] { typeof(float) });
                    case PersistentListenerMode.String: return GetValidMethodInfo(key.Item2, key.Item3, new[] { typeof(string) });
                    case PersistentListenerMode.Bool: return GetValidMethodInfo(key.Item2, key.Item3, new[] { typeof(bool) });
                    default:
                        Type argType = string.IsNullOrEmpty(key.Item5) ? null : Type.GetType(key.Item5, false);
                        return GetValidMethodInfo(key.Item2, key.Item3, new[] { argType ?? typeof(Object) });
                }
            });
        }

        /// <summary>Calls the persistent calls (skipping those whose target is missing or destroyed) and returns the runtime listeners,
        /// both lists taken before any call, as Unity does; the caller then invokes the runtime listeners that AllowInvoke.</summary>
        protected Delegate[] InvokePersistentCalls(object[] eventArgs)
        {
            PersistentCall[] calls = Persistent.ToArray();
            Delegate[] runtime = Runtime.ToArray();
            foreach (PersistentCall call in calls)
            {
                if (call.m_CallState == UnityEventCallState.Off || call.m_Target == null) continue;
                MethodInfo method = FindMethod(call);
                if (method == null) continue;
                try
                {
                    method.Invoke(method.IsStatic ? null : call.m_Target, call.Arguments(eventArgs) ?? noArgs);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            return runtime;
        }

        protected void AddCall(Delegate call) { if (call != null) Runtime.Add(call); }
        protected void RemoveCall(Delegate call) { Runtime.RemoveAll(d => d.Equals(call)); }

        /// <summary>A listener whose target is a destroyed UnityEngine.Object is not called.</summary>
        protected static bool AllowInvoke(Delegate call)
        {
            Object target = call.Target as Object;
            return ReferenceEquals(target, null) || target != null;
        }

        /// <summary>The method named functionName taking argumentTypes, searched from the object's type up its base types, public or not.</summary>
        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
        {
            return obj == null ? null : GetValidMethodInfo(obj.GetType(), functionName, argumentTypes);
        }

        public static MethodInfo GetValidMethodInfo(Type objectType, string functionName, Type[] argumentTypes)
        {
            for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                MethodInfo method;
                try
                {
                    method = t.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, argumentTypes, null);
                }
                catch (AmbiguousMatchException) { method = null; }
                if (method == null || method.IsGenericMethodDefinition) continue;
                ParameterInfo[] parameters = method.GetParameters();
                bool valid = true;
                for (int i = 0; i < parameters.Length && valid; i++)
                    valid = argumentTypes[i].IsPrimitive == parameters[i].ParameterType.IsPrimitive;
                if (valid) return method;
            }
            return null;
        }

        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        protected override MethodInfo FindMethod_Impl(string name, object targetObj) { return GetValidMethodInfo(targetObj, name, Type.EmptyTypes); }

        public void Invoke()
        {
            foreach (Delegate call in InvokePersistentCalls(null))
                if (AllowInvoke(call)) ((UnityAction)call)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        protected override MethodInfo FindMethod_Impl(string name, object targetObj) { return GetValidMethodInfo(targetObj, name, new[] { typeof(T0) }); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in InvokePersistentCalls(new object[] { arg0 }))
                if (AllowInvoke(call)) ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        protected override MethodInfo FindMethod_Impl(string name, object targetObj) { return GetValidMethodInfo(targetObj, name, new[] { typeof(T0), typeof(T1) }); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in InvokePersistentCalls(new object[] { arg0, arg1 }))
                if (AllowInvoke(call)) ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
        protected override MethodInfo FindMethod_Impl(string name, object targetObj) { return GetValidMethodInfo(targetObj, name, new[] { typeof(T0), typeof(T1), typeof(T2) }); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate call in InvokePersistentCalls(new object[] { arg0, arg1, arg2 }))
                if (AllowInvoke(call)) ((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveCall(call); }
        protected override MethodInfo FindMethod_Impl(string name, object targetObj) { return GetValidMethodInfo(targetObj, name, new[] { typeof(T0), typeof(T1), typeof(T2), typeof(T3) }); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate call in InvokePersistentCalls(new object[] { arg0, arg1, arg2, arg3 }))
                if (AllowInvoke(call)) ((UnityAction<T0, T1, T2, T3>)call)(arg0, arg1, arg2, arg3);
        }
    }
}
