/*
 * The scene table and scene flow. The asset holds one SceneData per scene of the build and answers
 * property lookups for them; its load methods go straight to SceneManager. The static side keeps
 * the live SceneBuilders by scene name, loads a builder's additive scenes, and raises onSceneStart
 * once a scene has started: from InitializeScene for a scene with a builder, or on a Single load
 * of a scene that has no builder.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenrovan.SceneUtility
{
    /// <summary>
    /// Controls the loading of scenes and holds the data of each scene
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Scene Controls")]
    public class SceneControls : ScriptableObject
    {
        #region Static

        /// <summary>
        /// Raised when a scene has started, after its additive scenes were asked to load
        /// </summary>
        public static event StateChanged onSceneStart;

        private static Dictionary<string, SceneBuilder> builders = new Dictionary<string, SceneBuilder>();

        /// <summary>
        /// Registers a live builder under its scene name
        /// </summary>
        /// <param name="builder">The builder of the scene</param>
        public static void RegisterScene(SceneBuilder builder)
        {
            builders[builder.SceneName] = builder;
        }

        /// <summary>
        /// Removes the builder, unless another builder has since registered for its scene
        /// </summary>
        /// <param name="builder">The builder of the scene</param>
        public static void DeregisterScene(SceneBuilder builder)
        {
            SceneBuilder registered;
            if (builders.TryGetValue(builder.SceneName, out registered) && registered == builder)
            {
                builders.Remove(builder.SceneName);
            }
        }

        /// <summary>
        /// Loads each additive scene of the builder that is not loaded yet, then raises onSceneStart
        /// </summary>
        /// <param name="builder">The builder of the scene</param>
        public static void InitializeScene(SceneBuilder builder)
        {
            for (int i = 0; i < builder.AdditiveScenes.Count; i++)
            {
                if (!SceneManager.GetSceneByName(builder.AdditiveScenes[i]).isLoaded)
                {
                    SceneManager.LoadScene(builder.AdditiveScenes[i], LoadSceneMode.Additive);
                }
            }

            if (onSceneStart != null)
            {
                onSceneStart();
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Initialize()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        /// <summary>
        /// A scene with a builder starts through InitializeScene, so only scenes without one start here
        /// </summary>
        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single && !builders.ContainsKey(scene.name) && onSceneStart != null)
            {
                onSceneStart();
            }
        }

        #endregion

        #region Fields

        [Tooltip("The data of every scene in the build")]
        [SerializeField]
        private List<SceneData> scenes = new List<SceneData>();

        #endregion

        #region Properties

        /// <summary>
        /// The data of the active scene, or null if it is not in the table
        /// </summary>
        public SceneData CurrentScene
        {
            get
            {
                string activeSceneName = SceneManager.GetActiveScene().name;
                for (int i = 0; i < scenes.Count; i++)
                {
                    if (scenes[i].SceneName == activeSceneName)
                    {
                        return scenes[i];
                    }
                }

                return null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a property of the scene, or default(T) for no scene or a missing property
        /// </summary>
        /// <param name="scene">The scene data</param>
        /// <param name="key">The key of the property</param>
        public T GetSceneProperty<T>(SceneData scene, string key)
        {
            if (scene == null)
            {
                return default(T);
            }

            return scene.GetProperty<T>(key);
        }

        /// <summary>
        /// Gets a property of the scene with the build index, or default(T) for an unknown index or a missing property
        /// </summary>
        /// <param name="buildIndex">The build index of the scene</param>
        /// <param name="key">The key of the property</param>
        public T GetSceneProperty<T>(int buildIndex, string key)
        {
            for (int i = 0; i < scenes.Count; i++)
            {
                if (scenes[i].BuildIndex == buildIndex)
                {
                    return GetSceneProperty<T>(scenes[i], key);
                }
            }

            return default(T);
        }

        /// <summary>
        /// Loads the scene by name
        /// </summary>
        /// <param name="name">The name of the scene</param>
        public void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
        }

        /// <summary>
        /// Loads the scene after the active one in the build
        /// </summary>
        public void LoadNextScene()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }

        #endregion
    }
}
