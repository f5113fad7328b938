/*
 * In play mode, registers its scene with SceneControls on Awake. The registration carries the
 * additive scene names set in the inspector plus those reported by every valid scene loader. It
 * captures the scene's root objects so they can be kept across loads or destroyed together by
 * Unload. When buildOnAwake is set, SceneControls.InitializeScene follows directly after
 * registration, and OnDestroy deregisters the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenrovan.SceneUtility
{
    /// <summary>
    /// ExecuteInEditMode makes Awake and OnDestroy run in the editor too, which is why both return
    /// early unless the application is playing.
    /// </summary>
    [ExecuteInEditMode]
    public class SceneBuilder : MonoBehaviour
    {
        [Tooltip("If we should build the scene on awake")]
        [SerializeField]
        private bool buildOnAwake = true;

        [Tooltip("The name of the scene this builder is from")]
        [SerializeField]
        private string sceneName;

        [Tooltip("All the scenes that we want to load in with this one")]
        [SerializeField]
        private List<string> additiveScenes = new List<string>();

        [Tooltip("If all items in this scene should be set to not destroy on load")]
        [SerializeField]
        private bool dontDestroyOnLoad;

        [HideInInspector]
        [SerializeField]
        private GameObject[] sceneObjects;

        [Tooltip("All of the special scene loaders that load scenes dynamically")]
        [SerializeField]
        private UnityEngine.Object[] sceneLoaderObjects = new UnityEngine.Object[0];

        private ISceneLoader[] sceneLoaders;

        public string SceneName { get { return sceneName; } }
        public List<string> AdditiveScenes { get { return additiveScenes; } }

        private void Awake()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            GetSceneObjects();
            ValidateSceneLoaders();

            // Loader scenes are appended before RegisterScene so that the registration sees the
            // full list; loaders that failed validation are null and are skipped.
            for (int i = 0; i < sceneLoaders.Length; i++)
            {
                if (sceneLoaders[i] != null)
                {
                    additiveScenes.AddRange(sceneLoaders[i].LoadingScenes);
                }
            }

            SceneControls.RegisterScene(this);

            if (dontDestroyOnLoad)
            {
                // These are the scene's root objects, including the root that holds this builder.
                for (int i = 0; i < sceneObjects.Length; i++)
                {
                    DontDestroyOnLoad(sceneObjects[i]);
                }
            }

            if (buildOnAwake)
            {
                SceneControls.InitializeScene(this);
            }
        }
        private void OnDestroy()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            SceneControls.DeregisterScene(this);
        }

        /// <summary>
        /// This will destroy all objects who are decedents of this scene builder.
        /// </summary>
        public void Unload()
        {
            // Destroys only the root objects captured during Awake; roots added to the scene later
            // are not included.
            for (int i = 0; i < sceneObjects.Length; i++)
            {
                Destroy(sceneObjects[i]);
            }
        }
        /// <summary>
        /// Adds a additive scene to the list. Then loads it additively.
        /// </summary>
        public void AddNewScene(string name)
        {
            // The name is recorded before loading, so AdditiveScenes already lists the scene while
            // Unity is still loading it.
            additiveScenes.Add(name);
            SceneManager.LoadScene(name, LoadSceneMode.Additive);
        }
        private void GetSceneObjects()
        {
            sceneObjects = gameObject.scene.GetRootGameObjects();
        }
        private void ValidateSceneLoaders()
        {
            sceneLoaders = new ISceneLoader[sceneLoaderObjects.Length];
            for (int i = 0; i < sceneLoaderObjects.Length; i++)
            {
                // An entry that does not yield an ISceneLoader is cleared in both arrays, and
                // Awake skips null loaders.
                sceneLoaders[i] = sceneLoaderObjects[i].Validate<ISceneLoader>();

                if (sceneLoaders[i] == null)
                {
                    sceneLoaderObjects[i] = null;
                }
            }
        }
    }
}
