using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenrovan;

namespace Game.Tests
{
    /// <summary>The hub, its wheels and stones, the menus, the credits and the in-game menu (05).</summary>
    public class HubMenuTests : EngineTest
    {
        public HubMenuTests()
        {
            FirstTimeInHubController.DeleteFirstTimeInHub(false);
            HubNextLevel.enterHubFromMenu = false;
            typeof(ButtonLoader).GetField("lastLevelPlayed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, -1);
        }

        private static GameSaveManager Save { get { return Singleton<GameSaveManager>.Instance; } }
        private static HubController Hub { get { return Object.FindObjectOfType<HubController>(); } }
        private static ChapterWheelController Wheel(int chapter) { return GameObject.Find("Wheel" + chapter).GetComponent<ChapterWheelController>(); }
        private static ButtonLoader Stone(int chapter, int n) { return Wheel(chapter).wheelButtons[n - 1]; }
        private static Animator Anim(Component c) { return c.GetComponent<Animator>(); }
        private static string Active { get { return SceneManager.GetActiveScene().name; } }

        private static void Click(GameObject target)
        {
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>Opens the hub with that progress, the first visit done unless told otherwise.</summary>
        private static void OpenHub(int unlocked, bool firstVisitDone = true)
        {
            LevelUnlocker.SetUnlockedLevel(unlocked);
            if (firstVisitDone) Save.SetInt("FirstTimeInHub", 0);
            Load("Hub");
            StandIn.Step(60);
        }

        private static void Drag(float fromX, float toX)
        {
            GameObject panel = GameObject.Find("Canvas/SwipePanel");
            var data = new PointerEventData(EventSystem.current);
            Input.SetMousePosition(new Vector3(fromX * Screen.width, 100f, 0f));
            ExecuteEvents.Execute(panel, data, ExecuteEvents.beginDragHandler);
            Input.SetMousePosition(new Vector3(toX * Screen.width, 100f, 0f));
            ExecuteEvents.Execute(panel, data, ExecuteEvents.dragHandler);
            StandIn.Step();
            ExecuteEvents.Execute(panel, data, ExecuteEvents.endDragHandler);
        }

        [Fact]
        public void HubOpensOnTheLatestChapterSwipesAndKeepsIt()
        {
            OpenHub(20);
            Assert.Equal(1, Hub.CurrentChapter);
            Assert.Equal("C2", GameObject.Find("Canvas/Chapter").GetComponent<Text>().text);
            Assert.True(Anim(Wheel(2).objectAnimators[0]).GetBool("FadeIn"));
            Assert.False(Anim(Wheel(1).objectAnimators[0]).GetBool("FadeIn"));

            Drag(0.5f, 0.3f);
            Assert.Equal(2, Hub.CurrentChapter);
            Assert.Equal(0f, GameScenes.HubInput.GetAxis(GameScenes.SwipeAxis));
            StandIn.Step(60);
            Assert.Equal("C3", GameObject.Find("Canvas/Chapter").GetComponent<Text>().text);
            Assert.True(Anim(Wheel(3).objectAnimators[0]).GetBool("FadeIn"));
            Assert.False(Anim(Wheel(2).objectAnimators[0]).GetBool("FadeIn"));
            StandIn.Step(120);
            Assert.InRange(Hub.transform.position.x, 75f, 80.1f);

            Load("MainMenu");
            Assert.Equal(2, PlayerPrefs.GetInt(HubController.CHAPTER_PREF_KEY));
        }
    }
}
