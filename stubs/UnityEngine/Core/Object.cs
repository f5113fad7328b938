// Stand-in for UnityEngine.Object (Unity's engine is not available here): names, instance ids,
// Unity's "destroyed equals null" rule, Instantiate, Destroy and the Find calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        private static int nextInstanceId;
        private readonly int instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
        private string objectName = "";

        /// <summary>Set once the object is destroyed; it then compares equal to null.</summary>
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            return IsNull(a) && IsNull(b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        #region Instantiate
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
        #endregion

        #region Destroy
        /// <summary>Destroys the object at the end of the frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            StandIn.QueueDestroy(obj, t);
        }
        /// <summary>
        /// allowDestroyingAssets is ignored here and any object is destroyed at once; Unity refuses
        /// to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            StandIn.DestroyNow(obj);
        }
        /// <summary>
        /// A component or child object moves its whole root hierarchy to the don't-destroy scene in
        /// this stub; Unity only warns for an object that is not a root and leaves it in its scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.dontDestroyOnLoadScene);
        }
        #endregion

        #region Find
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), includeInactive); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return FindAll(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public static Object FindObjectOfType(Type type) { return FindAll(type, false).FirstOrDefault(); }
        public static Object FindObjectOfType(Type type, bool includeInactive) { return FindAll(type, includeInactive).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type) { return FindAll(type, false).ToArray(); }

        private static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in StandIn.AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.ComponentList)
                    if (type.IsInstanceOfType(c))
                        yield return c;
            }
            foreach (ScriptableObject so in StandIn.AllScriptableObjects())
                if (type.IsInstanceOfType(so)) yield return so;
        }
        #endregion
    }
}
