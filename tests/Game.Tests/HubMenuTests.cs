/*
 * Drives the hub, main menu, credits and in-game menu frame by frame and checks what they show.
 * The checks cover the chapter index, wheel and stone animator flags, active scene names, saved
 * keys and mixer volumes. Each test starts from the static values the constructor resets and opens
 * or loads a scene through the base class. It then acts through the Click and Drag helpers or by
 * calling components directly, and advances time with StandIn.Step or StepUntil before asserting.
 * Hub, Wheel and Stone search the live scene on every call, so they stay valid after a scene
 * change. FinishChapterAndReturn is the shared setup of the chapter-end tests.
 */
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
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one and resets
        /// static state that survives a scene load: the first-visit flag, the menu-entry flag, the
        /// landscape-left orientation, and two private statics written by reflection.
        /// </summary>
        public HubMenuTests()
        {
            FirstTimeInHubController.DeleteFirstTimeInHub(false);
            HubNextLevel.enterHubFromMenu = false;
            DeviceOrientationDetection.CurrentDeviceOrientation = DeviceOrientation.LandscapeLeft;
            // Clearing the stored working folder keeps a capture test from inheriting the folder
            // an earlier capture test left behind.
            typeof(Zenrovan.Utility.ScreenShotManager).GetField("_workingFolderURL", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // Starting at -1 lets the stone and next-level tests check the exact value a click
            // writes, such as 19 or 21.
            typeof(ButtonLoader).GetField("lastLevelPlayed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, -1);
        }

        private static GameSaveManager Save { get { return Singleton<GameSaveManager>.Instance; } }
        /// <summary>
        /// Looked up on every read, because a load destroys the previous HubController and a cached
        /// reference would point at the destroyed one.
        /// </summary>
        private static HubController Hub { get { return Object.FindObjectOfType<HubController>(); } }
        /// <summary>
        /// Object names count chapters from 1 while Hub.CurrentChapter counts from 0. The first
        /// test shows CurrentChapter 1 paired with Wheel2 and the label C2.
        /// </summary>
        private static ChapterWheelController Wheel(int chapter) { return GameObject.Find("Wheel" + chapter).GetComponent<ChapterWheelController>(); }
        /// <summary>
        /// n counts from 1: Stone(2, 4) is wheelButtons[3] of Wheel2, and n of 0 would index -1 and
        /// throw.
        /// </summary>
        private static ButtonLoader Stone(int chapter, int n) { return Wheel(chapter).wheelButtons[n - 1]; }
        private static Animator Anim(Component c) { return c.GetComponent<Animator>(); }
        private static string Active { get { return SceneManager.GetActiveScene().name; } }

        private static void Click(GameObject target)
        {
            // Sends only a click, with no pointer down or up, straight to the target, so no
            // raycast decides which object receives it.
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// Swipes across the swipe panel at height 100, with fromX and toX as fractions of the
        /// screen width. On a screen 1000 wide, Drag(0.5f, 0.3f) moves from x 500 to x 300, a
        /// leftward swipe. One event data object is carried through begin, drag and end.
        /// </summary>
        private static void Drag(float fromX, float toX)
        {
            GameObject panel = GameObject.Find("Canvas/SwipePanel");
            var data = new PointerEventData(EventSystem.current);
            Input.SetMousePosition(new Vector3(fromX * Screen.width, 100f, 0f));
            ExecuteEvents.Execute(panel, data, ExecuteEvents.beginDragHandler);
            Input.SetMousePosition(new Vector3(toX * Screen.width, 100f, 0f));
            ExecuteEvents.Execute(panel, data, ExecuteEvents.dragHandler);
            // One step passes with the drag in progress before it ends, so the moved position is
            // seen while dragging.
            StandIn.Step();
            ExecuteEvents.Execute(panel, data, ExecuteEvents.endDragHandler);
        }

        [Fact]
        public void HubOpensOnTheLatestChapterSwipesAndKeepsIt()
        {
            OpenHub(20);
            // The hub opens on index 1, labelled C2, and only Wheel2's first object fades in.
            Assert.Equal(1, Hub.CurrentChapter);
            Assert.Equal("C2", GameObject.Find("Canvas/Chapter").GetComponent<Text>().text);
            Assert.True(Anim(Wheel(2).objectAnimators[0]).GetBool("FadeIn"));
            Assert.False(Anim(Wheel(1).objectAnimators[0]).GetBool("FadeIn"));

            // A leftward swipe moves one chapter on at once, and the swipe axis is back to 0 as
            // soon as the drag ends.
            Drag(0.5f, 0.3f);
            Assert.Equal(2, Hub.CurrentChapter);
            Assert.Equal(0f, GameScenes.HubInput.GetAxis(GameScenes.SwipeAxis));
            // The label and the fade move to the next wheel only after time passes, not at the
            // moment the index changes.
            StandIn.Step(60);
            Assert.Equal("C3", GameObject.Find("Canvas/Chapter").GetComponent<Text>().text);
            Assert.True(Anim(Wheel(3).objectAnimators[0]).GetBool("FadeIn"));
            Assert.False(Anim(Wheel(2).objectAnimators[0]).GetBool("FadeIn"));
            StandIn.Step(120);
            Assert.InRange(Hub.transform.position.x, 75f, 80.1f);

            // Leaving the hub stores the current index, 2, under CHAPTER_PREF_KEY.
            Load("MainMenu");
            Assert.Equal(2, PlayerPrefs.GetInt(HubController.CHAPTER_PREF_KEY));
        }

        [Fact]
        public void StonesShowTheirLockStateAndAPaidOneLoadsItsLevel()
        {
            OpenHub(20);
            // The wait lets every stone finish showing before its state is read.
            StandIn.Step(240);
            // Three states side by side: stone 4 is played (interactable, no lock), stone 5 is
            // next (lock animating Unlock, glowing, interactable) and stone 6 is beyond reach
            // (lock shown, not interactable).
            Assert.True(Stone(2, 4).GetComponent<Button>().interactable);
            Assert.False(Stone(2, 4).levelLock.activeSelf);
            Assert.True(Stone(2, 5).levelLockAnimator.GetBool("Unlock"));
            Assert.True(Stone(2, 5).currentGlow.GetBool("Glow"));
            Assert.True(Stone(2, 5).GetComponent<Button>().interactable);
            Assert.False(Stone(2, 6).GetComponent<Button>().interactable);
            Assert.True(Stone(2, 6).levelLock.activeSelf);
            // Only stones of the wheel in focus are Showing, so Wheel1's first stone stays hidden.
            Assert.True(Anim(Stone(2, 1)).GetBool("Showing"));
            Assert.False(Anim(Stone(1, 1)).GetBool("Showing"));

            // The click marks the stone Selected and records its value at once. The scene change
            // follows within 120 steps, or Assert.True fails.
            Click(Stone(2, 3).gameObject);
            Assert.True(Anim(Stone(2, 3)).GetBool("Selected"));
            Assert.Equal(19, ButtonLoader.LastLevelPlayed);
            Assert.True(StandIn.StepUntil(() => Active == "C2Level3", 120));
        }

        [Fact]
        public void AnUnpaidStoneOpensTheStoreInsteadOfItsLevel()
        {
            // With this progress, chapter 3's first stone is unpaid. The click leaves the scene on
            // Hub and opens the chapter-unlock store instead, and SelectButton reports false for
            // that stone.
            OpenHub(40);
            Click(Stone(3, 1).gameObject);
            StandIn.Step(120);
            Assert.Equal("Hub", Active);
            Assert.NotNull(GameObject.Find("UICanvas/IAP/ChapterUnlockMenu"));
            Assert.False(Stone(3, 1).SelectButton());
        }

        [Fact]
        public void FinishingAChapterCelebratesOnItsStonePansOnAndOffersTheStore()
        {
            // Right after returning, the hub still sits on index 1 with Wheel3 disabled and its
            // effects off, and ZeeSplit is active.
            FinishChapterAndReturn(2);
            Assert.Equal(1, Hub.CurrentChapter);
            Assert.False(Wheel(3).enabled);
            Assert.False(Wheel(3).chapterEffectParent.activeSelf);
            Assert.True(GameObject.Find("Canvas/ZeeSplit").activeSelf);
            // After 240 steps the hub has panned on to index 2. After 120 more, Wheel3's portal is
            // open and its effects show, but the store is not up yet.
            StandIn.Step(240);
            Assert.Equal(2, Hub.CurrentChapter);
            StandIn.Step(120);
            Assert.True(Wheel(3).portalAnimator.GetBool("Open"));
            Assert.True(Wheel(3).chapterEffectParent.activeSelf);
            Assert.Null(GameObject.Find("UICanvas/IAP/ChapterUnlockMenu"));
            // The store appears only after a further 240 steps, with FullGameUnlockFromEnd set.
            // AppRatedEnd3 stays 0 after chapter 2's end.
            StandIn.Step(240);
            Assert.True(GameScenes.FullGameUnlock.GetData<bool>("FullGameUnlockFromEnd"));
            Assert.NotNull(GameObject.Find("UICanvas/IAP/ChapterUnlockMenu"));
            Assert.Equal(0, PlayerPrefs.GetInt("AppRatedEnd3"));
        }

        [Fact]
        public void FirstVisitKeepsChapterOneShutUntilTheRevealEnds()
        {
            // This setup shows the first-visit reveal, which keeps Wheel1's portal shut and its
            // first stone hidden until Done is clicked.
            OpenHub(8, false);
            GameObject reveal = GameObject.Find("Canvas/HubReveal");
            Assert.True(reveal.activeSelf);
            Assert.False(Wheel(1).portalAnimator.GetBool("Open"));
            Assert.False(Anim(Stone(1, 1)).GetBool("Showing"));
            // Done hides the reveal and writes FirstTimeInHub 0 to the save. The fallback of 1
            // passed to GetInt would show if the key had not been written.
            Click(GameObject.Find("Canvas/HubReveal/Done"));
            Assert.False(reveal.activeSelf);
            Assert.False(FirstTimeInHubController.IsFirstTimeInHub());
            Assert.Equal(0, Save.GetInt("FirstTimeInHub", 1));
            // Reloading the hub shows that the finished reveal persists: the portal opens and the
            // stones show.
            Load("Hub");
            StandIn.Step(120);
            Assert.True(Wheel(1).portalAnimator.GetBool("Open"));
            Assert.True(Anim(Stone(1, 1)).GetBool("Showing"));
            // DeleteFirstTimeInHub(true) makes IsFirstTimeInHub true again.
            FirstTimeInHubController.DeleteFirstTimeInHub(true);
            Assert.True(FirstTimeInHubController.IsFirstTimeInHub());
        }

        [Fact]
        public void ControllerContinuesHighlightsAndChangesChapters()
        {
            OpenHub(20);
            HubNextLevel next = Object.FindObjectOfType<HubNextLevel>();
            // HighlightLevelButton(11) lights the fourth stone on both Wheel1 and Wheel2, but
            // selects only the one on Wheel2.
            next.HighlightLevelButton(11);
            Assert.True(Stone(1, 4).highlight.activeSelf);
            Assert.True(Stone(2, 4).highlight.activeSelf);
            Assert.False(Stone(2, 5).highlight.activeSelf);
            Assert.Same(Stone(2, 4).gameObject, EventSystem.current.currentSelectedGameObject);
            next.HighlightNextLevelButton();
            Assert.True(Stone(2, 5).highlight.activeSelf);
            // The stick is given to stone 1 and then stone 2, and only stone 2 keeps its
            // highlight.
            Stone(2, 1).OnLeftStick(new Vector2(1f, 1f));
            Stone(2, 2).OnLeftStick(new Vector2(1f, 1f));
            Assert.False(Stone(2, 1).highlight.activeSelf);
            Assert.True(Stone(2, 2).highlight.activeSelf);

            // From 1, NextChapter gives 2 and three PreviousChapter calls give 1, 0 and 0, so the
            // index stops at the first chapter instead of going below it. The 60-step gaps let
            // each move finish.
            next.NextChapter();
            Assert.Equal(2, Hub.CurrentChapter);
            StandIn.Step(60);
            next.PreviousChapter();
            StandIn.Step(60);
            next.PreviousChapter();
            StandIn.Step(60);
            next.PreviousChapter();
            Assert.Equal(0, Hub.CurrentChapter);
            StandIn.Step(60);
            // One NextChapter brings index 1 back, shown as C2 once the move settles.
            next.NextChapter();
            StandIn.Step(60);
            Assert.Equal("C2", GameObject.Find("Canvas/Chapter").GetComponent<Text>().text);

            // GoToNextLevel returns true, records 21 at once and loads C2Level5.
            Assert.True(next.GoToNextLevel());
            Assert.Equal(21, ButtonLoader.LastLevelPlayed);
            Assert.True(StandIn.StepUntil(() => Active == "C2Level5", 120));
        }

        /// <summary>Enters the chapter's last level from its stone, finishes it, and plays on from the main menu it leads to.</summary>
        private static void FinishChapterAndReturn(int chapter)
        {
            // For chapter 2 this opens the hub with 23 and enters Stone(2, 8); for chapter 3 it
            // opens with 31. The 180-step wait covers the hub's three seconds of blocked buttons.
            OpenHub(8 * chapter + 7);
            StandIn.Step(180);
            Click(Stone(chapter, 8).gameObject);
            Assert.True(StandIn.StepUntil(() => Active == GameScenes.LevelScene(chapter, 8), 120));
            // Finishing the level sends the game to MainMenu within one step, and Play then
            // returns to the hub for its chapter-end sequence.
            GameScenes.FinishLevel.InvokeGlobal();
            StandIn.Step();
            Assert.Equal("MainMenu", Active);
            Click(GameObject.Find("Canvas/Buttons/Play"));
            Assert.True(StandIn.StepUntil(() => Active == "Hub", 120));
        }

        [Fact]
        public void LeavingAWheelSoonAfterFocusingItPullsEveryStoneIn()
        {
            FinishChapterAndReturn(2);
            // Waits up to 600 steps for the pan to bring Wheel3 into focus, then turns back to the
            // previous chapter straight away.
            Assert.True(StandIn.StepUntil(() => Anim(Wheel(3).objectAnimators[0]).GetBool("FadeIn"), 600));
            HubNextLevel next = Object.FindObjectOfType<HubNextLevel>();
            next.PreviousChapter();
            StandIn.Step(240);
            // Every Wheel3 stone is pulled in, its portal closes and its vines hide, while every
            // Wheel2 stone shows.
            Assert.All(Wheel(3).wheelButtons, b => Assert.False(Anim(b).GetBool("Showing")));
            Assert.False(Wheel(3).portalAnimator.GetBool("Open"));
            Assert.All(Wheel(2).wheelButtons, b => Assert.True(Anim(b).GetBool("Showing")));
            Assert.False(Wheel(3).hubPortalController.portalVineAnimators[0].gameObject.activeSelf);
        }

        [Fact]
        public void ChapterEndContinuesOnlyIntoAPaidChapter()
        {
            FinishChapterAndReturn(2);
            // Two steps after returning, the pan has not started and chapter 3 is unpaid, so
            // GoToNextLevel refuses and the index stays 1. The paid-chapter test further down sets
            // PurchasedLevel first and gets true.
            StandIn.Step(2);
            HubNextLevel next = Object.FindObjectOfType<HubNextLevel>();
            Assert.False(next.GoToNextLevel());
            Assert.Equal(1, Hub.CurrentChapter);
        }

        [Fact]
        public void SettingsResetTheGameShowTheCreditsAndQuit()
        {
            // These four values give the reset something to clear.
            LevelUnlocker.SetUnlockedLevel(30);
            Save.SetInt("FirstTimeInHub", 0);
            PlayerPrefs.SetInt("ChapterScreen", 3);
            PlayerPrefs.SetInt("PrefferedOrientation", 1);
            Load("MainMenu");
            StandIn.Step();
            // Reset only opens a confirm prompt; the reset itself happens on Confirm, which also
            // closes the prompt.
            Click(GameObject.Find("Canvas/Settings/Reset"));
            SettingsUIController settings = Object.FindObjectOfType<SettingsUIController>();
            Assert.True(settings.IsResetConfirmPromptVisible());
            Click(GameObject.Find("Canvas/Settings/ResetConfirm/Confirm"));
            Assert.False(settings.IsResetConfirmPromptVisible());
            // After the reset the unlocked level reads 0, the UnlockedLevel key is gone from the
            // save (the fallback -1 comes back), the first-visit flag is set again, and both
            // preference keys are deleted.
            Assert.Equal(0, LevelUnlocker.GetUnlockedLevel());
            Assert.Equal(-1, Save.GetInt("UnlockedLevel", -1));
            Assert.True(FirstTimeInHubController.IsFirstTimeInHub());
            Assert.False(PlayerPrefs.HasKey("ChapterScreen") || PlayerPrefs.HasKey("PrefferedOrientation"));
            // The mixer ends with music at -80 dB, the AudioMixer's lowest level, and master at 0.
            GameScenes.Mixer.GetFloat("MusicVolume", out float music);
            GameScenes.Mixer.GetFloat("MasterVolume", out float master);
            Assert.Equal(-80f, music);
            Assert.Equal(0f, master);

            // Credits loads its scene after one step. Quit is observed through QuitRequested after
            // reloading the menu.
            Click(GameObject.Find("Canvas/Settings/Credits"));
            StandIn.Step();
            Assert.Equal("Credits", Active);
            Load("MainMenu");
            Click(GameObject.Find("Canvas/Settings/Quit"));
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void MenuButtonsSlideInMirroredAndPlayEntersTheHub()
        {
            // UIOption 1 mirrors the menu canvas, which reads as an x scale of -1.
            PlayerPrefs.SetInt("UIOption", 1);
            LevelUnlocker.SetUnlockedLevel(20);
            Save.SetInt("FirstTimeInHub", 0);
            Load("MainMenu");
            Assert.Equal(-1f, GameObject.Find("Canvas").transform.localScale.x);
            GameObject play = GameObject.Find("Canvas/Buttons/Play");
            // The private onEnterTweenComplete event is reached through Get, so the count shows
            // whether the slide-in reports its end exactly once.
            int entered = 0;
            ((UnityEngine.Events.UnityEvent)play.GetComponent<LevelUIAnimation>().Get("onEnterTweenComplete")).AddListener(() => entered++);
            // Two steps in, Play is still away from its home x; 60 steps later it sits at 0 to
            // three decimals.
            StandIn.Step(2);
            Assert.NotEqual(0f, play.transform.localPosition.x);
            StandIn.Step(60);
            Assert.Equal(0f, play.transform.localPosition.x, 3);
            Assert.Equal(1, entered);

            // Play from the main menu leaves enterHubFromMenu false both before and after the hub
            // loads. The in-game menu's Hub button sets it true.
            Click(play);
            Assert.False(HubNextLevel.enterHubFromMenu);
            Assert.True(StandIn.StepUntil(() => Active == "Hub", 120));
            StandIn.Step(2);
            Assert.False(HubNextLevel.enterHubFromMenu);
            Assert.True(Wheel(2).portalAnimator.GetBool("Open"));
        }

        [Fact]
        public void InGameMenuMutesWhileOpenAndLeadsBackToTheHub()
        {
            // Opening the in-game menu sets master volume to -80 dB and shows ResumeText. Resume
            // restores 0 and hides it.
            LevelUnlocker.SetUnlockedLevel(20);
            Load("C2Level5");
            GameObject menu = GameObject.Find("InGameMenu");
            Click(GameObject.Find("InGameMenu/MenuButton"));
            GameScenes.Mixer.GetFloat("MasterVolume", out float volume);
            Assert.Equal(-80f, volume);
            Assert.True(menu.GetComponent<Animator>().GetBool("Enter"));
            Assert.True(GameObject.Find("InGameMenu/ResumeText").activeSelf);
            Click(GameObject.Find("InGameMenu/Resume"));
            GameScenes.Mixer.GetFloat("MasterVolume", out volume);
            Assert.Equal(0f, volume);
            Assert.False(menu.transform.Find("ResumeText").gameObject.activeSelf);

            // The Hub button sets enterHubFromMenu before the scene changes.
            Click(GameObject.Find("InGameMenu/Hub"));
            Assert.True(HubNextLevel.enterHubFromMenu);
            Assert.True(StandIn.StepUntil(() => Active == "Hub", 120));
        }

        [Fact]
        public void CreditsShowEachPageOverItsThemeThenReturnToTheHub()
        {
            LevelUnlocker.SetUnlockedLevel(20);
            Load("Credits");
            StandIn.Step(2);
            // The version label is "v" followed by Application.version.
            Assert.Equal("v" + Application.version, GameObject.Find("Canvas/Version").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(GameObject.Find("Canvas/Page1").activeSelf);
            // Page 1 plays over a loaded C1Level1. By page 7, reached within 3000 steps, that
            // scene is unloaded and the camera is turned to 180 degrees.
            Assert.True(SceneManager.GetSceneByName("C1Level1").isLoaded);
            Transform camera = GameObject.Find("Main Camera").transform;
            Assert.True(StandIn.StepUntil(() => GameObject.Find("Canvas/Page7") != null, 3000));
            Assert.Equal(180f, camera.localEulerAngles.z, 1);
            Assert.False(SceneManager.GetSceneByName("C1Level1").isLoaded);
            Assert.True(StandIn.StepUntil(() => Active == "Hub", 3000));
        }

        [Fact]
        public void MenuCameraStartsFlippedAsSavedAndTheToggleFlipsAndSavesIt()
        {
            // A saved orientation of 1 starts the menu camera at 180 degrees with the toggle on.
            // One click turns it to 0 and saves 0.
            PlayerPrefs.SetInt("PrefferedOrientation", 1);
            Load("MainMenu");
            Transform camera = GameObject.Find("Main Camera").transform;
            Assert.Equal(180f, camera.localEulerAngles.z, 1);
            Assert.True(GameObject.Find("Canvas/Settings/Orientation").GetComponent<Toggle>().isOn);
            Click(GameObject.Find("Canvas/Settings/Orientation"));
            Assert.Equal(0f, camera.localEulerAngles.z, 1);
            Assert.Equal(0, PlayerPrefs.GetInt("PrefferedOrientation"));
        }

        [Fact]
        public void TurningTheDeviceFlipsTheMenuButtons()
        {
            Load("MainMenu");
            Transform buttons = GameObject.Find("Canvas/Buttons").transform;
            // LandscapeRight turns the menu buttons to 180 degrees.
            Input.SetDeviceOrientation(DeviceOrientation.LandscapeRight);
            StandIn.Step();
            Assert.Equal(DeviceOrientation.LandscapeRight, DeviceOrientationDetection.CurrentDeviceOrientation);
            Assert.Equal(180f, buttons.localEulerAngles.z, 1);
            // FaceUp is not a landscape reading, so the last orientation, LandscapeRight, is kept.
            Input.SetDeviceOrientation(DeviceOrientation.FaceUp);
            StandIn.Step();
            Assert.Equal(DeviceOrientation.LandscapeRight, DeviceOrientationDetection.CurrentDeviceOrientation);
            Input.SetDeviceOrientation(DeviceOrientation.LandscapeLeft);
            StandIn.Step();
            Assert.Equal(0f, buttons.localEulerAngles.z, 1);
        }

        [Fact]
        public void PhotoButtonSavesATimestampedCaptureShowsItAndReportsOnce()
        {
            Load("MainMenu");
            GameObject photo = GameObject.Find("Canvas/Photo");
            int taken = 0;
            ((UnityEngine.Events.UnityEvent)photo.GetComponent<Zenrovan.Utility.ScreenShotCapture>().Get("onPictureTaken")).AddListener(() => taken++);
            Click(photo);
            StandIn.Step(2);
            // Single throws unless exactly one capture matches, so a second file would fail the
            // test here.
            string file = System.IO.Directory.GetFiles(DataPath, "Capture*.png").Single();
            // In the text after "Capture", characters 4 and 5 hold the hour and the characters
            // from index 8 hold the month and year.
            string stamp = System.IO.Path.GetFileNameWithoutExtension(file).Substring("Capture".Length);
            Assert.Equal(System.DateTime.Now.ToString("MMyyyy"), stamp.Substring(8));
            Assert.Equal(System.DateTime.Now.ToString("HH"), stamp.Substring(4, 2));
            Assert.NotNull(GameObject.Find("Canvas/Photo/Preview").GetComponent<Image>().sprite);
            // A capture started through the manager instead of the button does not raise the
            // component's event again, so the count stays 1.
            Zenrovan.Utility.ScreenShotManager.Instance.TakeScreenShot();
            StandIn.Step(2);
            Assert.Equal(1, taken);
        }

        [Fact]
        public void CaptureFallsBackToTheDataFolderWhenTheStoredOneIsGoneAndShowsHiddenObjects()
        {
            // The stored folder does not exist, so the named capture of a 64 by 32 area is saved
            // directly in DataPath as Shot.png.
            PlayerPrefs.SetString("ScreenShotWorkingFolder", System.IO.Path.Combine(DataPath, "gone"));
            Load("MainMenu");
            GameObject preview = GameObject.Find("Canvas/Photo/Preview");
            // An added hidden object is switched off while the capture is taken and switched on
            // again once the save finishes.
            Zenrovan.Utility.ScreenShotManager.Instance.AddHiddenObject(preview);
            Zenrovan.Utility.ScreenShotManager.Instance.TakeScreenShot("Shot", null, new Rect(0, 0, 64, 32));
            Assert.False(preview.activeSelf);
            StandIn.Step(2);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataPath, "Shot.png")));
            Assert.True(preview.activeSelf);

            // A save that fails (the folder is deleted while the game runs) still shows them again.
            string shots = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DataPath, "shots")).FullName;
            // The folder is set and then deleted, so this save fails, but the hidden object is
            // still shown again.
            Zenrovan.Utility.ScreenShotManager.workingFolderURL = shots;
            System.IO.Directory.Delete(shots);
            Zenrovan.Utility.ScreenShotManager.Instance.TakeScreenShot("Lost");
            StandIn.Step(2);
            Assert.True(preview.activeSelf);
        }

        [Fact]
        public void LockedPortalsWobbleAndAClickNudgesThem()
        {
            // Wheel4, locked, stays enabled with its effects off. Open Wheel2 is disabled, with
            // its first vine active and Open.
            OpenHub(20);
            ChapterWheelController locked = Wheel(4);
            Assert.True(locked.enabled);
            Assert.False(locked.chapterEffectParent.activeSelf);
            Assert.False(Wheel(2).enabled);
            Animator vines = Wheel(2).hubPortalController.portalVineAnimators[0];
            Assert.True(vines.gameObject.activeSelf && vines.GetBool("Open"));
            // Within 120 steps the locked portal has moved, staying within 10 units of x 120.
            Vector3 start = locked.portal.position;
            StandIn.Step(120);
            Assert.NotEqual(start, locked.portal.position);
            Assert.InRange(Mathf.Abs(locked.portal.position.x - 120f), 0f, 10f);
            // Clicking the portal's ClickHandler gives the wheel a non-zero private offset. After
            // 60 * 31 = 1860 more steps the offset is back to zero.
            Click(locked.hubPortalController.ClickHandler);
            StandIn.Step(60);
            Assert.NotEqual(Vector2.zero, (Vector2)locked.Get("currentOffset"));
            StandIn.Step(60 * 31);
            Assert.Equal(Vector2.zero, (Vector2)locked.Get("currentOffset"));
        }

        [Fact]
        public void ASavedChapterIsKeptWithinProgressAndAFlippedCameraTurnsTheSwipeAround()
        {
            // The saved chapter 6 is beyond this progress, so the hub opens on index 1 instead.
            PlayerPrefs.SetInt(HubController.CHAPTER_PREF_KEY, 6);
            PlayerPrefs.SetInt("PrefferedOrientation", 1);
            OpenHub(16);
            Assert.Equal(1, Hub.CurrentChapter);
            // A saved orientation of 1 turns the hub camera to 180 degrees and shows the Left
            // arrow.
            Assert.Equal(180f, GameObject.Find("Hub/Main Camera").transform.localEulerAngles.z, 1);
            Assert.True(GameObject.Find("Canvas/Left").activeSelf);
            // With the camera flipped, the same leftward swipe goes back one chapter, from 1 to 0,
            // and hides Left. A second swipe at 0 stays at 0.
            Drag(0.5f, 0.3f);
            Assert.Equal(0, Hub.CurrentChapter);
            StandIn.Step(60);
            Assert.Equal("C1", GameObject.Find("Canvas/Chapter").GetComponent<Text>().text);
            Assert.False(GameObject.Find("Canvas").transform.Find("Left").gameObject.activeSelf);
            Drag(0.5f, 0.3f);
            Assert.Equal(0, Hub.CurrentChapter);
        }

        [Fact]
        public void ALockedStoneUnderTheStickNudgesItsPortalInsteadOfOpening()
        {
            OpenHub(20);
            StandIn.Step(180);
            // After stick input on stones 8 and 1, the highlight is on stone 8, which is locked.
            Stone(2, 8).OnLeftStick(new Vector2(-1f, 1f));
            Stone(2, 1).OnLeftStick(new Vector2(-1f, 1f));
            Assert.True(Stone(2, 8).highlight.activeSelf);
            Assert.False(Stone(2, 1).highlight.activeSelf);
            // Selecting the locked stone returns false and stamps the wheel's clickTime with the
            // current time. The scene stays Hub.
            Assert.False(Stone(2, 8).SelectButton());
            Assert.Equal(Time.time, (float)Wheel(2).Get("clickTime"));
            StandIn.Step(60);
            Assert.Equal("Hub", Active);

            HubPortalController portal = Wheel(4).hubPortalController;
            // Opening a portal shows its open particle and hides the small effects and the click
            // handler. Closing shows all three again.
            portal.OnPortalOpen();
            Assert.Equal((true, false, false), (portal.PortalOpenParticle.activeSelf, portal.PortalSmallEffects.activeSelf, portal.ClickHandler.activeSelf));
            portal.OnPortalClose();
            Assert.Equal((true, true, true), (portal.PortalCloseParticle.activeSelf, portal.PortalSmallEffects.activeSelf, portal.ClickHandler.activeSelf));
        }

        [Fact]
        public void ShownStonesBobAndAShakeSettlesBack()
        {
            OpenHub(20);
            // After 120 steps a shown stone's parent moves on y within 20 more steps.
            StandIn.Step(120);
            Transform stone = Stone(2, 1).transform.parent;
            float y = stone.localPosition.y;
            StandIn.Step(20);
            Assert.NotEqual(y, stone.localPosition.y);
            float x = stone.localPosition.x;
            // Shake moves the parent's x within 10 steps, and 30 steps later it is back at the
            // exact starting x.
            Stone(2, 1).Shake();
            Assert.True(StandIn.StepUntil(() => stone.localPosition.x != x, 10));
            StandIn.Step(30);
            Assert.Equal(x, stone.localPosition.x);
        }

        [Fact]
        public void ChapterEndPansIntoAPaidNextChapterAndEntersItsFirstLevel()
        {
            // With PurchasedLevel 32 saved, chapter 3 counts as paid.
            Save.SetInt("PurchasedLevel", 32);
            FinishChapterAndReturn(2);
            StandIn.Step(2);
            // GoToNextLevel pans to index 2 at once. The scene stays Hub for 100 steps and then
            // loads C3Level1 within 120 more.
            Assert.True(Object.FindObjectOfType<HubNextLevel>().GoToNextLevel());
            Assert.Equal(2, Hub.CurrentChapter);
            StandIn.Step(100);
            Assert.Equal("Hub", Active);
            Assert.True(StandIn.StepUntil(() => Active == "C3Level1", 120));
        }

        [Fact]
        public void ChapterThreeEndAsksForARatingAndDoesNotContinueIntoAnUnpaidFourth()
        {
            // With the same purchase, chapter 4 is still unpaid, so GoToNextLevel refuses after
            // chapter 3's end.
            Save.SetInt("PurchasedLevel", 32);
            FinishChapterAndReturn(3);
            StandIn.Step(2);
            Assert.False(Object.FindObjectOfType<HubNextLevel>().GoToNextLevel());
            Assert.Equal(2, Hub.CurrentChapter);
            // The rating prompt appears within 600 steps and records AppRatedEnd3 as 1. By then
            // the hub has panned to index 3 anyway.
            Assert.True(StandIn.StepUntil(() => PlayerPrefs.GetInt("AppRatedEnd3") == 1, 600));
            Assert.True(GameObject.Find("UICanvas/RateAppUI").activeInHierarchy);
            Assert.Equal(3, Hub.CurrentChapter);
        }

        [Fact]
        public void CreditsSkipOnNextLeaveOnExitAndIgnoreTheControllerWhileItsButtonsAreHidden()
        {
            LevelUnlocker.SetUnlockedLevel(20);
            Load("Credits");
            // At 70 steps the credits' buttons are hidden, so the controller's next and exit calls
            // change nothing, even after 61 more steps.
            StandIn.Step(70);
            CreditsUIController credits = Object.FindObjectOfType<CreditsUIController>();
            credits.NextScreenFromController();
            credits.ExitCreditsFromController();
            StandIn.Step(61);
            Assert.Equal("Credits", Active);
            Assert.NotNull(GameObject.Find("Canvas/Page1"));
            // Clicking the on-screen buttons works: Next swaps Page1 for Page2 within 61 steps,
            // and Exit loads Hub after one step.
            Click(GameObject.Find("Canvas/Next"));
            StandIn.Step(61);
            Assert.Null(GameObject.Find("Canvas/Page1"));
            Assert.NotNull(GameObject.Find("Canvas/Page2"));
            Click(GameObject.Find("Canvas/Exit"));
            StandIn.Step();
            Assert.Equal("Hub", Active);
        }

        [Fact]
        public void MenuButtonsSlideOutAndReportIt()
        {
            Load("MainMenu");
            GameObject options = GameObject.Find("Canvas/Buttons/Options");
            LevelUIAnimation slide = options.GetComponent<LevelUIAnimation>();
            int exited = 0;
            ((UnityEngine.Events.UnityEvent)slide.Get("onExitTweenComplete")).AddListener(() => exited++);
            // After 90 steps Options has finished sliding in, so its x is its home position.
            StandIn.Step(90);
            float home = options.transform.localPosition.x;
            // StartExit moves the button by its distance to the right of home within 90 steps, and
            // the exit event fires once.
            slide.StartExit();
            StandIn.Step(90);
            Assert.Equal(home + slide.distance, options.transform.localPosition.x, 3);
            Assert.Equal(1, exited);
        }
    }
}
