/*
 * Checks the start-up path. The host process runs end to end, and the level loader raises its
 * timed events before the new level becomes active. The prologue opener loads once per run and can
 * be skipped, and scene builders load the scenes their loaders list. Most tests load a scene
 * through Load, advance frames with StandIn.Step or StepUntil, and then inspect loaded scenes,
 * found objects and PlayerPrefs. OpeningSceneLoader.opened is static and carries over between
 * loads within a run.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Zenrovan.Events;
using Zenrovan.SceneUtility;

namespace Game.Tests
{
    /// <summary>The start: loading a level, the first scene, the prologue opener and the scene builders (01.1-01.5).</summary>
    public class StartTests : EngineTest
    {
        /// <summary>
        /// Returns false for a scene that is unknown or not yet loaded.
        /// </summary>
        private static bool IsLoaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }

        [Fact]
        public void HostStartsLoadsTheOpenerAndExits()
        {
            string hostDll = typeof(Program).Assembly.Location;
            // Runs the host assembly in a separate dotnet process for 30 frames against the test
            // data path, capturing its standard output.
            var start = new ProcessStartInfo("dotnet", "\"" + hostDll + "\" --frames 30 --data \"" + DataPath + "\"") { RedirectStandardOutput = true };
            using (Process host = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps a full output pipe from stalling the
                // child process.
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                Assert.Equal(0, host.ExitCode);
                Assert.Contains("Ran 30 frames; active scene: MainMenu; loaded: MainMenu, PrologueOpener", output);
            }
        }

        /// <summary>
        /// Subscribes a basic handler to key. Each invoke logs "name@time", with the time to two
        /// decimals, so order and timing can both be checked. Initialize runs before the
        /// subscription is added.
        /// </summary>
        private static EventHandlerBasic Listen(GlobalEvent key, List<string> log)
        {
            var handler = new EventHandlerBasic { eventKey = key };
            handler.Initialize(null);
            handler.onInvoke += () => log.Add(key.name + "@" + Time.time.ToString("0.00"));
            return handler;
        }

        [Fact]
        public void LoadLevelRaisesItsEventsOnTimeThenLoadsTheLevel()
        {
            Load("MainMenu");
            LevelLoader loader = GameScenes.LevelLoader;
            var log = new List<string>();
            Listen(loader.preEnterLevelEvent, log);
            Listen(loader.enterLevelEvent, log);
            Listen(loader.transitionEvent, log);
            float start = Time.time;
            loader.LoadLevel(GameScenes.LevelScene(1, 2));
            // Only PreEnterLevel fires at once, at the start time; the rest wait on frames.
            Assert.Equal(new[] { "PreEnterLevel@" + start.ToString("0.00") }, log);
            Assert.True(StandIn.StepUntil(() => SceneManager.GetActiveScene().name == "C1Level2", 120));
            // Splitting on '@' compares event names alone, ignoring times.
            Assert.Equal(new[] { "PreEnterLevel", "Transition", "EnterLevel" }, log.Select(l => l.Split('@')[0]));
            Assert.InRange(float.Parse(log[1].Split('@')[1]) - start, 0.25f, 0.27f);
            Assert.InRange(float.Parse(log[2].Split('@')[1]) - start, 0.5f, 0.52f);
            // Traced from start: Transition at about 0.25 s, EnterLevel at about 0.5 s, and the
            // active scene switches at about 1 s. Each upper bound allows a small frame margin.
            Assert.InRange(Time.time - start, 1f, 1.04f);
            // After the switch, the scene controls report LevelNumber 10 for the new current
            // scene.
            Assert.Equal(10, GameScenes.SceneControls.GetSceneProperty<int>(GameScenes.SceneControls.CurrentScene, "LevelNumber"));
        }

        [Fact]
        public void OpenerLoadsOnlyOncePerRun()
        {
            Load("MainMenu");
            StandIn.Step();
            Assert.True(IsLoaded("PrologueOpener"));
            Assert.True(OpeningSceneLoader.opened);

            Load("MainMenu");
            StandIn.Step();
            // Because opened stays true, a second load of MainMenu in the same run does not bring
            // the opener back.
            Assert.False(IsLoaded("PrologueOpener"));
        }

        /// <summary>
        /// Clicks the opener under Canvas, then steps one frame so its response takes effect.
        /// </summary>
        private static void ClickOpener()
        {
            GameObject opener = GameObject.Find("Canvas/PrologueOpener");
            ExecuteEvents.Execute(opener, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            StandIn.Step();
        }

        [Fact]
        public void OpenerSkipsWhenShownOrAlreadySeen()
        {
            Load("MainMenu");
            StandIn.Step();
            var controller = Object.FindObjectOfType<PrologueOpenerController>();
            // A half-transparent image means the opener is still showing in, and the click must
            // neither close it nor set the skip flag.
            controller.image.color = new Color(1f, 1f, 1f, 0.5f);
            ClickOpener();
            Assert.NotNull(GameObject.Find("Canvas/PrologueOpener"));
            Assert.Equal(0, PlayerPrefs.GetInt("PrologueOpenerCanSkip"));

            // At full opacity the click closes the opener and stores 1 in PrologueOpenerCanSkip.
            controller.image.color = Color.white;
            ClickOpener();
            Assert.Null(GameObject.Find("Canvas/PrologueOpener"));
            Assert.Equal(1, PlayerPrefs.GetInt("PrologueOpenerCanSkip"));

            // The main menu lies under the opener: its Play enters the hub.
            ExecuteEvents.Execute(GameObject.Find("Canvas/Buttons/Play"), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Assert.True(StandIn.StepUntil(() => SceneManager.GetActiveScene().name == "Hub", 120));
        }

        [Fact]
        public void OpenerSkipsAtOnceOnceSeen()
        {
            // With the flag already set, a click closes the opener even while its image is fully
            // clear.
            PlayerPrefs.SetInt("PrologueOpenerCanSkip", 1);
            Load("MainMenu");
            StandIn.Step();
            Object.FindObjectOfType<PrologueOpenerController>().image.color = Color.clear;
            ClickOpener();
            Assert.Null(GameObject.Find("Canvas/PrologueOpener"));
        }

        /// <summary>
        /// The smallest scene loader: it only lists the opener scene for a builder to load.
        /// </summary>
        private class Loader : MonoBehaviour, ISceneLoader
        {
            public System.Collections.Generic.IEnumerable<string> LoadingScenes { get { return new[] { "PrologueOpener" }; } }
        }

        [Fact]
        public void BuilderLoadsItsLoadersScenesAndKeepsItsObjects()
        {
            int started = 0;
            SceneControls.onSceneStart += () => started++;
            // Registers a buildable scene named Extra whose builder lists one real loader and one
            // object that is not an ISceneLoader.
            SceneManager.AddToBuild("Extra", () =>
            {
                var loader = new GameObject("Loader").AddComponent<Loader>();
                new GameObject("Plain");
                new GameObject("Builder").AddComponent<SceneBuilder>().Set("sceneName", "Extra").Set("dontDestroyOnLoad", true)
                    .Set("sceneLoaderObjects", new Object[] { loader, new GameObject("NotALoader") });
            });
            Load("Extra");
            SceneBuilder builder = Object.FindObjectOfType<SceneBuilder>();
            // The builder replaces the non-loader entry with null, leaving only usable loaders.
            Assert.Null(((Object[])builder.Get("sceneLoaderObjects"))[1]);
            Assert.Equal(new[] { "PrologueOpener" }, builder.AdditiveScenes);
            // onSceneStart was raised exactly once for the builder's scene.
            Assert.Equal(1, started);
            StandIn.Step();
            // The listed scene is loaded additively one frame after the builder starts.
            Assert.True(IsLoaded("PrologueOpener"));

            Load("MainMenu");
            // dontDestroyOnLoad keeps the builder's objects alive when MainMenu replaces Extra.
            Assert.NotNull(GameObject.Find("Plain"));
            builder.Unload();
            StandIn.Step();
            Assert.Null(GameObject.Find("Plain"));
            // Unload then removes the builder's objects, both the plain one and the loader.
            Assert.Null(GameObject.Find("Loader"));
        }

        [Fact]
        public void BuilderAddsAndLoadsANewScene()
        {
            // Marking the opener as already opened stops MainMenu from loading it, so only
            // AddNewScene can load it and the count of two scenes is its doing.
            OpeningSceneLoader.opened = true;
            Load("MainMenu");
            SceneBuilder builder = Object.FindObjectOfType<SceneBuilder>();
            builder.AddNewScene("PrologueOpener");
            StandIn.Step();
            Assert.Contains("PrologueOpener", builder.AdditiveScenes);
            Assert.Equal(2, SceneManager.sceneCount);
        }
    }
}
