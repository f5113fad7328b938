using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenrovan;
using Zenrovan.SceneUtility;

namespace Host
{
    /// <summary>
    /// The game's scenes as the host builds them: each builder creates the objects a scene holds, with
    /// the project's own components and the field values and event wiring the inspector gives them.
    /// The order of registration is the build order.
    /// </summary>
    public static class GameScenes
    {
        /// <summary>The scenes of the build, in build order.</summary>
        public static readonly string[] Names = { "Start", "PrologueOpener" };

        /// <summary>The shared assets the scenes refer to, made anew by each Register.</summary>
        public static SceneControls SceneControls { get; private set; }

        public static void Register()
        {
            SceneControls = CreateSceneControls();
            SceneManager.AddToBuild("Start", BuildStart);
            SceneManager.AddToBuild("PrologueOpener", BuildPrologueOpener);
        }

        private static SceneControls CreateSceneControls()
        {
            var scenes = new List<SceneData>();
            for (int i = 0; i < Names.Length; i++)
            {
                scenes.Add(CreateSceneData(Names[i], i, new Dictionary<string, int>()));
            }
            SceneControls controls = ScriptableObject.CreateInstance<SceneControls>();
            controls.name = "SceneControls";
            return controls.Set("scenes", scenes);
        }

        private static SceneData CreateSceneData(string sceneName, int buildIndex, Dictionary<string, int> properties)
        {
            var list = new List<SceneData.SceneProperty>();
            foreach (KeyValuePair<string, int> property in properties)
            {
                list.Add(new SceneData.SceneProperty { key = property.Key, value = property.Value.ToString() });
            }
            SceneData data = ScriptableObject.CreateInstance<SceneData>();
            data.name = sceneName;
            return data.Set("sceneName", sceneName).Set("buildIndex", buildIndex).Set("properties", list);
        }

        /// <summary>The first scene: the managers, the scene's builder, the opener's loader and the splash screen.</summary>
        private static void BuildStart()
        {
            new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
            new GameObject("GameSaveManager").AddComponent<GameSaveManager>();
            new GameObject("SceneBuilder").AddComponent<SceneBuilder>().Set("sceneName", "Start");
            new GameObject("OpeningSceneLoader").AddComponent<OpeningSceneLoader>();
            new GameObject("SplashScreen").AddComponent<SplashScreen>();
        }

        /// <summary>The prologue opener, loaded over the first scene: a full-screen image whose click skips it.</summary>
        private static void BuildPrologueOpener()
        {
            SceneBuilder builder = new GameObject("SceneBuilder").AddComponent<SceneBuilder>().Set("sceneName", "PrologueOpener");
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var opener = new GameObject("PrologueOpener", typeof(RectTransform));
            opener.transform.SetParent(canvas.transform, false);
            Image image = opener.AddComponent<Image>();
            image.color = Color.white;
            PrologueOpenerController controller = opener.AddComponent<PrologueOpenerController>();
            controller.image = image;
            controller.OnSkip = new UnityEngine.Events.UnityEvent();
            controller.OnSkip.AddPersistentListener(builder, "Unload");
            opener.AddComponent<Button>().onClick.AddPersistentListener(controller, "OnClick");
        }
    }
}
