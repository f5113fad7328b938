// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity's engine is not available
// here): component access, enabled state, coroutines and Invoke, run by the stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject { get { return gameObjectValue; } }
        public Transform transform { get { return gameObjectValue.transform; } }
        public override string name { get { return gameObjectValue != null ? gameObjectValue.name : base.name; } set { if (gameObjectValue != null) gameObjectValue.name = value; else base.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return gameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { gameObject.GetComponents(results); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { gameObject.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObject.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return gameObject.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessageUpwards(methodName, value, options); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, options); }

        /// <summary>Stand-in only: whether OnEnable/OnDisable come with the object's activation (an enabled behaviour; a particle system).</summary>
        internal virtual bool EnabledWithObject { get { return false; } }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        /// <summary>Enabling or disabling sends OnEnable/OnDisable while the object is active.</summary>
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                StandIn.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return !destroyed && enabledValue && gameObject.activeInHierarchy; } }
        internal override bool EnabledWithObject { get { return enabledValue; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<StandIn.Invocation> invocations = new List<StandIn.Invocation>();

        public bool useGUILayout { get; set; } = true;

        public static void print(object message) { Debug.Log(message); }

        #region Coroutines
        /// <summary>Starts a coroutine: it runs at once up to its first yield, then with the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Messages.Call(this, methodName, value == null ? new object[0] : new[] { value }, out bool found);
            if (!found || !(result is IEnumerator routine))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            Coroutine coroutine = StartCoroutine(routine);
            if (coroutine != null) coroutine.methodName = methodName;
            return coroutine;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines.ToArray()) if (c.Routine == routine) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }
        #endregion

        #region Invoke
        public void Invoke(string methodName, float time) { invocations.Add(new StandIn.Invocation(methodName, Time.time + time, -1f)); }
        /// <summary>
        /// Any repeatRate is taken here with no check, zero or negative included. Unity throws for
        /// a repeat rate that is not above a small positive minimum.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { invocations.Add(new StandIn.Invocation(methodName, Time.time + time, repeatRate)); }
        public void CancelInvoke() { invocations.Clear(); }
        public void CancelInvoke(string methodName) { invocations.RemoveAll(i => i.MethodName == methodName); }
        public bool IsInvoking() { return invocations.Count > 0; }
        public bool IsInvoking(string methodName) { return invocations.Exists(i => i.MethodName == methodName); }
        #endregion
    }
}
