/*
 * Checks the core framework that the game's components build on: singleton managers that survive a
 * scene reload, saved values with caller defaults, the scene table, keys looked up by id, the
 * update base classes, component caching, interface validation, scheduled garbage collection and
 * the exception helper. Each test sets up its objects directly or through StandIn.Build, then
 * asserts after stepping or loading.
 */
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenrovan;
using Zenrovan.SceneUtility;
using Zenrovan.Utility;

namespace Game.Tests
{
    /// <summary>The core framework the jobs rest on: managers, saves, the scene table, keys and the update bases (01.9-01.11).</summary>
    public class FrameworkTests : EngineTest
    {
        [Fact]
        public void ManagersAreCreatedOnUseAndAReloadedSceneKeepsTheLiveOnes()
        {
            // Instance creates the manager on first access.
            GameSaveManager created = Singleton<GameSaveManager>.Instance;
            Assert.NotNull(created);
            OpeningSceneLoader.opened = true;
            Load("MainMenu");
            StandIn.Step();
            // After loading MainMenu and stepping, the created instance is kept, and no second
            // GameSaveManager or ApplicationManager remains.
            Assert.Same(created, Singleton<GameSaveManager>.Instance);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<GameSaveManager>());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<ApplicationManager>());
        }

        [Fact]
        public void SavesKeepTheValueAndGiveTheCallersDefault()
        {
            GameSaveManager saves = Singleton<GameSaveManager>.Instance;
            // A missing key returns the caller's default (24 here), or 0 when none is given.
            Assert.Equal(24, saves.GetInt("PurchasedLevel", 24));
            Assert.Equal(0, saves.GetInt("UnlockedLevel"));
            saves.SetInt("UnlockedLevel", 9);
            saves.SetString("LastAdsDate", "18/12/2026");
            PlayerPrefs.Reload();
            // Values set through the manager read back after the preferences reload.
            Assert.Equal(9, saves.GetInt("UnlockedLevel"));
            Assert.Equal("18/12/2026", saves.GetString("LastAdsDate", ""));
            saves.DeleteKey("UnlockedLevel");
            // After DeleteKey, the caller's default (3) comes back.
            Assert.Equal(3, saves.GetInt("UnlockedLevel", 3));
        }

        [Fact]
        public void SceneTableAnswersForTheActiveSceneAndDefaultsOtherwise()
        {
            SceneControls controls = GameScenes.SceneControls;
            // Before any load there is no current scene, and both a null scene and the unknown
            // index 99 give the type's default, 0.
            Assert.Null(controls.CurrentScene);
            Assert.Equal(0, controls.GetSceneProperty<int>(null, "Chapter"));
            Assert.Equal(0, controls.GetSceneProperty<int>(99, "Chapter"));
            Load("MainMenu");
            Assert.Equal("MainMenu", controls.CurrentScene.name);
            Assert.Equal(0, controls.GetSceneProperty<int>(controls.CurrentScene, "LevelNumber"));
            // The scene after MainMenu in the table is PrologueOpener, which becomes current once
            // a step has run.
            controls.LoadNextScene();
            StandIn.Step();
            Assert.Equal("PrologueOpener", controls.CurrentScene.name);
        }

        [Fact]
        public void KeysHaveStableIdsAndAreFoundById()
        {
            Key first = ScriptableObject.CreateInstance<Key>();
            first.name = "FinishLevel";
            Key second = ScriptableObject.CreateInstance<Key>();
            second.name = "FinishLevel";
            // IDs come from the name alone, so two keys both named FinishLevel share one non-zero
            // ID.
            Assert.Equal(first.ID, second.ID);
            Assert.NotEqual(0, first.ID);
            Key other = ScriptableObject.CreateInstance<Key>().Set("id", 42);
            // GetKey finds a live key by its id and returns null once the key is destroyed.
            Assert.Same(other, Key.GetKey(42));
            UnityEngine.Object.DestroyImmediate(other);
            Assert.Null(Key.GetKey(42));
        }

        private class Counter : FastBehaviour
        {
            public int frames, intervals;
            protected override void NewUpdate() { frames++; }
            protected override void IntervalUpdate() { intervals++; }
        }

        private class Elected : UpdatingBehaviour
        {
            public int calls;
            public override void ElectedUpdate() { calls++; }
        }

        [Fact]
        public void UpdateBasesCallTheirMethodsOnTheirSchedule()
        {
            Counter counter = null;
            Elected elected = null;
            StandIn.Build(() =>
            {
                counter = new GameObject("Counter").AddComponent<Counter>().Set("updateInterval", 0.1f);
                elected = new GameObject("Elected").AddComponent<Elected>().Set("updateMethod", UpdateMethod.FIXED_UPDATE);
            });
            // As the counts imply, 60 steps span one second here: 60 frame calls, 9 to 10
            // intervals of 0.1, and 50 fixed updates of 0.02.
            StandIn.Step(60);
            Assert.Equal(60, counter.frames);
            Assert.InRange(counter.intervals, 9, 10);
            Assert.Equal(50, elected.calls);
        }

        private class Cached : CacheBehaviour { }

        [Fact]
        public void CacheKeepsComponentsAndMisses()
        {
            Cached cached = new GameObject("Cached").AddComponent<Cached>();
            Assert.Same(cached.transform, cached.CachedTransform);
            // GetCachedComponent answers only from the cache, so adding an Image afterwards still
            // gives null.
            Assert.Null(cached.GetCachedComponent<Image>());
            cached.gameObject.AddComponent<Image>();
            Assert.Null(cached.GetCachedComponent<Image>());
            var logs = new List<string>();
            Application.logMessageReceived += (message, trace, type) => logs.Add(message);
            // Caching the same type twice logs one message.
            cached.Cache<Transform>();
            cached.Cache<Transform>();
            Assert.Single(logs);
        }

        private interface IMarker { }
        private class Marked : MonoBehaviour, IMarker { }

        [Fact]
        public void ValidationResolvesObjectsToTheTypeOrNull()
        {
            Marked marked = new GameObject("Marked").AddComponent<Marked>();
            var plain = new GameObject("Plain");
            // Validate returns the component that implements the interface, or null.
            Assert.Same(marked, marked.gameObject.Validate<IMarker>());
            UnityEngine.Object field = plain;
            // The ref form also clears the field when nothing matches.
            Assert.Null(plain.Validate<IMarker>(ref field));
            Assert.Null(field);
            // The array form keeps only the objects that resolve, in order.
            Assert.Equal(new IMarker[] { marked }, new UnityEngine.Object[] { plain, marked.gameObject }.Validate<IMarker>());
        }

        [Fact]
        public void MemoryIsCollectedOnTheChosenSchedule()
        {
            MemoryManagement smooth = null;
            StandIn.Build(() => smooth = new GameObject("Memory").AddComponent<MemoryManagement>()
                .Set("memoryManagementMode", MemoryManagement.MemeoryManagementMode.SMOOTH).Set("memoryManagementRate", 10));
            int before = GC.CollectionCount(2);
            StandIn.Step(30);
            Assert.True(GC.CollectionCount(2) - before >= 3);

            // STAGGERED mode while paused collects on every step, so 5 steps give at least 5
            // collections.
            smooth.Set("memoryManagementMode", MemoryManagement.MemeoryManagementMode.STAGGERED);
            ApplicationManager.Pause();
            before = GC.CollectionCount(2);
            StandIn.Step(5);
            ApplicationManager.Pause(false);
            Assert.True(GC.CollectionCount(2) - before >= 5);
        }

        [Fact]
        public void ManualExceptionThrows()
        {
            Assert.Throws<Exception>(() => new GameObject("Crash").AddComponent<ThrowException>().ManualException());
        }
    }
}
