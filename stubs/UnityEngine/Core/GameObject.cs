// Stand-in for UnityEngine.GameObject (Unity's engine is not available here): components, active
// state, tags, layers, the scene it lives in, Find calls and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        private bool activeSelfValue = true;
        internal Scene sceneValue;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneValue = SceneManager.SceneForNewObjects;
            AddComponentInternal(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), false);
            StandIn.Register(this);
            foreach (Type type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get; internal set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, and CompareTag and the tag searches just
        /// compare strings; Unity throws when a tag is set to a name not defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Scene scene { get { return transform.root.gameObject.sceneValue; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public bool CompareTag(string tag) { return this.tag == tag; }

        /// <summary>Activates or deactivates the object, sending Awake/OnEnable or OnDisable down the hierarchy.</summary>
        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (wasActive != activeInHierarchy)
                StandIn.ActiveChanged(this, activeInHierarchy);
        }

        internal void MoveToScene(Scene scene)
        {
            sceneValue = scene;
        }

        #region Components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return AddComponentInternal(componentType, true); }

        internal Component AddComponentInternal(Type componentType, bool sendMessages, bool addRequired = true)
        {
            if (typeof(Transform).IsAssignableFrom(componentType) && transform != null)
            {
                if (componentType.IsInstanceOfType(transform)) return transform;
                return transform.ReplaceWith(componentType);
            }
            if (addRequired)
                foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                        if (required != null && !required.IsAbstract && GetComponent(required) == null)
                            AddComponentInternal(required, sendMessages);
            var component = (Component)Activator.CreateInstance(componentType, true);
            SerializationRules.FillNulls(component);
            component.name = name;
            component.gameObjectValue = this;
            if (component is Transform t) transform = t;
            ComponentList.Add(component);
            if (sendMessages) StandIn.ComponentAdded(component);
            return component;
        }

        public Component GetComponent(Type type) { return ComponentList.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return ComponentList.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public Component[] GetComponents(Type type) { return ComponentList.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() { return ComponentList.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return SelfAndDescendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray(); }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return GetComponentsInParent<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInParent(Type type) { return SelfAndAncestors(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return SelfAndAncestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }

        private IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform.Children.ToArray())
                foreach (GameObject go in child.gameObject.SelfAndDescendants(includeInactive))
                    yield return go;
        }

        private IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    yield return t.gameObject;
        }
        #endregion

        #region Messages
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in ComponentList.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                    received |= Messages.Send(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored in this stub: each object on the way up is sent the
        /// message with DontRequireReceiver, so nothing is logged when no component receives it,
        /// unlike Unity with RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = transform; t != null; t = t.parent)
                t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        /// <summary>
        /// As with SendMessageUpwards, options is ignored here: each object in the active subtree
        /// is messaged without requiring a receiver, so a missing receiver is never reported.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (GameObject go in SelfAndDescendants(false).ToArray())
                go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        #endregion

        #region Find
        /// <summary>Finds an active object by name, or by a path such as "Parent/Child".</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in StandIn.AllGameObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform found = root.transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return StandIn.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return StandIn.AllGameObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return StandIn.AllGameObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

        /// <summary>
        /// Unity gives a primitive a mesh filter, a mesh renderer and a matching collider; this
        /// stub returns a GameObject named after the type with nothing but its Transform.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            return new GameObject(type.ToString());
        }
        #endregion
    }
}
