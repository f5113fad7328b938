using System;
using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests: a fresh stand-in engine booted on the game's assembly, the host's scenes
    /// registered, and PlayerPrefs kept in a new temporary folder.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            StandIn.Reset();
            Directory.CreateDirectory(DataPath);
            Application.SetPersistentDataPath(DataPath);
            PlayerPrefs.Reload();
            OpeningSceneLoader.opened = false;
            Zenrovan.LevelUnlocker.DeleteUnlockedLevel(false);
            Social.Active = null;
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Clear();
            Rewired.ReInput.Clear();
            // The cursor keeps its gamepad reader and controller mode for the process; each test's fresh Rewired players need a new reader.
            typeof(CursorController).GetField("controllerInput", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(CursorController).GetField("isFirstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(CursorController).GetField("wasUsingController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            CursorController.UsingController = false;
            BlockButtonController.AllControllers.Clear();
            Zenrovan.BlockController.AllBlockControllers.Clear();
            typeof(Zenrovan.CameraManager).GetField("currentCameras", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            StandIn.Boot(typeof(LevelLoader).Assembly);
            GameScenes.Register();
        }

        /// <summary>Loads a scene of the host by name and runs the frame that loads it.</summary>
        protected static void Load(string scene)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            StandIn.Step();
        }

        /// <summary>Opens the hub with that progress, the first visit done unless told otherwise, and runs its first second.</summary>
        protected static HubController OpenHub(int unlocked, bool firstVisitDone = true)
        {
            Zenrovan.LevelUnlocker.SetUnlockedLevel(unlocked);
            FirstTimeInHubController.DeleteFirstTimeInHub(false);
            if (firstVisitDone) Zenrovan.Singleton<GameSaveManager>.Instance.SetInt("FirstTimeInHub", 0);
            Load("Hub");
            StandIn.Step(60);
            return UnityEngine.Object.FindObjectOfType<HubController>();
        }

        /// <summary>Takes a block from a tin of the loaded level and drops it on the grid cell at (x, y), where it is put down.</summary>
        protected static Zenrovan.BlockController Place(int tin, float x, float y)
        {
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)));
            Input.SetButton("Fire1", true);
            UnityEngine.EventSystems.ExecuteEvents.Execute(BlockButtonController.AllControllers[tin].gameObject,
                new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
            StandIn.Step(2);
            Input.SetButton("Fire1", false);
            StandIn.Step(200);
            return Zenrovan.BlockController.AllBlockControllers.FindLast(b => b != null);
        }

        public void Dispose()
        {
            StandIn.Reset();
            Directory.Delete(DataPath, true);
        }
    }
}
