// Stand-in for UnityEngine.SceneManagement (Unity's engine is not available here): the build list is
// the scene builders the host registers; loading runs a builder, unloading destroys the scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }

        private SceneManager.SceneInfo Info { get { return SceneManager.Info(handle); } }
        public string name { get { return Info?.Name; } }
        /// <summary>
        /// This stub builds the path from the scene name under Assets/Scenes, not from a real asset
        /// path as Unity does; GetSceneByName matches either the name or this path.
        /// </summary>
        public string path { get { return Info != null ? "Assets/Scenes/" + Info.Name + ".unity" : null; } }
        public int buildIndex { get { return Info != null ? Info.BuildIndex : -1; } }
        public bool isLoaded { get { return Info != null && Info.Loaded; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return Info != null; }
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return StandIn.AllGameObjects().Where(g => g.transform.parent == null && g.sceneValue.handle == h).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }

        public bool Equals(Scene other) { return handle == other.handle; }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            internal string Name;
            internal int BuildIndex;
            internal bool Loaded;
        }

        private sealed class Request
        {
            internal int BuildIndex;
            internal LoadSceneMode Mode;
            internal AsyncOperation Operation;
        }

        private static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        private static readonly Dictionary<int, SceneInfo> infos = new Dictionary<int, SceneInfo>();
        private static readonly List<Scene> loaded = new List<Scene>();
        private static readonly List<Request> requests = new List<Request>();
        private static int nextHandle;
        private static Scene active;
        private static Scene? loading;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        internal static SceneInfo Info(int handle) { return infos.TryGetValue(handle, out SceneInfo info) ? info : null; }
        internal static Scene dontDestroyOnLoadScene { get; private set; }
        internal static Scene SceneForNewObjects { get { return loading ?? active; } }

        internal static void Reset()
        {
            buildList.Clear();
            infos.Clear();
            loaded.Clear();
            requests.Clear();
            nextHandle = 0;
            loading = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            dontDestroyOnLoadScene = NewScene("DontDestroyOnLoad", -1);
            active = NewScene("Untitled", -1);
            loaded.Add(active);
        }

        private static Scene NewScene(string name, int buildIndex)
        {
            var scene = new Scene(++nextHandle);
            infos[scene.handle] = new SceneInfo { Name = name, BuildIndex = buildIndex, Loaded = true };
            return scene;
        }

        #region Build list (stand-in only)
        /// <summary>Adds a scene to the build list: its build index is the order of registration, its builder creates its objects.</summary>
        public static void AddToBuild(string name, Action build)
        {
            buildList.Add((name, build));
        }
        #endregion

        public static int sceneCount { get { return loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return buildList.Count; } }
        public static Scene GetActiveScene() { return active; }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene previous = active;
            active = scene;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return loaded[index]; }
        public static Scene GetSceneByName(string name) { return loaded.FirstOrDefault(s => s.name == name || s.path == name); }
        public static Scene GetSceneByBuildIndex(int buildIndex) { return loaded.FirstOrDefault(s => s.buildIndex == buildIndex); }
        /// <summary>
        /// Unity rejects a GameObject that is not a root here, but this stub sets the value on any
        /// object; because a scene is read from the root's value, moving a child has no visible
        /// effect.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { go.MoveToScene(scene); }

        #region Loading
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(IndexOf(sceneName), mode, sceneName); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(sceneBuildIndex, mode, "#" + sceneBuildIndex); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(IndexOf(sceneName), mode, sceneName); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(sceneBuildIndex, mode, "#" + sceneBuildIndex); }

        private static int IndexOf(string sceneName) { return buildList.FindIndex(s => s.name == sceneName); }

        private static AsyncOperation Queue(int buildIndex, LoadSceneMode mode, string what)
        {
            if (buildIndex < 0 || buildIndex >= buildList.Count)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var request = new Request { BuildIndex = buildIndex, Mode = mode, Operation = new AsyncOperation() };
            requests.Add(request);
            return request.Operation;
        }

        /// <summary>Loads the scenes asked for before this frame, as Unity does at the start of the next frame.</summary>
        internal static void ProcessPendingLoads()
        {
            Request[] pending = requests.ToArray();
            requests.Clear();
            foreach (Request request in pending) Load(request);
        }

        private static void Load(Request request)
        {
            if (request.Mode == LoadSceneMode.Single)
                foreach (Scene scene in loaded.ToArray()) Unload(scene);
            (string name, Action build) entry = buildList[request.BuildIndex];
            Scene newScene = NewScene(entry.name, request.BuildIndex);
            loaded.Add(newScene);
            if (request.Mode == LoadSceneMode.Single)
            {
                SetActiveScene(newScene);
                Time.LevelLoadTime = Time.time;
            }
            StandIn.Build(() =>
            {
                loading = newScene;
                try { entry.build(); }
                finally { loading = null; }
            });
            sceneLoaded?.Invoke(newScene, request.Mode);
            StandIn.SceneLoaded();
            request.Operation.Complete();
        }

        private static void Unload(Scene scene)
        {
            foreach (GameObject root in scene.GetRootGameObjects()) StandIn.DestroyNow(root);
            infos[scene.handle].Loaded = false;
            loaded.Remove(scene);
            if (active == scene && loaded.Count > 0) active = loaded[0];
            sceneUnloaded?.Invoke(scene);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
        /// <summary>
        /// In this stub the scene's objects are destroyed and sceneUnloaded fires within this call,
        /// and the returned operation is already complete, whereas Unity unloads over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || loaded.Count <= 1) return null;
            var operation = new AsyncOperation();
            Unload(scene);
            operation.Complete();
            return operation;
        }
        #endregion
    }
}
