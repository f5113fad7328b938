using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenrovan;
using Zenrovan.Events;
using Zenrovan.SceneUtility;

namespace Host
{
    /// <summary>
    /// The game's scenes as the host builds them: each builder creates the objects a scene holds, with
    /// the project's own components and the field values and event wiring the inspector gives them.
    /// The order of registration is the build order.
    /// </summary>
    public static partial class GameScenes
    {
        /// <summary>The menu scenes at the head of the build; the levels follow, chapter by chapter.</summary>
        private static readonly string[] MenuScenes = { "MainMenu", "PrologueOpener", "Hub", "Credits", "PrologueLevel" };

        /// <summary>The shared assets the scenes refer to, made anew by each Register.</summary>
        public static SceneControls SceneControls { get; private set; }
        public static LevelLoader LevelLoader { get; private set; }
        /// <summary>Raised when the character finishes a level: LevelUnlocker saves it and ChapterControl goes on.</summary>
        public static GlobalEvent FinishLevel { get; private set; }

        /// <summary>The scene name of level n (1..8) of a chapter (1..9), as ButtonLoader builds it.</summary>
        public static string LevelScene(int chapter, int n) { return "C" + chapter + "Level" + n; }

        public static void Register()
        {
            // The assets wake as Unity loads them: with their values set.
            StandIn.Build(() =>
            {
                SceneControls = CreateSceneControls();
                LevelLoader = CreateLevelLoader();
                FinishLevel = Asset<GlobalEvent>("FinishLevel");
                CreateCharacterAssets();
                CreateMenuAssets();
                CreateBlockAssets();
                CreateStoreAssets();
            });
            SceneManager.AddToBuild("MainMenu", BuildMainMenu);
            SceneManager.AddToBuild("PrologueOpener", BuildPrologueOpener);
            for (int i = 2; i < MenuScenes.Length - 1; i++)
            {
                string name = MenuScenes[i];
                SceneManager.AddToBuild(name, MenuBuilder(name));
            }
            SceneManager.AddToBuild("PrologueLevel", () => BuildLevel("PrologueLevel"));
            for (int chapter = 1; chapter <= 9; chapter++)
            {
                for (int n = 1; n <= 8; n++)
                {
                    string name = LevelScene(chapter, n);
                    SceneManager.AddToBuild(name, () => BuildLevel(name));
                }
            }
        }

        private static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        private static LevelLoader CreateLevelLoader()
        {
            LevelLoader loader = Asset<LevelLoader>("LevelLoader");
            loader.sceneControls = SceneControls;
            loader.preEnterLevelEvent = Asset<GlobalEvent>("PreEnterLevel");
            loader.enterLevelEvent = Asset<GlobalEvent>("EnterLevel");
            loader.transitionEvent = Asset<GlobalEvent>("Transition");
            loader.enterDelay = 0.5f;
            loader.transitionDelay = 0.25f;
            loader.openLevelDelay = 1f;
            return loader;
        }

        private static SceneControls CreateSceneControls()
        {
            var scenes = new List<SceneData>();
            for (int i = 0; i < MenuScenes.Length; i++)
            {
                var properties = new Dictionary<string, int>();
                if (MenuScenes[i] == "PrologueLevel")
                {
                    properties["Chapter"] = 0;
                    properties["LevelNumber"] = 8;
                }
                scenes.Add(CreateSceneData(MenuScenes[i], i, properties));
            }
            for (int chapter = 1; chapter <= 9; chapter++)
            {
                for (int n = 1; n <= 8; n++)
                {
                    var properties = new Dictionary<string, int> { { "Chapter", chapter }, { "LevelNumber", 8 * chapter + n } };
                    scenes.Add(CreateSceneData(LevelScene(chapter, n), scenes.Count, properties));
                }
            }
            return Asset<SceneControls>("SceneControls").Set("scenes", scenes);
        }

        private static SceneData CreateSceneData(string sceneName, int buildIndex, Dictionary<string, int> properties)
        {
            var list = new List<SceneData.SceneProperty>();
            foreach (KeyValuePair<string, int> property in properties)
            {
                list.Add(new SceneData.SceneProperty { key = property.Key, value = property.Value.ToString() });
            }
            return Asset<SceneData>(sceneName).Set("sceneName", sceneName).Set("buildIndex", buildIndex).Set("properties", list);
        }

        /// <summary>
        /// The start, at the head of the first scene: the kept managers' object (with the localization and the game's own
        /// social platform), the save manager, the opener's loader and the splash screen. On a later load they find the
        /// kept ones live and go again.
        /// </summary>
        private static void BuildStart()
        {
            var managers = new GameObject("ApplicationManager");
            managers.AddComponent<ApplicationManager>();
            AddLocalization(managers);
            managers.AddComponent<SocialPlatformManager>();
            new GameObject("GameSaveManager").AddComponent<GameSaveManager>();
            new GameObject("OpeningSceneLoader").AddComponent<OpeningSceneLoader>();
            new GameObject("SplashScreen").AddComponent<SplashScreen>();
        }

        /// <summary>A scene whose own objects come with the parts of the game still to be joined: only its builder.</summary>
        private static void BuildPlain(string sceneName)
        {
            new GameObject("SceneBuilder").AddComponent<SceneBuilder>().Set("sceneName", sceneName);
            if (!IsLevel(sceneName)) uiCanvas = prefabHolder = null;
            if (sceneName == "Hub") BuildHubCharacter();
            BuildStore(sceneName);
            BuildInput(sceneName);
        }

        /// <summary>
        /// A level: its builder, and the level's progress keeping: LevelUnlocker saves the level when
        /// FinishLevel is raised and ChapterControl, through an EventAgent, goes on to the next level
        /// or to the menu after the chapter's last. The level's start time is taken as it initializes.
        /// </summary>
        private static void BuildLevel(string sceneName)
        {
            BuildBlocks(sceneName);
            BuildInGameMenu();
            BuildPlain(sceneName);
            var level = new GameObject("Level");
            LevelUnlocker unlocker = level.AddComponent<LevelUnlocker>().Set("sceneControls", SceneControls).Set("finishLevelEvent", FinishLevel);
            ChapterControl chapter = level.AddComponent<ChapterControl>();
            chapter.sceneControls = SceneControls;
            var next = new EventHandlerAdvanced { eventKey = FinishLevel, eventHandler = new UnityEngine.Events.UnityEvent() };
            next.eventHandler.AddPersistentListener(chapter, "TryLoadNext");
            level.AddComponent<EventAgent>().Set("handlers", new[] { next });
            LifecycleEvents lifecycle = level.AddComponent<LifecycleEvents>();
            lifecycle.onInitialize = new UnityEngine.Events.UnityEvent();
            lifecycle.onInitialize.AddPersistentListener(unlocker, "OnStartLevel");
            lifecycle.onDeinitialize = new UnityEngine.Events.UnityEvent();
            BuildCharacterLevel(sceneName);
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
