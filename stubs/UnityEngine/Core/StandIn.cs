// The stand-in engine's own controls (Unity's engine is not available here): boot, the frame loop that
// the host and the tests drive, object lifetimes, and the messages Unity sends on its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        internal sealed class Invocation
        {
            internal readonly string MethodName;
            internal float Time;
            internal readonly float RepeatRate;
            internal Invocation(string methodName, float time, float repeatRate) { MethodName = methodName; Time = time; RepeatRate = repeatRate; }
        }

        private sealed class LifeState
        {
            internal bool Awoken, Started, Enabled;
        }

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        private static readonly Dictionary<Component, LifeState> states = new Dictionary<Component, LifeState>();
        private static readonly List<Component> deferred = new List<Component>();
        private static readonly List<ScriptableObject> deferredAssets = new List<ScriptableObject>();
        private static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        private static readonly List<Assembly> assemblies = new List<Assembly>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static int deferDepth;
        private static bool afterSceneLoadPending;

        /// <summary>Raised in each fixed step after FixedUpdate: the physics stand-in hooks in here.</summary>
        public static event Action FixedStep;

        #region Boot and frames
        /// <summary>Boots the engine: runs the [RuntimeInitializeOnLoadMethod] methods of the game's assemblies that come before the first scene; the others run once it is loaded.</summary>
        public static void Boot(params Assembly[] gameAssemblies)
        {
            assemblies.AddRange(gameAssemblies.Except(assemblies));
            // All load types except AfterSceneLoad run here in one pass, in assembly and type
            // order; Unity instead runs each load type in its own phase (SubsystemRegistration,
            // AfterAssembliesLoaded, BeforeSplashScreen, BeforeSceneLoad) before AfterSceneLoad.
            RunInitializers(t => t != RuntimeInitializeLoadType.AfterSceneLoad);
            afterSceneLoadPending = true;
        }

        internal static void SceneLoaded()
        {
            if (!afterSceneLoadPending) return;
            afterSceneLoadPending = false;
            RunInitializers(t => t == RuntimeInitializeLoadType.AfterSceneLoad);
        }

        private static void RunInitializers(Func<RuntimeInitializeLoadType, bool> when)
        {
            foreach (Assembly assembly in assemblies)
                foreach (Type type in SafeTypes(assembly))
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute != null && when(attribute.loadType)) method.Invoke(null, null);
                    }
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        internal static Type FindType(string name)
        {
            foreach (Assembly assembly in assemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()))
                foreach (Type type in SafeTypes(assembly))
                    if (type.FullName == name || type.Name == name) return type;
            return null;
        }

        /// <summary>Runs frames of deltaTime seconds (unscaled) each, or of 1/Time.captureFramerate while that is set.</summary>
        public static void Step(int frames = 1, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames && !Application.QuitRequested; i++)
                Frame(deltaTime);
        }

        /// <summary>Runs frames until the condition holds or maxFrames have run; returns whether it holds.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Frame(deltaTime);
            return condition();
        }

        private static void Frame(float dt)
        {
            if (Time.captureFramerate > 0) dt = 1f / Time.captureFramerate;
            Input.NextFrame();
            SceneManager.ProcessPendingLoads();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            // Time.maximumDeltaTime is never applied, so a long step adds all of its scaled time
            // and the fixed loop below catches up in full; Unity caps each frame's time gain at
            // maximumDeltaTime.
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            // This advances by the simulated step, not by wall-clock time as in Unity, so it
            // matches unscaledTime unless it is set elsewhere.
            Time.realtimeSinceStartup += dt;

            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && Time.timeScale > 0f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.fixedUnscaledTime += Time.fixedDeltaTime;
                Time.inFixedTimeStep = true;
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                SendToAll("FixedUpdate", false);
                FixedStep?.Invoke();
                Time.deltaTime = frameDelta;
                Time.inFixedTimeStep = false;
                ResumeCoroutines(Coroutine.Wait.FixedUpdate);
            }
            RunStarts();
            SendToAll("Update", false);
            RunInvokes();
            ResumeCoroutines(Coroutine.Wait.Frame);
            ParticleSystem.StepAll();
            SendToAll("LateUpdate", false);
            Camera.RenderFrame();
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            ProcessDestroyQueue();
        }

        /// <summary>Sends a message to every enabled, started behaviour of every active object.</summary>
        private static void SendToAll(string message, bool includeUnstarted)
        {
            foreach (Component component in AllComponents())
            {
                if (!(component is Behaviour behaviour) || !behaviour.isActiveAndEnabled) continue;
                if (!Messages.Has(component, message)) continue;
                if (!includeUnstarted && (!states.TryGetValue(component, out LifeState state) || !state.Started)) continue;
                Messages.Send(component, message);
            }
        }

        private static IEnumerable<Component> AllComponents()
        {
            return gameObjects.ToArray().SelectMany(g => g.ComponentList.ToArray());
        }

        private static void RunStarts()
        {
            foreach (Component component in AllComponents())
            {
                if (!(component is Behaviour behaviour) || !behaviour.isActiveAndEnabled) continue;
                if (!states.TryGetValue(component, out LifeState state) || !state.Awoken || state.Started) continue;
                state.Started = true;
                Messages.Send(component, "Start");
            }
        }

        private static void RunInvokes()
        {
            foreach (MonoBehaviour behaviour in AllComponents().OfType<MonoBehaviour>().Where(b => b.invocations.Count > 0).ToArray())
            {
                foreach (Invocation invocation in behaviour.invocations.ToArray())
                {
                    if (behaviour.destroyed || !behaviour.gameObject.activeInHierarchy || Time.time < invocation.Time) continue;
                    if (invocation.RepeatRate > 0f) invocation.Time += invocation.RepeatRate;
                    else behaviour.invocations.Remove(invocation);
                    Messages.Send(behaviour, invocation.MethodName);
                }
            }
        }

        private static void ResumeCoroutines(Coroutine.Wait phase)
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
                if (!coroutine.Done && coroutine.Ready(phase))
                    coroutine.Advance();
        }
        #endregion

        #region Application messages
        public static void SendApplicationFocus(bool hasFocus) { SendToEveryBehaviour("OnApplicationFocus", hasFocus); }
        public static void SendApplicationPause(bool pauseStatus) { SendToEveryBehaviour("OnApplicationPause", pauseStatus); }

        /// <summary>Ends the run as Unity does on quitting: OnApplicationQuit to every behaviour, then every object is destroyed.</summary>
        public static void Shutdown()
        {
            SendToEveryBehaviour("OnApplicationQuit", null);
            foreach (GameObject go in gameObjects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
        }

        private static void SendToEveryBehaviour(string message, object argument)
        {
            foreach (Component component in AllComponents())
                if (component is Behaviour behaviour && behaviour.isActiveAndEnabled && Messages.Has(component, message))
                    Messages.Send(component, message, argument);
        }

        /// <summary>Destroys every object and asset and resets time, scenes and the queues: a fresh engine for the next test.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                go.destroyed = true;
                foreach (Component component in go.ComponentList) component.destroyed = true;
            }
            foreach (ScriptableObject asset in assets) asset.destroyed = true;
            gameObjects.Clear();
            assets.Clear();
            states.Clear();
            deferred.Clear();
            deferredAssets.Clear();
            destroyQueue.Clear();
            Coroutines.Clear();
            deferDepth = 0;
            Time.Reset();
            SceneManager.Reset();
            Input.Clear();
            SystemInfo.Reset();
            Resources.ClearCache();
            Application.QuitRequested = false;
        }
        #endregion

        #region Object lifetimes
        internal static IEnumerable<GameObject> AllGameObjects() { return gameObjects.Where(g => !g.destroyed).ToArray(); }
        internal static IEnumerable<ScriptableObject> AllScriptableObjects() { return assets.Where(a => !a.destroyed).ToArray(); }
        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static void Register(ScriptableObject asset) { assets.Add(asset); }

        /// <summary>Runs code that builds objects and assets as a scene or prefab holds them: Awake and OnEnable are sent when it ends, after their field values are set (assets first).</summary>
        public static void Build(Action build)
        {
            deferDepth++;
            try { build(); }
            finally
            {
                if (--deferDepth == 0) FlushDeferred();
            }
        }

        private static void FlushDeferred()
        {
            while (deferred.Count > 0 || deferredAssets.Count > 0)
            {
                ScriptableObject[] pendingAssets = deferredAssets.ToArray();
                deferredAssets.Clear();
                foreach (ScriptableObject asset in pendingAssets)
                    if (!asset.destroyed)
                        ScriptableObject.Awaken(asset);
                Component[] pending = deferred.ToArray();
                deferred.Clear();
                foreach (Component component in pending)
                    if (!component.destroyed && component.gameObject.activeInHierarchy)
                        Wake(component);
            }
        }

        private static LifeState State(Component component)
        {
            if (!states.TryGetValue(component, out LifeState state)) states[component] = state = new LifeState();
            return state;
        }

        /// <summary>Awake (once), then OnEnable if the component is enabled with its object.</summary>
        private static void Wake(Component component)
        {
            LifeState state = State(component);
            if (!state.Awoken)
            {
                state.Awoken = true;
                Messages.Send(component, "Awake");
            }
            if (component.EnabledWithObject && !state.Enabled && !component.destroyed && component.gameObject.activeInHierarchy)
            {
                state.Enabled = true;
                Messages.Send(component, "OnEnable");
            }
        }

        private static void Disable(Component component)
        {
            if (states.TryGetValue(component, out LifeState state) && state.Enabled)
            {
                state.Enabled = false;
                Messages.Send(component, "OnDisable");
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (deferDepth > 0) deferred.Add(component);
            else if (component.gameObject.activeInHierarchy) Wake(component);
        }

        internal static void AssetCreated(ScriptableObject asset)
        {
            if (deferDepth > 0) deferredAssets.Add(asset);
            else ScriptableObject.Awaken(asset);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (Component component in go.ComponentList.ToArray())
            {
                bool awoken = states.TryGetValue(component, out LifeState state) && state.Awoken;
                if (active)
                {
                    if (awoken || deferDepth == 0) Wake(component);
                    else if (!deferred.Contains(component)) deferred.Add(component);
                }
                else
                {
                    Disable(component);
                    if (component is MonoBehaviour behaviour) behaviour.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf)
                    ActiveChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour.gameObjectValue == null || !behaviour.gameObject.activeInHierarchy) return;
            bool awoken = states.TryGetValue(behaviour, out LifeState state) && state.Awoken;
            if (!awoken) return;
            if (behaviour.enabled) Wake(behaviour);
            else Disable(behaviour);
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            destroyQueue.Add((target, Time.time + delay));
        }

        private static void ProcessDestroyQueue()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.time > Time.time) continue;
                destroyQueue.Remove(entry);
                if (entry.target) DestroyNow(entry.target);
            }
        }

        /// <summary>Destroys at once: OnDisable and OnDestroy down the hierarchy, then the objects compare equal to null.</summary>
        internal static void DestroyNow(Object target)
        {
            switch (target)
            {
                case GameObject go:
                    GameObject[] all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
                    foreach (GameObject g in all) foreach (Component c in g.ComponentList.ToArray()) Disable(c);
                    foreach (GameObject g in all) foreach (Component c in g.ComponentList.ToArray()) EndComponent(c);
                    if (go.transform.parent != null) go.transform.parent.Children.Remove(go.transform);
                    foreach (GameObject g in all)
                    {
                        g.destroyed = true;
                        gameObjects.Remove(g);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component component:
                    Disable(component);
                    EndComponent(component);
                    component.gameObject.ComponentList.Remove(component);
                    break;
                case ScriptableObject asset:
                    Messages.Send(asset, "OnDisable");
                    Messages.Send(asset, "OnDestroy");
                    asset.destroyed = true;
                    assets.Remove(asset);
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        private static void EndComponent(Component component)
        {
            if (component.destroyed) return;
            if (component is MonoBehaviour behaviour)
            {
                behaviour.StopAllCoroutines();
                behaviour.CancelInvoke();
            }
            if (states.TryGetValue(component, out LifeState state) && state.Awoken)
                Messages.Send(component, "OnDestroy");
            component.destroyed = true;
            states.Remove(component);
        }
        #endregion
    }
}
