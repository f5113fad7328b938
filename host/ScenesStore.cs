/*
 * For the hub and the level scenes, builds the store, the hint card, the rate prompt and the
 * notification manager, each inside a StandIn.Build callback. The helpers share two cached
 * statics: uiCanvas, which SceneCanvas creates once and every builder parents to, and
 * prefabHolder, the inactive holder of template objects. Order matters: CreateStoreAssets must run
 * before Analytic is used, and BuildStoreUI must run before BuildHints, because BuildHints looks
 * up the HintCard template that BuildStoreUI places under the holder. BuildStore calls them in
 * that order.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenrovan;
using Zenrovan.AnalyticData;
using Zenrovan.Audio;
using Zenrovan.Events;

namespace Host
{
    /// <summary>The store, hints, rate prompt and notifications (area 06) as the hub and the levels hold them.</summary>
    public static partial class GameScenes
    {
        /// <summary>
        /// Every CustomAnalytics made by Analytic points at this one manager, so it must already be
        /// set by CreateStoreAssets when the store and hints are built.
        /// </summary>
        private static AnalyticsManager analytics;
        /// <summary>The UI canvas of the scene being built (a level's is made with its block column).</summary>
        private static Transform uiCanvas, prefabHolder;

        private static void CreateStoreAssets()
        {
            // The session's metrics, cleared as each scene starts and sent with its name when the game loses focus.
            analytics = Asset<AnalyticsManager>("Analytics").Set("sceneControls", SceneControls).Set("addSceneName", true)
                .Set("clearOnSceneStart", true).Set("sendOnFocusLost", true);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a name counts as a level if it ends in "Level", or
        /// if it starts with "C" and contains "Level" anywhere. For example, "ForestLevel" matches
        /// the first test, "C2Level3" only the second, and "Hub" neither.
        /// </summary>
        private static bool IsLevel(string sceneName) { return sceneName.EndsWith("Level") || sceneName.StartsWith("C") && sceneName.Contains("Level"); }

        /// <summary>
        /// The parent is set before any component is added. Under the inactive prefab holder, the
        /// added components therefore stay asleep until the object is cloned. SetActive comes last,
        /// so even an inactive object gets all its components first.
        /// </summary>
        private static GameObject Ui(string name, Transform parent, bool active = true, params Type[] components)
        {
            var ui = new GameObject(name, typeof(RectTransform));
            ui.transform.SetParent(parent, false);
            foreach (Type type in components) ui.AddComponent(type);
            ui.SetActive(active);
            return ui;
        }

        /// <summary>
        /// Wraps the shared analytics manager in a one-element array. If CreateStoreAssets has not
        /// run, that element is null.
        /// </summary>
        private static CustomAnalytics Analytic(string name) { return Asset<CustomAnalytics>(name).Set("analyticsManagers", new[] { analytics }); }

        private static AudioPlayer UiPlayer(GameObject holder) { return holder.AddComponent<AudioPlayer>().Set("setting", Asset<AudioSetting>("UISound")); }

        /// <summary>
        /// 4410 samples, mono, at 44100 Hz: a clip of 0.1 seconds.
        /// </summary>
        private static AudioClip Clip() { return AudioClip.Create("Clip", 4410, 1, 44100, false); }

        /// <summary>
        /// A 1×1 texture sprite with its pivot at the bottom-left corner.
        /// </summary>
        private static Sprite Blank() { return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); }

        /// <summary>The canvas of the scene's UI, with the event system and main camera the UI needs.</summary>
        private static Transform SceneCanvas()
        {
            // This check comes before the cached-canvas return, so a missing LocalizationManager
            // is re-created on every call, even when the canvas already exists.
            if (UnityEngine.Object.FindObjectOfType<LocalizationManager>() == null) new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
            // Unity's == treats a destroyed canvas as null. A canvas that went away with its scene
            // is therefore built again, along with the event system and camera checks below it.
            if (uiCanvas != null) return uiCanvas;
            if (UnityEngine.Object.FindObjectOfType<EventSystem>() == null) new GameObject("EventSystem").AddComponent<EventSystem>();
            if (Camera.main == null) new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var canvas = new GameObject("UICanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            return uiCanvas = canvas.transform;
        }

        /// <summary>An inactive holder: its children are the scene's prefabs (active themselves, not awake until cloned).</summary>
        private static Transform Prefabs()
        {
            if (prefabHolder == null) prefabHolder = new GameObject("Prefabs").transform;
            // Deactivated on every call. The children keep their own active flag, so clones of
            // them come out active even though the templates never wake here.
            prefabHolder.gameObject.SetActive(false);
            return prefabHolder;
        }

        private static void BuildStore(string sceneName)
        {
            // Only the hub and levels get a store. Hints are added for levels only; the rate
            // prompt and notifications are added for the hub only.
            if (sceneName != "Hub" && !IsLevel(sceneName)) return;
            StandIn.Build(() =>
            {
                IAPUIController store = BuildStoreUI(SceneCanvas());
                // BuildStoreUI must come before this call, since BuildHints reads the HintCard
                // template it creates.
                if (IsLevel(sceneName)) BuildHints(SceneCanvas());
                if (sceneName != "Hub") return;
                GameObject rate = Ui("RateAppUI", SceneCanvas(), false);
                RateAppManager rateApp = new GameObject("RateAppManager").AddComponent<RateAppManager>();
                rateApp.rateAppUI = rate;
                // Rate and Cancel each call a different RateAppManager method. The prompt itself
                // starts inactive.
                Ui("Rate", rate.transform, true, typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(rateApp, "OnRateAppClicked");
                Ui("Cancel", rate.transform, true, typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(rateApp, "OnCancel");
                new GameObject("NotificationManager").AddComponent<NotificationManager>();
            });
        }

        /// <summary>
        /// Builds a store-button template under the inactive prefab holder, with an Image child as
        /// its item picture.
        /// </summary>
        private static IAPStoreButton StoreButton(string name)
        {
            GameObject prefab = Ui(name, Prefabs(), true, typeof(Button), typeof(Image));
            GameObject item = Ui("Item", prefab.transform, true, typeof(Image));
            // Explicit navigation with no neighbours set: moving the gamepad selection off this
            // button goes nowhere until its selectOn targets are assigned.
            prefab.GetComponent<Button>().navigation = new Navigation { mode = Navigation.Mode.Explicit };
            IAPStoreButton button = prefab.AddComponent<IAPStoreButton>();
            button.itemImage = item.GetComponent<Image>();
            // IAPStoreButton invokes these three events with no null check, so each one gets an
            // instance here.
            button.onPurchaseComplete = new IAPStoreButton.OnPurchaseCompletedEvent();
            button.onPurchaseFailed = new IAPStoreButton.OnPurchaseFailedEvent();
            button.onNetworkError = new UnityEvent();
            return button;
        }

        /// <summary>The store: the hub's store button, the chapter and hints menus (back key closes them), the message box and the dealt hint cards.</summary>
        private static IAPUIController BuildStoreUI(Transform canvas)
        {
            GameObject root = Ui("IAP", canvas);
            IAPUIController store = root.AddComponent<IAPUIController>();
            GameObject iapButton = Ui("IAPButton", canvas, true, typeof(Button));
            iapButton.GetComponent<Button>().onClick.AddPersistentListener(store, "ShowMenu");
            GameObject chapterMenu = Ui("ChapterUnlockMenu", root.transform, false);
            GameObject hintsMenu = Ui("HintsMenu", root.transform, false);
            GameObject ads = Ui("Ads", hintsMenu.transform);
            GameObject adsButton = Ui("RewardedAdsButton", ads.transform, true, typeof(Button));
            GameObject box = Ui("MessageBox", root.transform, false);
            GameObject message = Ui("Image", box.transform, true, typeof(Image));
            // The HintCard template sits inactive under the prefab holder. BuildHints later finds
            // it there by name and adds its count-up listener to onInitialize.
            LifecycleEvents hintCard = Ui("HintCard", Prefabs(), false, typeof(LifecycleEvents)).GetComponent<LifecycleEvents>();
            hintCard.onInitialize = new UnityEvent();
            hintCard.onDeinitialize = new UnityEvent();
            GameObject errorClose = Ui("ErrorClose", box.transform, true, typeof(Button));
            GameObject confirmClose = Ui("ConfirmClose", box.transform, true, typeof(Button));
            foreach (GameObject close in new[] { errorClose, confirmClose })
            {
                // Both close buttons hide the message box first and then tell the store that the
                // hint purchase finished. The gamepad A button below does the same two steps.
                close.GetComponent<Button>().onClick.AddPersistentListener(box, "SetActive", false);
                close.GetComponent<Button>().onClick.AddPersistentListener(store, "OnShowHintsPurchasedComplete");
            }
            BackButtonEventHandler back = root.AddComponent<BackButtonEventHandler>();
            back.onBackKeyPressed = new UnityEvent();
            back.onBackKeyPressed.AddPersistentListener(store, "CloseMenu");
            // The menu that keeps the back key after an error dialog closes the store and gives the key back.
            foreach (GameObject menu in new[] { chapterMenu, hintsMenu })
            {
                BackButtonEventHandler menuBack = menu.AddComponent<BackButtonEventHandler>();
                menuBack.onBackKeyPressed = new UnityEvent();
                menuBack.onBackKeyPressed.AddPersistentListener(store, "CloseMenu");
                menuBack.onBackKeyPressed.AddPersistentListener(menuBack, "ClearFocus");
            }
            ControllerButtonEventsHandler pad = box.AddComponent<ControllerButtonEventsHandler>();
            // All six controller events get an empty UnityEvent. Only A is wired, mirroring the
            // close buttons; the other five do nothing.
            foreach (string e in new[] { "OnButtonA", "OnButtonB", "OnButtonX", "OnButtonY", "OnSelect", "OnStart" }) pad.Set(e, new UnityEvent());
            pad.OnButtonA.AddPersistentListener(box, "SetActive", false);
            pad.OnButtonA.AddPersistentListener(store, "OnShowHintsPurchasedComplete");
            // The two store-button templates come from separate StoreButton calls, so chapter and
            // hint buttons have independent templates. All item and hint images are blank 1×1
            // sprites, and all audio is the 0.1-second empty clip.
            store.Set("iapButton", iapButton).Set("iapButtonNoEntry", Ui("NoEntry", iapButton.transform, false))
                .Set("buttonPrefab", StoreButton("ChapterButton").gameObject).Set("hintsPrefab", StoreButton("HintsButton").gameObject)
                .Set("chapterUnlockButtonParent", Ui("Buttons", chapterMenu.transform).transform).Set("hintsButtonParent", Ui("Buttons", hintsMenu.transform).transform)
                .Set("adsButtonParent", ads.transform).Set("chapterUnlockMenu", chapterMenu).Set("hintsMenu", hintsMenu)
                .Set("videoWatchedAnalytics", Analytic("VideoWatched")).Set("fullGameUnlocked", FullGameUnlock)
                .Set("numberOfHintsPurchased", Analytic("NumberOfHintsPurchased"))
                .Set("messageBox", box).Set("messageText", Ui("Text", box.transform, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("messageImage", message.GetComponent<Image>()).Set("chapterUnlockImage", Blank()).Set("hintImage1", Blank()).Set("hintImage5", Blank())
                .Set("hintImage12", Blank()).Set("hintImage25", Blank()).Set("hintImageInfinite", Blank())
                .Set("rewardedAdsButton", adsButton.GetComponent<Button>()).Set("playIcon", Ui("Play", adsButton.transform)).Set("waitIcon", Ui("Wait", adsButton.transform))
                .Set("timerText", Ui("Timer", adsButton.transform, true, typeof(Text)).GetComponent<Text>()).Set("adsGlow", Ui("Glow", adsButton.transform))
                .Set("messageboxGlow", Ui("Glow", box.transform)).Set("errorCloseButton", errorClose).Set("confirmCloseButton", confirmClose)
                .Set("hintCard", hintCard.gameObject).Set("audioPlayer", UiPlayer(root))
                .Set("purchaseSuccessfulAudio", Clip()).Set("cardDealSound", Ui("CardDealSound", root.transform, false))
                .Set("backButtonEventHandler", back).Set("enabledButtonAudio", Clip()).Set("disabledButtonAudio", Clip());
            return store;
        }

        /// <summary>
        /// The hint card of a level: the hint button (asks for a hint), the card's confirm button (shows it), three pips,
        /// the block tins whose spawners hold the level's blocks, the tutorial's step changes passed to it, and the dealt cards counting up.
        /// </summary>
        private static void BuildHints(Transform canvas)
        {
            GameObject card = Ui("HintsManager", canvas, true, typeof(Animator));
            HintsManager hints = card.AddComponent<HintsManager>();
            var buttons = new Button[4];
            // Index 0 is the hint button; indices 1 to 3 become Pip1 to Pip3. That makes the four
            // buttons passed as hintButtons.
            for (int i = 0; i < buttons.Length; i++) buttons[i] = Ui(i == 0 ? "HintButton" : "Pip" + i, card.transform, true, typeof(Button)).GetComponent<Button>();
            buttons[0].onClick.AddPersistentListener(hints, "ShowConfirm");
            Ui("Confirm", card.transform, true, typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(hints, "CheckNextHint");
            var tins = new List<GameObject>();
            // The canvas must already have a BlockColumn child. If it is missing, Find returns
            // null and the foreach throws. Each of its children becomes a tin, in child order.
            foreach (Transform placeholder in canvas.Find("BlockColumn")) tins.Add(placeholder.gameObject);
            hints.blockButtonPlaceholders = tins.ToArray();
            hints.Set("darkBackground", Ui("DarkBackground", card.transform)).Set("infiniteHintButton", Ui("Infinite", card.transform, true, typeof(Button)).GetComponent<Button>())
                .Set("availableHintsText", Ui("Count", card.transform, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("availableHintsTextFall", Ui("CountFall", card.transform, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("hintButtons", buttons).Set("playerUICanvas", canvas.GetComponent<Canvas>()).Set("deselectAllEvent", DeselectAll).Set("tutorialData", Tutorials)
                .Set("tutorialTapFinger", Ui("TapFinger", card.transform, false)).Set("puzzleAlreadySolvedAudio", Asset<AudioCollection>("PuzzleAlreadySolved").Set("audios", new[] { Clip() }).Set("setting", effects))
                .Set("useHintAudio", Clip()).Set("audioPlayer", UiPlayer(card)).Set("hintsUsedAnalytics", Analytic("HintsUsed"));
            // The card receives the tutorial step changes through an EventAgent on the card
            // itself.
            OnTutorialStep(card, hints);
            // Each dealt hint card counts the shown number up one step, as the card's animation event does.
            Prefabs().Find("HintCard").GetComponent<LifecycleEvents>().onInitialize.AddPersistentListener(hints, "UpdateNumberOfHintsForDisplay");
        }

        /// <summary>An EventAgent passing the tutorial's step (int) to the target's OnTutorialStepChange.</summary>
        private static void OnTutorialStep(GameObject holder, Component target)
        {
            // The handler listens for the TutorialStepChange key with an int payload. The listener
            // is registered by method name, so the target must have a matching
            // OnTutorialStepChange.
            var handler = new EventHandlerAdvanced { eventKey = TutorialStepChange, parameterType = VariableType.INT, eventHandler = new UnityEvent() };
            handler.eventHandler.AddPersistentListener(target, "OnTutorialStepChange", 0);
            holder.AddComponent<EventAgent>().Set("handlers", new[] { handler });
        }
    }
}
