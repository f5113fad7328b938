/*
 * Checks how gamepad actions, touches, pointer events and script-set axes reach the game: the hint
 * card, the store, the in-game menu, block handling, hub chapters, tutorials and a set of small
 * input components. Gamepad actions are set on player 0 and released by Press, and touches and the
 * mouse position are fed through Input.SetTouches and SetMousePosition. Results are read from
 * animators, EventSystem.current's selection and CrossPlatformInputManager. Level tests wait 70
 * steps after loading because the cursor ignores the gamepad for the level's first second. Private
 * fields are reached by name through reflection or the Get and Set helpers.
 */
using System;
using System.Reflection;
using Host;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Zenrovan.UI;
using Zenrovan.UserInput;

namespace Game.Tests
{
    /// <summary>Gamepad, touch and pointer input (08.1-08.24) as the levels hold them.</summary>
    public class InputTests : EngineTest
    {
        public InputTests()
        {
            // Virtual buttons and axes are static, so clearing them keeps a touch or gesture from
            // an earlier test from still holding Fire1 or an axis.
            CrossPlatformInputManager.Clear();
        }

        /// <summary>The controller mode the cursor keeps across scenes (as after the first scene of a run).</summary>
        private static void RememberController(bool used)
        {
            // With isFirstTime cleared, the next level takes wasUsingController as the remembered
            // mode instead of starting fresh. Passing true brings up the controller-only prompt
            // and cursor in the tests that use it.
            typeof(CursorController).GetField("isFirstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(CursorController).GetField("wasUsingController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, used);
        }

        private static Player Pad { get { return ReInput.players.GetPlayer(0); } }

        /// <summary>Presses a gamepad action for one frame and releases it.</summary>
        private static void Press(string action)
        {
            // The action is held for two steps and then released with one more step, so two
            // presses in a row are read as separate presses rather than one long hold.
            Pad.SetAction(action, 1f);
            StandIn.Step(2);
            Pad.SetAction(action, 0f);
            StandIn.Step();
        }

        private static void LoadLevel()
        {
            Load("C1Level1");
            StandIn.Step(70); // the cursor ignores the gamepad for the level's first second
        }

        /// <summary>
        /// The hint card's Confirm float reads 1 when open, -1 when closed and 0 if it was never
        /// touched.
        /// </summary>
        private static Animator Card { get { return HintsManager.Instance.GetComponent<Animator>(); } }

        [Fact]
        public void SelectOnTheGamepadTogglesTheHintCard()
        {
            LoadLevel();
            // Select opens the card, selects the HintsManager object and leaves UsingController
            // false. B closes it again.
            Press("Select");
            Assert.Equal(1f, Card.GetFloat("Confirm"));
            Assert.Same(HintsManager.Instance.gameObject, EventSystem.current.currentSelectedGameObject);
            Assert.False(CursorController.UsingController);

            Press("ButtonB");
            Assert.Equal(-1f, Card.GetFloat("Confirm"));

            // The inventory is reached through the display builder's private field and emptied.
            LoadLevel();
            ((Zenrovan.Collections.InventorySystem.Inventory)UnityEngine.Object.FindObjectOfType<Zenrovan.Collections.InventorySystem.SamsaraInventoryDisplayBuilder>().Get("inventory")).Empty();
            StandIn.Step(); // no tin is left
            // Two Selects open and then close the card, leaving nothing selected. A third Select
            // selects the card again, and B closes it and clears the selection.
            Press("Select");
            Press("Select");
            Assert.Equal(-1f, Card.GetFloat("Confirm"));
            Assert.Null(EventSystem.current.currentSelectedGameObject);
            Press("Select");
            Assert.Same(HintsManager.Instance.gameObject, EventSystem.current.currentSelectedGameObject);
            Press("ButtonB");
            Assert.Equal(-1f, Card.GetFloat("Confirm"));
            Assert.Null(EventSystem.current.currentSelectedGameObject);
        }

        [Fact]
        public void TheGamepadIsIgnoredWhileTheLevelLoads()
        {
            Load("C1Level1");
            // A Select straight after loading, before the 70 steps, leaves Confirm at 0.
            Press("Select");
            Assert.Equal(0f, Card.GetFloat("Confirm"));
        }

        [Fact]
        public void InTheStoreTheGamepadMovesAndTheBackKeyLeaves()
        {
            LoadLevel();
            IAPUIController store = UnityEngine.Object.FindObjectOfType<IAPUIController>();
            store.ShowHintsMenu(null);
            StandIn.Step();
            // The store's buttons are collected in child order, so buttons[0] is the first one
            // under Buttons.
            GameObject[] buttons = Array.ConvertAll(GameObject.Find("UICanvas/IAP/HintsMenu/Buttons").GetComponentsInChildren<IAPStoreButton>(), b => b.gameObject);
            EventSystem.current.SetSelectedGameObject(buttons[0]);
            // Left from the first button lands on buttons[3].
            Pad.SetAction("Left", 1f);
            StandIn.Step(2);
            Pad.SetAction("Left", 0f);
            Assert.Same(buttons[3], EventSystem.current.currentSelectedGameObject);

            // While the store is open, Select does not reach the hint card. After CloseMenu the
            // same press opens it.
            Press("Select");
            Assert.Equal(0f, Card.GetFloat("Confirm"));
            store.CloseMenu();
            Press("Select");
            Assert.Equal(1f, Card.GetFloat("Confirm"));
        }

        /// <summary>In a level without a tutorial, button A selects the first tin and A again takes its block.</summary>
        private static Zenrovan.BlockController TakeABlock()
        {
            Load("C1Level2");
            StandIn.Step(70);
            // The first A selects the first tin and the second takes its block. Assert.Single
            // fails unless exactly one block exists.
            Press("ButtonA");
            Press("ButtonA");
            return Assert.Single(Zenrovan.BlockController.AllBlockControllers);
        }

        [Fact]
        public void TheGamepadTakesATinAndTurnsItsBlockExceptEarlyInThePrologue()
        {
            Zenrovan.BlockController block = TakeABlock();
            // One RightTrigger leaves the block at 270 degrees after it turns. At tutorial step
            // Prologue1_3 a second press leaves it there.
            Press("RightTrigger");
            StandIn.Step(30);
            Assert.Equal(270f, block.transform.eulerAngles.z, 1);
            GameScenes.Tutorials.SetTutorialStep(TutorialData.TutorialStepName.Prologue1_3);
            Press("RightTrigger");
            StandIn.Step(30);
            Assert.Equal(270f, block.transform.eulerAngles.z, 1);
        }

        [Fact]
        public void TheDPadMovesFromBlockToBlockAndFromATinOntoTheNearestBlock()
        {
            Load("C2Level3");
            StandIn.Step(70);
            // One block is placed on each side before the D-pad is used.
            Zenrovan.BlockController left = Place(0, -3f, 1.13f), right = Place(0, 3f, 1.13f);
            // The first Left selects the left block and the second moves onto a tin button. The
            // third goes from that tin to the right block. The ten steps between presses let each
            // move finish.
            Press("Left");
            Assert.Same(left.gameObject, EventSystem.current.currentSelectedGameObject);
            StandIn.Step(10);
            Press("Left");
            Assert.NotNull(EventSystem.current.currentSelectedGameObject.GetComponent<BlockButtonController>());
            StandIn.Step(10);
            Press("Left");
            Assert.Same(right.gameObject, EventSystem.current.currentSelectedGameObject);
        }

        [Fact]
        public void OpeningTheMenuFromTheGamepadPutsTheHeldBlockDown()
        {
            Zenrovan.BlockController block = TakeABlock();
            // Start puts the held block down and opens the in-game menu.
            Assert.True(block.IsSelected);
            Press("Start");
            Assert.False(block.IsSelected);
            Assert.True(GameObject.Find("InGameMenu").GetComponent<Animator>().GetBool("Enter"));
        }

        [Fact]
        public void InTheMenuTheDPadMovesBetweenItsButtonsAndAPressesOne()
        {
            Load("C1Level2");
            StandIn.Step(70);
            // The menu opens with Resume selected. Up reaches MenuButton and two Downs, six steps
            // apart, reach Hub, where A loads the hub.
            Press("Start");
            Assert.Same(GameObject.Find("InGameMenu/Resume"), EventSystem.current.currentSelectedGameObject);
            Press("Up");
            Assert.Same(GameObject.Find("InGameMenu/MenuButton"), EventSystem.current.currentSelectedGameObject);
            StandIn.Step(6);
            Press("Down");
            StandIn.Step(6);
            Press("Down");
            Assert.Same(GameObject.Find("InGameMenu/Hub"), EventSystem.current.currentSelectedGameObject);
            Press("ButtonA");
            Assert.True(StandIn.StepUntil(() => SceneManager.GetActiveScene().name == "Hub", 120));
        }

        [Fact]
        public void TheMessageBoxClosesOnButtonA()
        {
            LoadLevel();
            // ShowHintsPurchased brings up the message box that button A closes.
            UnityEngine.Object.FindObjectOfType<IAPUIController>().ShowHintsPurchased(1);
            Press("ButtonA");
            Assert.False(GameObject.Find("UICanvas").transform.Find("IAP/MessageBox").gameObject.activeSelf);
        }

        [Fact]
        public void TheJoystickTutorialFollowsTheStepsWithAController()
        {
            LoadLevel();
            GameObject overlay = GameObject.Find("UICanvas").transform.Find("JoystickTutorial").gameObject;
            Animator animator = overlay.GetComponent<Animator>();
            // With a controller, step 5 shows the overlay with id 2. Step 20 sets id 3 and anchors
            // it at (0.25, 0.4), and Default hides it.
            CursorController.UsingController = true;
            GameScenes.Tutorials.SetTutorialStep(5);
            Assert.True(overlay.activeSelf);
            Assert.Equal(2, animator.GetInteger("id"));
            GameScenes.Tutorials.SetTutorialStep(20);
            Assert.Equal(3, animator.GetInteger("id"));
            Assert.Equal(new Vector2(0.25f, 0.4f), ((RectTransform)overlay.transform).anchorMin);
            GameScenes.Tutorials.SetTutorialStep(TutorialData.TutorialStepName.Default);
            Assert.False(overlay.activeSelf);

            // Without a controller, a tutorial step leaves the overlay hidden.
            CursorController.UsingController = false;
            GameScenes.Tutorials.SetTutorialStep(1);
            Assert.False(overlay.activeSelf);
        }

        private static Touch Touch(int finger, Vector2 position, TouchPhase phase)
        {
            // Builds a touch with only finger id, position and phase set; every other field keeps
            // its default.
            return new Touch { fingerId = finger, position = position, phase = phase };
        }

        [Fact]
        public void ATouchMovesTheVirtualMouseAndPressesFire()
        {
            LoadLevel();
            // A touch that begins at (100, 200) moves the virtual mouse there and holds Fire1, and
            // it is the only touch TouchInput reports. Ending it releases Fire1.
            Input.SetTouches(Touch(0, new Vector2(100, 200), TouchPhase.Began));
            StandIn.Step();
            Assert.Equal(new Vector3(100, 200, 0), CrossPlatformInputManager.mousePosition);
            Assert.True(CrossPlatformInputManager.GetButton("Fire1"));
            Assert.Single(TouchInput.GetTouches());

            Input.SetTouches(Touch(0, new Vector2(100, 200), TouchPhase.Ended));
            StandIn.Step();
            Assert.False(CrossPlatformInputManager.GetButton("Fire1"));
            Assert.Equal(Vector2.zero, TouchInput.GetTouches()[0].adjustedDeltaPosition); // a touch of no delta time
        }

        [Fact]
        public void TwoFingerGesturesSetTheirAxesAndClearThemWhenTheyEnd()
        {
            LoadLevel();
            TouchInput touch = TouchInput.Instance;
            // The rotation and pinch checks are switched on through their private flags before any
            // touches are sent.
            touch.Set("checkRotationGesture", true).Set("checkPinchGesture", true);
            Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            float radius = Screen.width * 0.3f;
            // The two fingers sit opposite each other on a circle of 0.3 screen widths around the
            // centre. Going 170, 178 and 186 degrees turns them 8 degrees per step, and the
            // Horizontal axis reads between 7 and 9 in magnitude.
            foreach (float degrees in new[] { 170f, 178f, 186f })
            {
                Vector2 offset = new Vector2(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad)) * radius;
                TouchPhase phase = degrees == 170f ? TouchPhase.Began : TouchPhase.Moved;
                Input.SetTouches(Touch(0, centre - offset, phase), Touch(1, centre + offset, phase));
                StandIn.Step();
            }
            Assert.InRange(Mathf.Abs(CrossPlatformInputManager.GetAxis("Horizontal")), 7f, 9f);

            // Lifting to a single finger clears the rotation axis and the pinch axis.
            Input.SetTouches(Touch(0, centre, TouchPhase.Ended));
            StandIn.Step();
            Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Horizontal"));
            Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Mouse ScrollWheel"));
            Assert.False(CrossPlatformInputManager.GetButton("Fire1")); // the lifted finger's button
        }

        [Fact]
        public void TwoFingersMovingTogetherPanUntilTheyLift()
        {
            LoadLevel();
            TouchInput.Instance.Set("checkPanGesture", true);
            // Both fingers move by the same step, the second with one extra pixel on each axis,
            // which still counts as moving together. Vertical reads step.y divided by the screen
            // width, so 20 on a screen 1000 wide reads 0.02.
            foreach (Vector2 step in new[] { new Vector2(0, 20), new Vector2(0, -20) })
            {
                Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), deltaPosition = step, phase = TouchPhase.Moved },
                    new Touch { fingerId = 1, position = new Vector2(300, 100), deltaPosition = step + Vector2.one, phase = TouchPhase.Moved });
                StandIn.Step();
                Assert.Equal(step.y / Screen.width, CrossPlatformInputManager.GetAxis("Vertical"));
            }
            // Lifting one finger ends the pan and Vertical returns to 0.
            Input.SetTouches(Touch(0, new Vector2(100, 120), TouchPhase.Ended));
            StandIn.Step();
            Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Vertical"));
        }

        [Fact]
        public void ThePressMarkerFollowsAnyPointer()
        {
            var marker = new GameObject("Marker", typeof(RectTransform));
            ButtonPositionDisplay display = null;
            // The display is built with its marker assigned, and the marker stays hidden until a
            // press.
            StandIn.Build(() => display = new GameObject("Button").AddComponent<ButtonPositionDisplay>().Set("positionDisplay", (RectTransform)marker.transform));
            Assert.False(marker.activeSelf);
            Input.SetMousePosition(new Vector3(30, 40, 0));
            // Pointer id -2 is the right mouse button in Unity's pointer input, so the marker goes
            // to the mouse position at (30, 40).
            display.OnPointerDown(new PointerEventData(EventSystem.current) { pointerId = -2 });
            StandIn.Step();
            Assert.Equal(new Vector3(30, 40, 0), marker.transform.position);

            // For pointer id 1 the marker follows the touch with finger id 1, at (7, 8), even
            // though it is listed second.
            Input.SetTouches(Touch(3, new Vector2(5, 6), TouchPhase.Stationary), Touch(1, new Vector2(7, 8), TouchPhase.Stationary));
            display.OnPointerDown(new PointerEventData(EventSystem.current) { pointerId = 1 });
            StandIn.Step();
            Assert.Equal(new Vector3(7, 8, 0), marker.transform.position);
        }

        [Fact]
        public void ScriptSetInputReadsUnsetNamesAsZeroAndEdgesOnceAndTiltInputReadsBack()
        {
            var input = ScriptableObject.CreateInstance<CustomInput>();
            // A name never set reads as 0 on both axes and false on all three button checks.
            Assert.Equal((0f, 0f, false, false, false), (input.GetAxis("Swipe"), input.GetAxisRaw("Swipe"), input.GetButton("Swipe"), input.GetButtonDown("Swipe"), input.GetButtonUp("Swipe")));
            // A non-zero axis also counts as a held button.
            input.SetAxis("Swipe", 0.5f);
            Assert.Equal(0.5f, input.GetAxis("Swipe"));
            Assert.True(input.GetButton("Swipe"));
            // Each step in turn expects: press edge, nothing, release edge after the axis is set
            // back to 0, nothing. Each edge is reported for one step only.
            foreach (var edges in new[] { (true, false), (false, false), (false, true), (false, false) })
            {
                if (edges.Item2) input.SetAxis("Swipe", 0);
                StandIn.Step();
                Assert.Equal(edges, (input.GetButtonDown("Swipe"), input.GetButtonUp("Swipe")));
            }

            var tilt = ScriptableObject.CreateInstance<AccelerometerInput>();
            // Without the override, XAxis follows the Horizontal axis, here 0.7.
            Input.SetAxis("Horizontal", 0.7f);
            StandIn.Step();
            Assert.Equal(0.7f, tilt.GetAxis("XAxis"));
            // With the override on, the acceleration is taken in only on the next step, so XAxis
            // still reads 0.7 before it and the raw value 0.25 after it.
            tilt.Set("accelerometerOverride", true);
            Input.SetAcceleration(new Vector3(0.5f, -0.5f, 0f));
            Assert.Equal(0.7f, tilt.GetAxis("XAxis"));
            StandIn.Step();
            Assert.Equal(0.25f, tilt.GetAxisRaw("XAxis"), 4);
            // A name the tilt input does not map throws.
            Assert.ThrowsAny<Exception>(() => tilt.GetAxis("Horizontal"));
        }

        [Fact]
        public void ADoubleTapOrAFullGroupHoldsTheirButton()
        {
            // The double tap must fall within 0.2 s, and 30 steps pass first so the first press
            // does not count as the second tap of an earlier one.
            DoubleTapButton tap = new GameObject("Tap").AddComponent<DoubleTapButton>().Set("inputName", "Jump").Set("doubleTapTime", 0.2f);
            StandIn.Step(30);
            var data = new PointerEventData(EventSystem.current);
            // The first press alone does not hold Jump. A second press one step later holds it,
            // and releasing lets it go.
            tap.OnPointerDown(data);
            StandIn.Step();
            Assert.False(CrossPlatformInputManager.GetButton("Jump"));
            tap.OnPointerDown(data);
            Assert.True(CrossPlatformInputManager.GetButton("Jump"));
            tap.OnPointerUp(data);
            Assert.False(CrossPlatformInputManager.GetButton("Jump"));

            // The group holds Fire1 only while its count reaches activateCount: one Add is not
            // enough, two hold it, and one Remove releases it.
            ButtonGroup group = new GameObject("Group").AddComponent<ButtonGroup>().Set("activateCount", 2);
            group.Add();
            Assert.False(CrossPlatformInputManager.GetButton("Fire1"));
            group.Add();
            Assert.True(CrossPlatformInputManager.GetButton("Fire1"));
            group.Remove();
            Assert.False(CrossPlatformInputManager.GetButton("Fire1"));
        }

        [Fact]
        public void TheFirstControllerUseAsksForTheLayoutAndSavesTheChoice()
        {
            RememberController(true);
            LoadLevel();
            Transform prompt = GameObject.Find("UICanvas").transform.Find("ControllerPrompt");
            // The layout prompt appears on the first controller use and records ControllerTutorial
            // as 1 straight away, before any choice is made.
            Assert.True(prompt.gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("ControllerTutorial", 0));
            // X switches the preview to the second layout. A confirms it, hides the prompt and
            // saves AlternativeControl 1 for the cursor to use.
            Press("ButtonX");
            Assert.True(prompt.Find("Layout2").gameObject.activeSelf);
            Assert.False(prompt.Find("Layout1").gameObject.activeSelf);
            Press("ButtonA");
            Assert.False(prompt.gameObject.activeSelf);
            Assert.Equal(1, Zenrovan.Singleton<GameSaveManager>.Instance.GetInt("AlternativeControl", 0));
            Assert.True(CursorController.Instance.AlternativeControl);
        }

        [Fact]
        public void TheCursorFollowsTheSelectionAndARunTurnsItOff()
        {
            RememberController(true);
            PlayerPrefs.SetInt("ControllerTutorial", 1);
            LoadLevel();
            GameObject button = GameObject.Find("UICanvas/HintsManager/HintButton");
            // The button is put at a quarter of the width and half the height, so the cursor's
            // anchor becomes (0.25, 0.5) after one step, with the highlight shown.
            button.transform.position = new Vector3(Screen.width / 4f, Screen.height / 2f, 0);
            EventSystem.current.SetSelectedGameObject(button);
            StandIn.Step();
            Assert.Equal(new Vector2(0.25f, 0.5f), ((RectTransform)CursorController.Instance.transform).anchorMin);
            Assert.True(GameObject.Find("UICanvas").transform.Find("Highlight").gameObject.activeSelf);

            // The recorded mode comes back on rewind: switching the controller off hides the
            // highlight, and OnRewind sets UsingController true again.
            CursorController.Instance.RecordControllerState();
            CursorController.UsingController = false;
            StandIn.Step();
            Assert.False(GameObject.Find("UICanvas").transform.Find("Highlight").gameObject.activeSelf);
            EventSystem.current.SetSelectedGameObject(null);
            CursorController.Instance.OnRewind();
            Assert.True(CursorController.UsingController);
        }

        [Fact]
        public void TheHubGamepadWaitsThenChangesChaptersOpensTheMenuAndEntersTheHighlightedLevel()
        {
            HubController hub = OpenHub(20);
            int chapter = hub.CurrentChapter;
            Press("RightTrigger");
            Assert.Equal(chapter, hub.CurrentChapter); // the hub's buttons are blocked for its first 3 s
            // After the block ends, RightTrigger moves to the next chapter and LeftTrigger goes
            // back, with 60 steps for each move.
            StandIn.Step(180);
            Press("RightTrigger");
            Assert.Equal(chapter + 1, hub.CurrentChapter);
            StandIn.Step(60);
            Press("LeftTrigger");
            Assert.Equal(chapter, hub.CurrentChapter);
            StandIn.Step(60);
            // A second RightShoulderPad moves the selection away from where the first one left it,
            // and LeftShoulderPad brings it back.
            Press("RightShoulderPad");
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            Press("RightShoulderPad");
            Assert.NotSame(selected, EventSystem.current.currentSelectedGameObject);
            Press("LeftShoulderPad");
            Assert.Same(selected, EventSystem.current.currentSelectedGameObject);

            Animator menu = GameObject.Find("InGameMenu").GetComponent<Animator>();
            // Start opens the in-game menu and B closes it. While the menu's ResetConfirm prompt
            // is showing, Start does not open the menu.
            Press("Start");
            Assert.True(menu.GetBool("Enter"));
            Press("ButtonB");
            Assert.False(menu.GetBool("Enter"));
            GameObject.Find("InGameMenu/Settings").transform.Find("ResetConfirm").gameObject.SetActive(true);
            Press("Start");
            Assert.False(menu.GetBool("Enter"));

            // A enters the level highlighted on the current chapter.
            Press("ButtonA");
            Assert.True(StandIn.StepUntil(() => SceneManager.GetActiveScene().name == "C2Level5", 120));
        }

        [Fact]
        public void HubButtonXOnAChapterNotYetReachedEntersNothingAndTheGamepadStillWorks()
        {
            HubController hub = OpenHub(20);
            StandIn.Step(180);
            int chapter = hub.CurrentChapter;
            // On the next chapter, which is not reached yet, X enters nothing and the scene stays
            // Hub. After going back, X enters C2Level5.
            Press("RightTrigger");
            StandIn.Step(60);
            Press("ButtonX");
            StandIn.Step(60);
            Assert.Equal("Hub", SceneManager.GetActiveScene().name);
            Press("LeftTrigger");
            Assert.Equal(chapter, hub.CurrentChapter);
            StandIn.Step(60);
            Press("ButtonX");
            Assert.True(StandIn.StepUntil(() => SceneManager.GetActiveScene().name == "C2Level5", 120));
        }

        [Fact]
        public void ButtonAEndsTheHubsRevealAndTheGamepadGoesBackToTheHub()
        {
            HubController hub = OpenHub(8, false);
            // After 200 steps the reveal is still showing.
            StandIn.Step(200);
            GameObject reveal = GameObject.Find("Canvas/HubReveal");
            Assert.True(reveal.activeSelf);
            int chapter = hub.CurrentChapter;
            Press("RightTrigger");
            Assert.Equal(chapter, hub.CurrentChapter); // a cut scene takes the gamepad from the hub
            // A ends the reveal and clears the first-visit flag, and the triggers then change
            // chapters again.
            Press("ButtonA");
            Assert.False(reveal.activeSelf);
            Assert.False(FirstTimeInHubController.IsFirstTimeInHub());
            Press("RightTrigger");
            Assert.Equal(chapter + 1, hub.CurrentChapter);
        }

        [Fact]
        public void TheTitleStartsOnButtonAAndAFailedSignInBringsBackTheStartButtonOfTheInputInUse()
        {
            OpenHub(20);
            // Each call builds a fresh title object with hidden play and A buttons. Its OnButtonA
            // is bound to TryStart as a persistent listener, so a gamepad A press starts it.
            Func<XboxStartController> build = () =>
            {
                XboxStartController created = null;
                StandIn.Build(() =>
                {
                    created = new GameObject("Title").AddComponent<XboxStartController>();
                    created.playButton = new GameObject("Play");
                    created.AButton = new GameObject("A");
                    created.loadingIcon = new GameObject("Loading");
                    created.playButton.SetActive(false);
                    created.AButton.SetActive(false);
                    created.OnButtonA.AddPersistentListener(created, "TryStart");
                });
                StandIn.Step();
                return created;
            };
            XboxStartController title = build();
            int starts = 0;
            title.OnStart.AddListener(() => starts++);
            // A press of A starts the title once.
            Press("ButtonA");
            Assert.Equal(1, starts);
            // The login-fail handler brings back the start button that matches the input in use:
            // the play button without a controller and the A button with one. The loading icon is
            // hidden in both cases.
            title.OnXboxLoginFail();
            Assert.True(title.playButton.activeSelf);
            Assert.False(title.AButton.activeSelf || title.loadingIcon.activeSelf);

            CursorController.UsingController = true;
            title = build();
            title.OnXboxLoginFail();
            Assert.True(title.AButton.activeSelf);
            Assert.False(title.playButton.activeSelf || title.loadingIcon.activeSelf);
        }

        [Fact]
        public void APointerTriggerFiresOnceOnEnterWhileATouchHolds()
        {
            LoadLevel();
            var filter = ScriptableObject.CreateInstance<PointerFilter>();
            int fired = 0;
            // The filter is a fresh default instance, and the trigger checks pointer entry only.
            PointerEventTrigger trigger = new GameObject("Trigger").AddComponent<PointerEventTrigger>()
                .Set("checkPointerEnter", true).Set("filters", new[] { filter }).Set("onEvent", new UnityEngine.Events.UnityEvent());
            trigger.onEvent.AddListener(() => fired++);
            var data = new PointerEventData(EventSystem.current);
            // An entry with no touch held does not fire.
            trigger.OnPointerEnter(data);
            Assert.Equal(0, fired);

            // While a touch is held, two entries fire only once. PointerUp resets the trigger, so
            // the next entry fires again.
            Input.SetTouches(Touch(0, new Vector2(10, 10), TouchPhase.Began));
            StandIn.Step();
            trigger.OnPointerEnter(data);
            trigger.OnPointerEnter(data);
            Assert.Equal(1, fired);
            trigger.OnPointerUp(data);
            trigger.OnPointerEnter(data);
            Assert.Equal(2, fired);
        }

        [Fact]
        public void CanvasesOfAGroupMergeIntoTheMaster()
        {
            // A new group key for each run keeps these canvases from merging with groups made by
            // other tests.
            string group = Guid.NewGuid().ToString("N");
            Func<string, bool, GameObject> canvas = (name, master) =>
            {
                var holder = new GameObject(name, typeof(RectTransform));
                new GameObject(name + "Layer", typeof(RectTransform)).transform.SetParent(holder.transform, false);
                holder.AddComponent<CanvasMerger>().Set("groupKey", group).Set("isMaster", master);
                return holder;
            };
            // With no master, the first canvas of the group takes the second's layer and the
            // second is destroyed. The comparison with null uses Unity's equality for destroyed
            // objects.
            GameObject first = canvas("A", false), second = canvas("B", false);
            StandIn.Step();
            Assert.Equal(2, first.transform.childCount);
            Assert.True(second == null);

            // When a master joins, it takes every layer and the former holder is destroyed. The
            // master's own layer comes first in Children, followed by A and B in the order they
            // were made.
            GameObject master = canvas("M", true);
            StandIn.Step();
            Assert.True(first == null);
            Assert.Equal(new[] { "MLayer", "ALayer", "BLayer" }, master.GetComponent<CanvasMerger>().Children.ConvertAll(c => c.name));
            Assert.Equal(3, master.transform.childCount);
        }

        [Fact]
        public void TestInputAnswersItsInspectorValuesByKey()
        {
            UnitTestingInput input = new GameObject("TestInput").AddComponent<UnitTestingInput>();
            // The JSON fills the component's serialized lists as an inspector would.
            JsonUtility.FromJsonOverwrite(@"{""axisInputs"": [{""key"": ""Horizontal"", ""value"": 0.5, ""changeDelay"": 1}],
                ""buttonInputs"": [{""key"": ""Fire1"", ""value"": true}, {""key"": ""Jump"", ""value"": false}]}", input);
            // A set axis reads the same through GetAxis and GetAxisRaw.
            Assert.Equal((0.5f, 0.5f), (input.GetAxis("Horizontal"), input.GetAxisRaw("Horizontal")));
            // A true button reads as held and just pressed, and a false one reads as just
            // released.
            Assert.Equal((true, true, false), (input.GetButton("Fire1"), input.GetButtonDown("Fire1"), input.GetButtonUp("Fire1")));
            Assert.Equal((false, false, true), (input.GetButton("Jump"), input.GetButtonDown("Jump"), input.GetButtonUp("Jump")));
            // A key missing from the lists throws KeyNotFoundException rather than reading 0.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => input.GetAxis("Vertical"));
        }

        [Fact]
        public void ATapButtonClicksOnlyForAPressShorterThanATap()
        {
            TapButton button = new GameObject("Tap", typeof(RectTransform)).AddComponent<TapButton>();
            int clicks = 0;
            button.onClick.AddListener(() => clicks++);
            var data = new PointerEventData(EventSystem.current);
            // A click eight steps after the press counts.
            ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerDownHandler);
            StandIn.Step(8);
            ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerClickHandler);
            Assert.Equal(1, clicks);

            // A click ten steps after the press is too late, and a press given plain BaseEventData
            // starts no tap, so neither adds a click.
            button.PointerDown(data);
            StandIn.Step(10);
            button.PointerClick(data);
            Assert.Equal(1, clicks);
            button.PointerDown(new BaseEventData(EventSystem.current));
            button.PointerClick(data);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void ATextExtensionShowsTheNumberItIsGiven()
        {
            TextExtension label = new GameObject("Count", typeof(RectTransform)).AddComponent<TextExtension>();
            // Whole numbers and floats are both written as their plain text, for example 12 and
            // 2.5.
            label.SetIntValue(12);
            Assert.Equal("12", label.text);
            label.SetFloatValue(2.5f);
            Assert.Equal("2.5", label.text);
        }
    }
}
