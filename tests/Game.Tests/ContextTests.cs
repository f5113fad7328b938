using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenrovan;
using Zenrovan.Context;
using Zenrovan.SceneUtility;
using Zenrovan.Serialization;
using static Game.Tests.Wiring;

namespace Game.Tests
{
    /// <summary>The context, the level scene objects and the transform snapshot (02.13-02.23, 02.30).</summary>
    public class ContextTests : EngineTest
    {
        [Fact]
        public void ContextEventsSelectWhenTheObjectEntersAndDeselectOnlyWhenItLeaves()
        {
            ContextManager selection = Asset<ContextManager>("Selection");
            Probe probe = NewProbe();
            GameObject block = new GameObject("Block"), other = new GameObject("Other");
            // ContextEvents watches whether block is in the selection and reports each change to
            // the probe through the two UnityEvents.
            StandIn.Build(() => block.AddComponent<ContextEvents>().Set("contextManager", selection).Set("contextObject", block)
                .Set("onSelected", Call(probe, "selected")).Set("onDeselected", Call(probe, "deselected")));
            // Expected trace: Add(block) selects, and adding other and "hint" adds nothing more.
            // Remove(block) deselects. The two Set(block) calls select only once, and Clear
            // deselects, which gives the four calls asserted below.
            selection.Add(block);
            selection.Add(other);
            selection.Add("hint");
            // With several entries the context reads back as one list in insertion order, and a
            // string may sit beside scene objects.
            Assert.Equal(new object[] { block, other, "hint" }, selection.GetContext<List<object>>());
            selection.Remove(block);
            selection.Set(block);
            selection.Set(block);
            Assert.Same(block, selection.GetContext<GameObject>());
            selection.Clear();
            Assert.Equal(new[] { "selected", "deselected", "selected", "deselected" }, probe.calls);
        }

        /// <summary>
        /// Collects every context handed to it, so the test can check what a sibling
        /// ContextListener forwarded.
        /// </summary>
        private class Follower : MonoBehaviour, IContextListener
        {
            public readonly List<object> seen = new List<object>();
            public void ContextChanged(object context) { seen.Add(context); }
        }

        [Fact]
        public void ContextListenerHandsEachChangeToItsObjectsListeners()
        {
            ContextManager selection = Asset<ContextManager>("Selection");
            Follower follower = null;
            StandIn.Build(() =>
            {
                follower = new GameObject("Camera").AddComponent<Follower>();
                // The ContextListener sits on the same GameObject as the Follower, and the
                // assertion shows that is how the Follower is reached.
                follower.gameObject.AddComponent<ContextListener>().Set("contextManager", selection);
            });
            selection.Set("C1Level2");
            selection.Clear();
            // Clear reaches listeners as a null context, not as a skipped call.
            Assert.Equal(new object[] { "C1Level2", null }, follower.seen);
        }

        /// <summary>
        /// Has no serializable form, so saving a context that holds it must log an error.
        /// </summary>
        private class Unsaved { }

        [Fact]
        public void SavedContextIsStoredOnDisableAndRestoredOnEnable()
        {
            // Setting the flag on the template means both instances made from it save and restore.
            ContextManager stored = Asset<ContextManager>("Selection").Set("save", true);
            ContextManager first = Object.Instantiate(stored);
            first.Add("C2Level3");
            first.Add("hint");
            // Destroying the first instance is what stores its context, which is then reread from
            // disk before the second instance is made.
            Object.DestroyImmediate(first);
            PlayerPrefs.Reload();
            ContextManager second = Object.Instantiate(stored);
            Assert.Equal(new object[] { "C2Level3", "hint" }, second.GetContext<List<object>>());

            // The log hook must be in place before the destroy below, or the serialization error
            // would be missed.
            List<string> logs = Logs();
            second.Set(new Unsaved());
            Object.DestroyImmediate(second);
            Assert.Contains(logs, log => log.Contains("Can not serialize an object of type Game.Tests.ContextTests+Unsaved"));
        }

        private static SceneData Level(int chapter, int n)
        {
            // Finds the SceneData whose name matches the level's scene name in the scene list that
            // the controls keep in their "scenes" field.
            return ((List<SceneData>)GameScenes.SceneControls.Get("scenes")).Find(scene => scene.SceneName == GameScenes.LevelScene(chapter, n));
        }

        private static Text Label(string name)
        {
            Text text = new GameObject(name).AddComponent<Text>();
            // LocalizeText makes the label's text go through the LocalizationManager created in
            // the test.
            text.gameObject.AddComponent<LocalizeText>();
            return text;
        }

        [Fact]
        public void TransitionDisplayShowsTheChosenLevelsChapter()
        {
            ContextManager chosen = Asset<ContextManager>("ChosenLevel");
            Sprite Icon() { return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); }
            Sprite[] icons = { Icon(), Icon(), Icon() };
            Text number = null, title = null;
            Image icon = null;
            StandIn.Build(() =>
            {
                // Without a LocalizationManager in the scene, the localized labels would have
                // nothing to resolve against.
                new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
                number = Label("Number");
                title = Label("Title");
                icon = new GameObject("Icon").AddComponent<Image>();
                new GameObject("Transition").AddComponent<TransitionDisplay>().Set("contextManager", chosen).Set("sceneControls", GameScenes.SceneControls)
                    .Set("chapterNumber", number).Set("chapterName", title).Set("chapterIcon", icon).Set("icons", icons);
            });
            chosen.Set(Level(2, 3));
            Assert.Equal(("Chapter 2", "Chapter 2"), (number.text, title.text));
            // Chapter 2 maps to icons[1], so the icon index is the chapter minus one.
            Assert.Same(icons[1], icon.sprite);
            chosen.Set(Level(9, 1));
            // Chapter 9 lies past the three icons, and the assertion expects the last one rather
            // than an error.
            Assert.Same(icons[2], icon.sprite);
        }

        private static void TryLoadNext()
        {
            // A new ChapterControl is made for each call, and the load itself happens in the frame
            // that Step runs.
            var control = new GameObject("ChapterControl").AddComponent<ChapterControl>();
            control.sceneControls = GameScenes.SceneControls;
            control.TryLoadNext();
            StandIn.Step();
        }

        [Fact]
        public void ChapterControlLoadsTheNextLevelOrTheMenuAfterTheChaptersLast()
        {
            Load("C1Level2");
            TryLoadNext();
            Assert.Equal("C1Level3", SceneManager.GetActiveScene().name);
            // C1Level8 is expected to be the last level of chapter 1, so the next load goes to the
            // main menu.
            Load("C1Level8");
            TryLoadNext();
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        private static GameObject Dependent(params int[] chapters)
        {
            var dependent = new GameObject("Dependent").AddComponent<ChapterDependentObject>();
            dependent.sceneControls = GameScenes.SceneControls;
            // Lists the chapters in which the object is turned off.
            dependent.disableChapters = new List<int>(chapters);
            return dependent.gameObject;
        }

        [Fact]
        public void ChapterDependentObjectHidesInItsChapters()
        {
            Load("C2Level1");
            GameObject hidden = null, shown = null;
            // With C2Level1 loaded, the object listing chapters 2 and 3 hides, and the one listing
            // only chapter 1 stays shown.
            StandIn.Build(() => (hidden, shown) = (Dependent(2, 3), Dependent(1)));
            Assert.Equal((false, true), (hidden.activeSelf, shown.activeSelf));
        }

        [Fact]
        public void LevelIdentifierNamesEachLoadedLevel()
        {
            Load("C1Level1");
            Text label = null;
            StandIn.Build(() =>
            {
                label = new GameObject("Label").AddComponent<Text>();
                var identifier = label.gameObject.AddComponent<LevelIdentifier>();
                identifier.sceneControls = GameScenes.SceneControls;
                identifier.levelText = label;
                // Keeps the label alive across the second Load, so the same label can be checked
                // after the scene changes.
                Object.DontDestroyOnLoad(label.gameObject);
            });
            StandIn.Step();
            // Expected format: the scene name, a newline, then "v", the application version and "
            // Free".
            Assert.Equal("C1Level1\nv" + Application.version + " Free", label.text);
            Load("C1Level2");
            Assert.StartsWith("C1Level2\nv", label.text);
        }

        private static Transform Child(string name, Transform parent)
        {
            Transform child = new GameObject(name).transform;
            child.SetParent(parent);
            return child;
        }

        [Fact]
        public void TransformSnapshotRestoresLocalValuesUnderTheSavedParent()
        {
            Transform level = new GameObject("Level").transform;
            Transform platform = Child("Platform", Child("Ground", level));
            // Moving the platform in world space shows that the values restored later are local,
            // not world.
            platform.position = new Vector3(5f, 0f, 0f);
            Transform block = Child("Block", platform);
            block.localPosition = new Vector3(1f, 2f, 3f);
            block.localRotation = Quaternion.Euler(0f, 90f, 0f);
            block.localScale = Vector3.one * 2f;
            var saved = (block.localPosition, block.localRotation, block.localScale);
            var snapshot = new TransformSerializer(block);
            // The saved path runs from the root's child down to the direct parent, and the root's
            // own name is left out.
            Assert.Equal("Ground/Platform", snapshot.parent);

            Transform copy = new GameObject("Level").transform;
            // The "(Clone)" suffix on the copy still matches the saved "Platform", per the
            // assertion below.
            Transform cloned = Child("Platform(Clone)", Child("Ground", copy));
            block.SetParent(null);
            // Detaching and rescaling make Apply do real work when it puts the saved values back.
            block.localScale = Vector3.one;
            snapshot.SetParent(block, copy);
            snapshot.Apply(block);
            Assert.Same(cloned, block.parent);
            Assert.Equal(saved, (block.localPosition, block.localRotation, block.localScale));

            // With platform given as the root, nothing under it matches "Ground/Platform", and
            // block lands on platform itself.
            snapshot.SetParent(block, platform);
            Assert.Same(platform, block.parent);

            // A snapshot of a transform that had no parent falls back to the root.
            var loose = new TransformSerializer(new GameObject("Loose").transform);
            loose.SetParent(block, copy);
            Assert.Same(copy, block.parent);
        }
    }
}
