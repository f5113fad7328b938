/*
 * Builds the game's menu scenes in code: the hub with its nine chapter wheels, the main menu with
 * settings, the credits and a level's in-game menu. CreateMenuAssets fills the shared static
 * assets (mixer, swipe input, analytics, global events, audio), and every builder reads them, so
 * it has to run first. MenuBuilder picks the hub or credits builder by scene name. Child, Clicks
 * and AddCalls create objects and wire persistent UnityEvent listeners. In the hub, HubInput and
 * SwipeAxis link the rig's movement, the HubController and the swipe panel, and the level stones
 * from every wheel are collected into one list for HubNextLevel.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenrovan;
using Zenrovan.AnalyticData;
using Zenrovan.Audio;
using Zenrovan.Control;
using Zenrovan.Control.Movement;
using Zenrovan.Events;
using Zenrovan.UserInput;

namespace Host
{
    /// <summary>
    /// The hub (chapter wheels of level stones, swipe, portals, story cut scenes, the store it opens),
    /// the main menu with its settings, the credits, the in-game menu of the levels and the analytics assets.
    /// </summary>
    public static partial class GameScenes
    {
        /// <summary>
        /// A single mixer instance built in code; the settings toggles and the in-game menu are all
        /// handed this same object.
        /// </summary>
        public static AudioMixer Mixer { get; private set; }
        public static CustomInput HubInput { get; private set; }
        public static AnalyticsManager FullGameUnlock { get; private set; }
        /// <summary>
        /// Both are shared by every level stone in every wheel, and each reports through
        /// FullGameUnlock.
        /// </summary>
        private static CustomAnalytics unlockFromHub, unlockFromEnd;
        public static GlobalEvent Rotate { get; private set; }
        private static GlobalEvent changeChapter, blockButtons, unblockButtons;
        private static AudioClip blankClip;
        private static AudioCollection dissolve;
        /// <summary>
        /// The audio setting given to every AudioPlayer made by Player and to the dissolve
        /// collection.
        /// </summary>
        private static AudioSetting effects;

        /// <summary>The swipe axis the hub's controls write and the hub reads.</summary>
        public const string SwipeAxis = "HubSwipe";
        /// <summary>The credits' theme scenes, loaded under the pages in turn.</summary>
        public static readonly string[] CreditThemes = { "C1Level1", "C2Level1", "C3Level1", "C4Level1", "C5Level1", "C6Level1", "C7Level1" };

        /// <summary>
        /// The order inside matters: FullGameUnlock exists before the two CustomAnalytics that list
        /// it, and effects and blankClip exist before dissolve takes them. If a builder ran before
        /// this method, it would read these static fields while they are still null.
        /// </summary>
        private static void CreateMenuAssets()
        {
            Mixer = new AudioMixer { name = "Master" };
            // BuildSettings's toggles drive MusicVolume and EffectsVolume by these exact names, so
            // renaming one here breaks its toggle.
            foreach (string parameter in new[] { "MasterVolume", "MusicVolume", "EffectsVolume" }) Mixer.Expose(parameter);
            HubInput = Asset<CustomInput>("HubSwipeInput");
            FullGameUnlock = Asset<AnalyticsManager>("FullGameUnlock").Set("sceneControls", SceneControls).Set("addSceneName", true);
            unlockFromHub = Asset<CustomAnalytics>("FullGameUnlockFromHub").Set("analyticsManagers", new[] { FullGameUnlock });
            unlockFromEnd = Asset<CustomAnalytics>("FullGameUnlockFromEnd").Set("analyticsManagers", new[] { FullGameUnlock });
            changeChapter = Asset<GlobalEvent>("ChangeChapter");
            Rotate = Asset<GlobalEvent>("Rotate");
            blockButtons = Asset<GlobalEvent>("BlockButtons");
            unblockButtons = Asset<GlobalEvent>("UnblockButtons");
            effects = Asset<AudioSetting>("Effects");
            // A one-second mono clip: 44100 samples at 44100 Hz, not streamed. It serves as the
            // dissolve audio, the wheel click, the chapter-complete sound and the credits music.
            blankClip = AudioClip.Create("Blank", 44100, 1, 44100, false);
            dissolve = Asset<AudioCollection>("Dissolve").Set("audios", new[] { blankClip }).Set("setting", effects);
        }

        /// <summary>The builder of a menu scene after the opener: the hub or the credits.</summary>
        private static Action MenuBuilder(string sceneName)
        {
            // Any name other than "Hub", including null or empty, yields the credits builder. The
            // cast gives the conditional a delegate type, since two bare method groups have none.
            return sceneName == "Hub" ? BuildHub : (Action)BuildCredits;
        }

        private static GameObject Child(string name, GameObject parent, bool active = true)
        {
            var child = new GameObject(name);
            // With worldPositionStays false, the local transform is kept, so positions set later
            // are relative to the parent. A null parent leaves the object at the scene root.
            if (parent != null) child.transform.SetParent(parent.transform, false);
            // Objects created inactive (cut scenes, locks, prompts) stay hidden until a listener
            // calls SetActive(true).
            child.SetActive(active);
            return child;
        }

        private static AudioPlayer Player(GameObject target) { return target.AddComponent<AudioPlayer>().Set("setting", effects); }

        private static Button Clicks(GameObject target, params (UnityEngine.Object target, string method, object argument)[] calls)
        {
            Button button = target.AddComponent<Button>();
            // The returned Button lets callers chain transform changes, as the in-game menu does.
            AddCalls(button.onClick, calls);
            return button;
        }

        private static void AddCalls(UnityEngine.Events.UnityEventBase unityEvent, params (UnityEngine.Object target, string method, object argument)[] calls)
        {
            foreach (var call in calls)
            {
                // A null argument registers a parameterless listener, and anything else registers
                // a one-argument listener. So (prompt, "SetActive", false) becomes a bool call,
                // but null can never be passed as an argument.
                if (call.argument == null) unityEvent.AddPersistentListener(call.target, call.method);
                else unityEvent.AddPersistentListener(call.target, call.method, call.argument);
            }
        }

        /// <summary>
        /// The hub: the hub rig moved between nine chapter screens (its camera turned as the player prefers), its swipe panel, a wheel per chapter with its
        /// portal and eight level stones loading their level, the controller "continue", the story cut scenes (button A ends them),
        /// the rate-the-app prompt and the store the unpaid stones open.
        /// </summary>
        private static void BuildHub()
        {
            // Without an EventSystem, clicks on the canvas buttons would not reach them.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var rig = new GameObject("Hub");
            // The empty movementControls array leaves HubInput as the rig's only input here.
            rig.AddComponent<TransformExactMovement>().Set("inputObject", HubInput).Set("movementControls", new ControlInput[0]).Set("lerpMultiplier", 5f);
            var screens = new GameObject[9];
            // Screens stand 40 units apart on x at the scene root: Screen1 at 0, Screen5 at 160,
            // Screen9 at 320.
            for (int i = 0; i < 9; i++) (screens[i] = new GameObject("Screen" + (i + 1))).transform.position = new Vector3(40f * i, 0f, 0f);
            HubController hub = rig.AddComponent<HubController>();
            // The controller reads the same input object and axis name that the swipe panel is
            // given below, which is how a swipe reaches the rig.
            hub.inputObject = HubInput;
            hub.swipeAxis = SwipeAxis;
            hub.screens = screens;
            hub.OnSwipe = new UnityEngine.Events.UnityEvent();
            GameObject camera = Child("Main Camera", rig);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraZoomWithAspect>();
            // The camera turns on the Rotate global event, the same one the main menu's
            // orientation toggle invokes.
            camera.AddComponent<CameraRotation>().rotateEvent = new EventHandlerBasic { eventKey = Rotate };

            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            GameObject panel = Child("SwipePanel", canvas);
            HubSwipeControls swipe = panel.AddComponent<HubSwipeControls>();
            swipe.axis = SwipeAxis;
            swipe.input = HubInput;
            swipe.hubController = hub;
            swipe.characterCamera = camera.GetComponent<Camera>();
            swipe.leftTrigger = Child("Left", canvas);
            swipe.rightTrigger = Child("Right", canvas);
            swipe.onChangeChapter = changeChapter;
            swipe.Set("fadeAnimator", Child("Fade", canvas).AddComponent<Animator>()).Set("chapterDebugText", Child("Chapter", canvas).AddComponent<Text>());

            var wheels = new ChapterWheelController[9];
            var stones = new List<ButtonLoader>();
            // Chapter c uses screens[c-1] and fills wheels[c-1]. Stones append in chapter order,
            // giving 72 entries; chapter 3, level 5 sits at index (3-1)*8+(5-1)=20.
            for (int c = 1; c <= 9; c++) wheels[c - 1] = BuildWheel(c, screens[c - 1], hub, swipe, stones);
            swipe.Set("wheelControllers", wheels);

            HubNextLevel next = new GameObject("HubNextLevel").AddComponent<HubNextLevel>();
            // HubNextLevel gets all 72 stones from the nine wheels.
            next.levelButtons = stones.ToArray();
            next.hubController = hub;
            next.hubSwipeControls = swipe;

            HubCutsceneUIController cutscenes = Child("Cutscenes", canvas).AddComponent<HubCutsceneUIController>();
            // The reveal starts hidden and is deactivated again by its own end calls.
            cutscenes.hubRevealCutscene = Child("HubReveal", canvas, false);
            FirstTimeInHubController firstVisit = cutscenes.hubRevealCutscene.AddComponent<FirstTimeInHubController>();
            // CompleteFirstTimeInHub is listed before SetActive(false), so it runs while the cut
            // scene is still active.
            EndedByDoneOrButtonA(cutscenes.hubRevealCutscene, (firstVisit, "CompleteFirstTimeInHub", null), (cutscenes.hubRevealCutscene, "SetActive", false));
            cutscenes.zeeSplitCutscene = Child("ZeeSplit", canvas, false);
            EndedByDoneOrButtonA(cutscenes.zeeSplitCutscene, (cutscenes.zeeSplitCutscene, "SetActive", false));
            BuildPlain("Hub");
        }

        /// <summary>A cut scene whose Done button and gamepad button A make the same calls.</summary>
        private static void EndedByDoneOrButtonA(GameObject cutscene, params (UnityEngine.Object target, string method, object argument)[] calls)
        {
            // The same call list is registered twice, on the Done button's click and on the
            // CutSceneController's OnButtonA, so both end the cut scene the same way.
            Clicks(Child("Done", cutscene), calls);
            AddCalls(cutscene.AddComponent<CutSceneController>().OnButtonA, calls);
        }

        /// <summary>A chapter's wheel: its portal (vines, effects, a click that nudges it) and its eight level stones.</summary>
        private static ChapterWheelController BuildWheel(int chapter, GameObject screen, HubController hub, HubSwipeControls swipe, List<ButtonLoader> stones)
        {
            GameObject wheelObject = Child("Wheel" + chapter, screen);
            ChapterWheelController wheel = wheelObject.AddComponent<ChapterWheelController>();
            wheel.chapterNumber = chapter;
            wheel.chapterEffectParent = Child("Effects", wheelObject);
            // The sparks sit under chapterEffectParent, so toggling that parent shows or hides
            // them.
            wheel.particleSystems = new[] { Child("Sparks", wheel.chapterEffectParent).AddComponent<ParticleSystem>() };
            wheel.environmentParticles = new[] { Child("Environment", wheelObject).AddComponent<ParticleSystem>() };
            wheel.objects = new GameObject[0];
            wheel.objectAnimators = new[] { Child("Scenery", wheelObject).AddComponent<Animator>() };
            GameObject portal = Child("Portal", wheelObject);
            wheel.portal = portal.transform;
            wheel.portalAnimator = portal.AddComponent<Animator>();
            HubPortalController portalController = wheel.hubPortalController = portal.AddComponent<HubPortalController>();
            portalController.PortalOpenParticle = Child("OpenParticle", portal);
            portalController.PortalCloseParticle = Child("CloseParticle", portal);
            portalController.PortalSmallEffects = Child("SmallEffects", portal);
            portalController.ClickHandler = Child("ClickHandler", portal);
            // A click on the portal nudges the wheel through RandomizeTargetOffset, the same call
            // a click on a locked stone makes.
            Clicks(portalController.ClickHandler, (wheel, "RandomizeTargetOffset", null));
            // The vines start inactive under the portal.
            portalController.portalVineAnimators = new[] { Child("Vines", portal, false).AddComponent<Animator>() };
            wheel.audioPlayer = Player(wheelObject);
            wheel.dissolveAudio = dissolve;
            wheel.clickAudio = blankClip;
            wheel.fogParticle = Child("Fog", wheelObject).AddComponent<ParticleSystem>();
            wheel.fogParticleColor = new Color(0.5f, 0.6f, 0.7f, 1f);

            GameObject stoneParent = Child("Stones", wheelObject);
            var buttons = new ButtonLoader[8];
            for (int n = 1; n <= 8; n++)
            {
                GameObject stone = Child("Stone" + n, stoneParent);
                // Stones sit on a circle of radius 5 at n*45 degrees, measured clockwise from the
                // top. For example, n=1 is at about (3.54, 3.54), n=2 at (5, 0), n=4 at (0, -5)
                // and n=8 at (0, 5).
                stone.transform.localPosition = new Vector3(Mathf.Sin(n * Mathf.PI / 4f) * 5f, Mathf.Cos(n * Mathf.PI / 4f) * 5f, 0f);
                GameObject buttonObject = Child("Level" + n, stone);
                Animator glow = Child("Glow", buttonObject).AddComponent<Animator>();
                buttonObject.AddComponent<Animator>();
                Player(buttonObject);
                // The ButtonLoader goes on the Level object, so its Button click below targets the
                // same object.
                ButtonLoader button = buttons[n - 1] = buttonObject.AddComponent<ButtonLoader>();
                Clicks(buttonObject, (button, "Select", null));
                button.hubController = hub;
                button.hubSwipeControls = swipe;
                button.chapterNumber = chapter;
                button.number = n;
                button.levelLoader = LevelLoader;
                button.currentGlow = glow;
                button.stone = stone.transform;
                button.selectEffect = Child("SelectEffect", buttonObject).AddComponent<ParticleSystem>();
                button.chapterCompleteAudio = blankClip;
                // The IAP lock, highlight and level lock all start hidden.
                button.iapLock = Child("IAPLock", buttonObject, false);
                button.highlight = Child("Highlight", buttonObject, false);
                button.levelLock = Child("Lock", buttonObject, false);
                button.levelLockAnimator = button.levelLock.AddComponent<Animator>();
                // Clicking a lock only nudges the wheel; it does not call Select.
                Clicks(button.levelLock, (wheel, "RandomizeTargetOffset", null));
                button.fullGameUnlockFromEnd = unlockFromEnd;
                button.fullGameUnlockFromHub = unlockFromHub;
                button.blockButtonEvent = blockButtons;
                button.unblockButtonEvent = unblockButtons;
            }
            wheel.wheelButtons = buttons;
            // Appending after the loop keeps each wheel's eight stones together and in level
            // order.
            stones.AddRange(buttons);
            return wheel;
        }

        /// <summary>The settings and their sound toggles: reset the game, show the credits, quit.</summary>
        private static SettingsUIController BuildSettings(GameObject canvas)
        {
            GameObject settings = Child("Settings", canvas);
            // Both toggles set their parameter to -80 when off.
            MixerControl music = Child("Music", settings).AddComponent<MixerControl>().Set("audioMixer", Mixer).Set("parameterName", "MusicVolume")
                .Set("isToggle", true).Set("offValue", -80f);
            // This local named effects hides the static AudioSetting field inside this method.
            // Here, effects means the MixerControl, while Player still uses the static field.
            MixerControl effects = Child("Effects", settings).AddComponent<MixerControl>().Set("audioMixer", Mixer).Set("parameterName", "EffectsVolume")
                .Set("isToggle", true).Set("offValue", -80f);
            // The confirm prompt stays hidden until Reset is clicked.
            GameObject prompt = Child("ResetConfirm", settings, false);
            SettingsUIController controller = settings.AddComponent<SettingsUIController>().Set("resetConfirmPrompt", prompt).Set("audioMixer", Mixer)
                .Set("musicMixerControl", music).Set("sfxMixerControl", effects);
            Clicks(Child("Reset", settings), (prompt, "SetActive", true));
            // ResetGame runs first, and then the prompt is hidden.
            Clicks(Child("Confirm", prompt), (controller, "ResetGame", null), (prompt, "SetActive", false));
            Clicks(Child("Credits", settings), (controller, "ShowCredits", null));
            Clicks(Child("Quit", settings), (controller, "QuitGame", null));
            return controller;
        }

        /// <summary>The first scene, the main menu: the start, then its buttons slide in (mirrored for the left-handed option); play enters the hub.</summary>
        private static void BuildMainMenu()
        {
            // The start content is built before the menu's own objects.
            BuildStart();
            BuildPlain("MainMenu");
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<UIFlip>();
            GameObject buttons = Child("Buttons", canvas);
            GameObject play = Child("Play", buttons);
            Slide(play);
            // Play calls LoadLevel on LevelLoader with the scene name "Hub".
            Clicks(play, (LevelLoader, "LoadLevel", "Hub"));
            Slide(Child("Options", buttons));
            DeviceOrientationUIFlip flip = buttons.AddComponent<DeviceOrientationUIFlip>();
            flip.flipWithDevice = true;
            // The UnityEvent is stored with Set and read back with Get, so the listener lands on
            // the very instance the component holds. Each orientation change then calls Reset on
            // the buttons' flip.
            canvas.AddComponent<DeviceOrientationDetection>().Set("onDeviceOrientationChanged", new UnityEngine.Events.UnityEvent());
            ((UnityEngine.Events.UnityEvent)canvas.GetComponent<DeviceOrientationDetection>().Get("onDeviceOrientationChanged")).AddPersistentListener(flip, "Reset");
            GameObject settings = BuildSettings(canvas).gameObject;
            GameObject orientation = Child("Orientation", settings);
            orientation.AddComponent<Toggle>();
            // Unlike the buttons' flip, this one has flipWithCamera set to false.
            orientation.AddComponent<DeviceOrientationUIFlip>().flipWithCamera = false;
            // Clicking the toggle invokes Rotate, which the CameraRotation below listens for.
            Clicks(orientation, (Rotate, "InvokeGlobal", null));

            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            CameraRotation rotation = camera.AddComponent<CameraRotation>();
            rotation.rotateEvent = new EventHandlerBasic { eventKey = Rotate };
            // Only this main menu camera is set with shouldSave true; the hub's camera leaves it
            // at its default.
            rotation.shouldSave = true;

            new GameObject("ScreenShotManager").AddComponent<Zenrovan.Utility.ScreenShotManager>();
            GameObject photo = Child("Photo", canvas);
            Zenrovan.Utility.ScreenShotCapture capture = photo.AddComponent<Zenrovan.Utility.ScreenShotCapture>()
                .Set("imageToApply", Child("Preview", photo).AddComponent<Image>()).Set("onPictureTaken", new UnityEngine.Events.UnityEvent());
            // TakePicture is called with the argument "Capture".
            Clicks(photo, (capture, "TakePicture", "Capture"));
        }

        private static void Slide(GameObject button)
        {
            // Each slide gets fresh, empty enter and exit events.
            button.AddComponent<LevelUIAnimation>().Set("onEnterTweenComplete", new UnityEngine.Events.UnityEvent()).Set("onExitTweenComplete", new UnityEngine.Events.UnityEvent());
        }

        /// <summary>The credits: pages shown over the theme scenes in turn, to music; the last page bare; then the hub.</summary>
        private static void BuildCredits()
        {
            BuildPlain("Credits");
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            // There is one page more than there are themes: seven themes give eight pages, and the
            // eighth has no theme of its own.
            var pages = new GameObject[CreditThemes.Length + 1];
            var durations = new float[pages.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i] = Child("Page" + (i + 1), canvas, false);
                // Every page gets the same duration of 3.
                durations[i] = 3f;
            }
            CreditsUIController credits = canvas.AddComponent<CreditsUIController>().Set("credits", pages).Set("themes", CreditThemes).Set("duration", durations)
                .Set("fadeAnimator", Child("Fade", canvas).AddComponent<Animator>()).Set("audioPlayer", Player(canvas))
                .Set("backgroundMusic", blankClip).Set("versionText", Child("Version", canvas).AddComponent<TextMeshProUGUI>())
                .Set("xboxButtons", Child("ControllerButtons", canvas, false)).Set("cameraTransform", camera.transform);
            // Next and Exit call NextScreen and ExitCredits on the credits controller.
            Clicks(Child("Next", canvas), (credits, "NextScreen", null));
            Clicks(Child("Exit", canvas), (credits, "ExitCredits", null));
        }

        /// <summary>
        /// A level's in-game menu: the menu button opens and closes it, resume closes it, hub goes back to the hub from the menu.
        /// The hub's menu has no hub button. The buttons stand one above the other, for the gamepad's moves between them.
        /// </summary>
        private static GameObject inGameMenu;

        /// <summary>
        /// Each call replaces inGameMenu, so the field holds only the most recently built menu.
        /// </summary>
        private static void BuildInGameMenu(bool hubButton = true)
        {
            // This avoids a second EventSystem when the scene already has one.
            if (UnityEngine.Object.FindObjectOfType<EventSystem>() == null) new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvas = inGameMenu = new GameObject("InGameMenu", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            GameObject resume = Child("ResumeText", canvas, false);
            InGameMenuUIController menu = canvas.AddComponent<InGameMenuUIController>().Set("audioMixer", Mixer)
                .Set("animator", canvas.AddComponent<Animator>()).Set("resumeText", resume);
            // The menu button is placed at y 100, resume stays at 0 and hub at -100, a vertical
            // stack for gamepad moves. Clicks returns the Button, which is why .transform can
            // follow.
            Clicks(Child("MenuButton", canvas), (menu, "ToggleMenu", null), (menu, "ShowResumeText", null)).transform.localPosition = new Vector3(0f, 100f, 0f);
            Clicks(Child("Resume", canvas), (menu, "CloseMenu", null), (menu, "ShowResumeText", null));
            // Without the hub button, the menu ends with resume, which is how the hub's own menu
            // is built.
            if (!hubButton) return;
            GameObject toHub = Child("Hub", canvas);
            toHub.transform.localPosition = new Vector3(0f, -100f, 0f);
            HubNextLevel entry = toHub.AddComponent<HubNextLevel>();
            // The three calls run in order: ReloadUnlockedLevel, then EnterHubFromMenu, then
            // loading "Hub".
            Clicks(toHub, (menu, "ReloadUnlockedLevel", null), (entry, "EnterHubFromMenu", null), (LevelLoader, "LoadLevel", "Hub"));
        }
    }
}
