/*
 * Drives the hub and level UI through the store, hints, rate prompt and reminder scheduling. It
 * asserts on objects under UICanvas, the GameSaveManager singleton, PlayerPrefs, and the hint
 * card's animator parameters. The constructor clears the store singleton and marks the network
 * reachable, so each test starts with a fresh, online store. Tests then load Hub or a level, click
 * through ExecuteEvents and step frames. In these tests a chapter purchase is declined and a
 * receipt fails its signature check, so owned content is set directly in save data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Zenrovan;

namespace Game.Tests
{
    /// <summary>Hints, store, ads, rate prompt and notifications (06.1-06.25) as the hub and the levels hold them.</summary>
    public class StoreHintsTests : EngineTest
    {
        /// <summary>
        /// Store product ids compared against the store buttons and used in purchase calls.
        /// </summary>
        private const string Hints5 = "com.marker.samsara.hints5";
        private const string AllChapters = "com.marker.samsara.wheel1.chapter_3_4_5_6_7_8_9";

        public StoreHintsTests()
        {
            // The store is a process-wide singleton; each test starts a new one, as each run of the game does.
            typeof(IAPManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Online by default; tests that need the offline path switch reachability later.
            Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        }

        /// <summary>
        /// transform.Find, unlike GameObject.Find, also finds inactive children, so hidden UI can
        /// be checked. It returns null when the path is missing. The path must begin with
        /// "UICanvas/", because that prefix is cut by length without checking.
        /// </summary>
        private static GameObject Find(string path) { return GameObject.Find("UICanvas").transform.Find(path.Substring("UICanvas/".Length))?.gameObject; }
        private static void Click(string path)
        {
            ExecuteEvents.Execute(Find(path), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            // One frame after the click lets the UI apply what it did.
            StandIn.Step();
        }
        private static IAPUIController Store { get { return UnityEngine.Object.FindObjectOfType<IAPUIController>(); } }
        private static GameSaveManager Save { get { return Singleton<GameSaveManager>.Instance; } }
        /// <summary>
        /// The hint card's animator, which holds the Confirm, Show and CardShow parameters read by
        /// the tests.
        /// </summary>
        private static Animator Card { get { return HintsManager.Instance.GetComponent<Animator>(); } }
        /// <summary>
        /// The displayed hint count, which can lag behind the saved count while it counts up.
        /// </summary>
        private static string Count { get { return Find("UICanvas/HintsManager/Count").GetComponent<TextMeshProUGUI>().text; } }
        private static string Message { get { return Find("UICanvas/IAP/MessageBox/Text").GetComponent<TextMeshProUGUI>().text; } }
        /// <summary>
        /// True only when the object exists and is active through all its parents; activeSelf alone
        /// would ignore a hidden parent.
        /// </summary>
        private static bool Shown(string path) { GameObject o = Find(path); return o != null && o.activeInHierarchy; }

        private static void LoadLevel(string scene = "C1Level1")
        {
            Load(scene);
            // Two frames after loading let the level finish starting before a test acts.
            StandIn.Step(2);
        }

        // ---- the store ----

        [Fact]
        public void HubShowsTheStoreButtonAndTheStoreStartsWithNothingOwned()
        {
            Load("Hub");
            Assert.True(Shown("UICanvas/IAPButton"));
            // While online, the NoEntry mark on the store button is hidden.
            Assert.False(Find("UICanvas/IAPButton/NoEntry").activeSelf);
            Assert.True(IAPManager.Instance.IsInitialized());
            Assert.True(IAPManager.Instance.HasProductInCatalog(Hints5));
            Assert.False(IAPManager.Instance.GetProduct(Hints5).hasReceipt);

            Application.SetInternetReachability(NetworkReachability.NotReachable);
            StandIn.SendApplicationPause(false);
            // After going offline and resuming, the button shows NoEntry within 320 frames.
            StandIn.Step(320);
            Assert.True(Find("UICanvas/IAPButton/NoEntry").activeSelf);
        }

        [Fact]
        public void TheHubButtonIsHiddenOnceEverythingIsOwnedAndInLevels()
        {
            Save.SetInt("InfiniteHints", 1);
            Save.SetInt("PurchasedLevel", 80);
            Load("Hub");
            // Infinite hints plus PurchasedLevel 80 is the owned-everything state, so the store
            // button stays hidden in the hub and in a level.
            Assert.False(Find("UICanvas/IAPButton").activeSelf);
            LoadLevel();
            Assert.False(Find("UICanvas/IAPButton").activeSelf);
        }

        [Fact]
        public void BuyingTheChaptersFailsUnpaidSaysWhyAndTheBackKeyStillClosesTheStore()
        {
            Load("Hub");
            Click("UICanvas/IAPButton");
            Assert.True(Shown("UICanvas/IAP/ChapterUnlockMenu"));
            // Exactly one button under the chapter menu; Single throws if there are none or
            // several.
            IAPStoreButton button = Find("UICanvas/IAP/ChapterUnlockMenu/Buttons").GetComponentsInChildren<IAPStoreButton>().Single();
            Assert.Equal(AllChapters, button.productId);

            Click("UICanvas/IAP/ChapterUnlockMenu/Buttons/ChapterButton(Clone)");
            Assert.True(Shown("UICanvas/IAP/MessageBox/ErrorClose"));
            Assert.Equal("PaymentDeclined", Message);
            // The declined payment shows its reason and leaves PurchasedLevel at 0.
            Assert.Equal(0, Save.GetInt("PurchasedLevel", 0));

            Click("UICanvas/IAP/MessageBox/ErrorClose");
            Assert.False(Shown("UICanvas/IAP/MessageBox"));
            // ErrorClose closes only the message box, and the chapter menu stays open beneath it.
            Assert.True(Shown("UICanvas/IAP/ChapterUnlockMenu"));

            // The back key closes the menu it was handed to, then, handed back, any menu.
            foreach (string menu in new[] { "ChapterUnlockMenu", "HintsMenu" })
            {
                // The first pass closes the chapter menu, and the second closes the hints menu
                // opened at the end of the first pass.
                Input.SetKey(KeyCode.Escape, true);
                StandIn.Step();
                Input.SetKey(KeyCode.Escape, false);
                Assert.False(Shown("UICanvas/IAP/" + menu));
                // Opens the hints menu so the next pass checks that Escape closes it too.
                Store.ShowHintsMenu(null);
                StandIn.Step();
            }
        }

        [Fact]
        public void WithEveryChapterOwnedTheStoreButtonOpensTheHintsStore()
        {
            // With every chapter owned, the same button leads to the hints store instead.
            Save.SetInt("PurchasedLevel", 80);
            Load("Hub");
            Click("UICanvas/IAPButton");
            Assert.True(Shown("UICanvas/IAP/HintsMenu"));
            Assert.False(Shown("UICanvas/IAP/ChapterUnlockMenu"));
        }

        [Fact]
        public void OfflineAStoreButtonShowsTheNetworkError()
        {
            Load("Hub");
            Store.ShowMenu(null);
            StandIn.Step();
            Application.SetInternetReachability(NetworkReachability.NotReachable);
            Click("UICanvas/IAP/ChapterUnlockMenu/Buttons/ChapterButton(Clone)");
            // Offline, a store button reports the network error instead of starting a purchase.
            Assert.Equal("No network connection.", Message);
        }

        [Fact]
        public void TheReceiptGateRefusesEveryGrant()
        {
            LoadLevel();
            Store.ShowHintsMenu(null);
            StandIn.Step();
            Product product = IAPManager.Instance.GetProduct(Hints5);
            // ProcessPurchase reports Complete yet grants nothing. The signature check fails,
            // saved hints stay at 3, chapters stay at 0, and the count still shows 3.
            Assert.Equal(PurchaseProcessingResult.Complete, IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(product)));
            Assert.Equal(3, Save.GetInt("AvailableHints", 3));
            Assert.Equal("SignatureInvalid", Message);
            Assert.Equal(0, Save.GetInt("PurchasedLevel", 0));
            Assert.Equal("3", Count);
        }

        [Fact]
        public void APurchaseClickedBeforeTheStoreIsReadyDoesNothing()
        {
            // Clearing the private controller makes the store uninitialized, and a purchase
            // started then has no effect and throws nothing.
            typeof(IAPManager).GetField("controller", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(IAPManager.Instance, null);
            IAPManager.Instance.InitiatePurchase(Hints5);
            Assert.False(IAPManager.Instance.IsInitialized());
        }

        [Fact]
        public void TheHintsStoreListsFourProductsInALoopAndWaitsForAnAd()
        {
            LoadLevel();
            Store.ShowHintsMenu(null);
            StandIn.Step();
            IAPStoreButton[] buttons = Find("UICanvas/IAP/HintsMenu/Buttons").GetComponentsInChildren<IAPStoreButton>();
            Assert.Equal(new[] { Hints5, "com.marker.samsara.hints12", "com.marker.samsara.hints25", "com.marker.samsara.hints_infinite_new" }, buttons.Select(b => b.productId));
            Selectable first = buttons[0].GetComponent<Selectable>(), last = buttons[3].GetComponent<Selectable>();
            // Navigation wraps around: left from the first button selects the last, and right from
            // the last selects the first.
            Assert.Same(last, first.navigation.selectOnLeft);
            Assert.Same(first, last.navigation.selectOnRight);
            Assert.True(Shown("UICanvas/IAP/HintsMenu/Ads/RewardedAdsButton/Wait"));
            // No ad is ready, so the wait state shows and the play state is hidden.
            Assert.False(Shown("UICanvas/IAP/HintsMenu/Ads/RewardedAdsButton/Play"));

            Click("UICanvas/IAP/HintsMenu/Ads/RewardedAdsButton");
            Assert.Equal(0, Save.GetInt("AdsWatched", 0));
            // Clicking while no ad is ready counts no ad and adds no hints.
            Assert.Equal(3, Save.GetInt("AvailableHints", 3));
        }

        [Fact]
        public void AGrantShowsTheDialogThenDealsOneCardPerHint()
        {
            LoadLevel();
            Store.ShowHintsMenu(null);
            Store.ShowHintsPurchased(5);
            Assert.True(Shown("UICanvas/IAP/MessageBox/ConfirmClose"));
            // A grant of 5 opens the confirm dialog with its message.
            Assert.Equal("5 hints added.", Message);
            Store.ShowHintsPurchased(-1);
            // A grant of -1 animates the dialog image: after 170 frames it shows hintImage5, and
            // 15 frames later hintImageInfinite.
            StandIn.Step(170);
            Assert.Same(Store.Get("hintImage5"), Find("UICanvas/IAP/MessageBox/Image").GetComponent<Image>().sprite);
            StandIn.Step(15);
            Assert.Same(Store.Get("hintImageInfinite"), Find("UICanvas/IAP/MessageBox/Image").GetComponent<Image>().sprite);

            Click("UICanvas/IAP/MessageBox/ConfirmClose");
            Assert.False(Shown("UICanvas/IAP/HintsMenu"));
            StandIn.Step(180);
            // Closing the dialog also closes the hints menu. After 180 frames, 25 dealt cards
            // exist under the store; inactive ones count too, since GetComponentsInChildren is
            // given true.
            Assert.Equal(25, Find("UICanvas/IAP").GetComponentsInChildren<Transform>(true).Count(t => t.name == "HintCard(Clone)"));
            // When dealing ends, the deal sound object is turned off.
            Assert.False(Find("UICanvas/IAP/CardDealSound").activeSelf);
        }

        [Fact]
        public void EachDealtCardCountsTheShownHintsUpOne()
        {
            LoadLevel();
            HintsManager.AddHints(5);
            Store.ShowHintsPurchased(5);
            Click("UICanvas/IAP/MessageBox/ConfirmClose");
            // Saved hints go from 3 to 8 at once, but the display counts up with each dealt card:
            // 3 becomes 4 on the first card and 8 after the fifth.
            Assert.Equal("4", Count);
            StandIn.Step(60);
            Assert.Equal("8", Count);
        }

        [Fact]
        public void TheBackKeyClosesTheStore()
        {
            LoadLevel();
            Store.ShowHintsMenu(null);
            StandIn.Step();
            Input.SetKey(KeyCode.Escape, true);
            StandIn.Step();
            Input.SetKey(KeyCode.Escape, false);
            Assert.False(Shown("UICanvas/IAP/HintsMenu"));
            // The back key also clears the pending purchase callback.
            Assert.Null(Store.purchaseCompleteCallback);
        }

        // ---- hints ----

        [Fact]
        public void ALevelLoadsItsHintsAndItsTinsBlocks()
        {
            LoadLevel();
            // C1Level1 holds two hints, one used-flag each, and the block prefabs Square and Bar
            // in that order.
            Assert.Equal(2, ((bool[])HintsManager.Instance.Get("IsHintUsed")).Length);
            Assert.Equal(new[] { "Square", "Bar" }, ((List<GameObject>)HintsManager.Instance.Get("blockPrefabs")).Select(b => b.name));
            Assert.Equal("3", Count);
            Assert.True(Find("UICanvas/HintsManager/HintButton").GetComponent<Button>().interactable);
        }

        [Fact]
        public void ALevelWithoutHintsDisablesTheButtonAndChecksNothing()
        {
            LoadLevel("C1Level2");
            Assert.False(Find("UICanvas/HintsManager/HintButton").GetComponent<Button>().interactable);
            HintsManager.UpdateHintsStatus();
            HintsManager.Instance.ShowConfirm();
            HintsManager.Instance.CheckNextHint();
            // Without hints these calls raise no confirm card, so Confirm keeps its default 0.
            Assert.Equal(0f, Card.GetFloat("Confirm"));
        }

        [Fact]
        public void AskingForAHintTogglesTheConfirmCard()
        {
            LoadLevel();
            Click("UICanvas/HintsManager/HintButton");
            Assert.Equal(1f, Card.GetFloat("Confirm"));
            Click("UICanvas/HintsManager/HintButton");
            // The confirm parameter toggles: 1 opens the card and -1 closes it.
            Assert.Equal(-1f, Card.GetFloat("Confirm"));
        }

        [Fact]
        public void OutOfHintsAskingOpensTheHintsStore()
        {
            Save.SetInt("AvailableHints", 0);
            LoadLevel();
            Click("UICanvas/HintsManager/HintButton");
            Assert.True(Shown("UICanvas/IAP/HintsMenu"));
            // With no hints left, asking opens the hints store, and the confirm card does not
            // open.
            Assert.NotEqual(1f, Card.GetFloat("Confirm"));
        }

        [Fact]
        public void SpendingAHintCountsItOnceAndSavesIt()
        {
            LoadLevel();
            HintsManager.Instance.UseHint(0);
            HintsManager.Instance.UseHint(0);
            // Using the same hint twice charges once: 3 becomes 2.
            Assert.Equal(2, Save.GetInt("AvailableHints", 3));
            Assert.Equal("2", Count);
            Assert.True(Card.GetBool("CardShow"));
            Assert.True(Shown("UICanvas/HintsManager/Pip2"));
            // Pips mirror the count: with 2 hints, Pip2 shows and Pip3 is hidden.
            Assert.False(Shown("UICanvas/HintsManager/Pip3"));
        }

        [Fact]
        public void GrantedHintsAreSavedAndCountedUpOneStepAtATime()
        {
            LoadLevel();
            HintsManager.AddHints(2);
            // AddHints saves the new total at once (3 + 2 = 5), while the display still shows 3.
            Assert.Equal(5, Save.GetInt("AvailableHints", 3));
            Assert.Equal("3", Count);
            HintsManager.Instance.UpdateNumberOfHintsForDisplay();
            Assert.Equal("4", Count);
            HintsManager.Instance.UpdateNumberOfHintsForDisplay();
            HintsManager.Instance.UpdateNumberOfHintsForDisplay();
            // Each display update adds one and stops at the saved total: 3, 4, 5, and the third
            // call leaves 5.
            Assert.Equal("5", Count);

            HintsManager.SetInfiniteHints();
            Assert.Equal(1, Save.GetInt("InfiniteHints", 0));
            Assert.Equal("∞", Count);
            HintsManager.Instance.UseHint(1);
            // Infinite hints show ∞, and using a hint leaves it unchanged.
            Assert.Equal("∞", Count);
        }

        [Fact]
        public void TheHintTutorialGivesTheFirstHintsOnce()
        {
            LoadLevel();
            GameScenes.Tutorials.SetTutorialStep(TutorialData.TutorialStepName.C1L1_3);
            StandIn.Step();
            // The tutorial step sets FirstHint, shows the dialog and the tap finger, and raises
            // the internal count to 5 while saved hints read 3.
            Assert.Equal(1, PlayerPrefs.GetInt("FirstHint", 0));
            Assert.True(Shown("UICanvas/IAP/MessageBox/ConfirmClose"));
            Assert.True(Shown("UICanvas/HintsManager/TapFinger"));
            Assert.Equal(3, Save.GetInt("AvailableHints", 3));
            Assert.Equal(5, (int)HintsManager.Instance.Get("numberOfHints"));
            GameScenes.Tutorials.SetTutorialStep(TutorialData.TutorialStepName.C1L1_3);
            // Repeating the step does not grant again; the count stays 5.
            Assert.Equal(5, (int)HintsManager.Instance.Get("numberOfHints"));
        }

        [Fact]
        public void AfterTheFirstGiftTheHintTutorialOnlyShowsTwoMoreHints()
        {
            PlayerPrefs.SetInt("FirstHint", 1);
            LoadLevel();
            GameScenes.Tutorials.SetTutorialStep(TutorialData.TutorialStepName.C1L1_3);
            Assert.Equal("5", Count);
            // With FirstHint already set, the step only brings the count to 5 and opens no dialog.
            Assert.False(Shown("UICanvas/IAP/MessageBox"));
        }

        [Fact]
        public void ShowingTheNextHintRaisesTheCardAndHidingItPutsItBackUnspent()
        {
            LoadLevel();
            Canvas canvas = Find("UICanvas/HintsManager").GetComponentInParent<Canvas>();
            Click("UICanvas/HintsManager/Confirm");
            Assert.True(Card.GetBool("Show"));
            // While a hint shows, its canvas moves to sorting layer UI, order 14, above the
            // blocks.
            Assert.Equal("UI", canvas.sortingLayerName);
            Assert.Equal(14, canvas.sortingOrder);

            HintsManager.Instance.HideHints();
            StandIn.Step(90);
            Assert.False(Card.GetBool("Show"));
            Assert.Equal("Block", canvas.sortingLayerName);
            Assert.Equal(9, canvas.sortingOrder);
            // HideHints puts the canvas back on layer Block, order 9, and leaves the saved hints
            // unspent at 3.
            Assert.Equal(3, Save.GetInt("AvailableHints", 3));
        }

        /// <summary>
        /// The single block acting as a hint ghost. Destroyed entries are skipped as null, and
        /// Single throws if there is no ghost or more than one.
        /// </summary>
        private static BlockController Ghost { get { return BlockController.AllBlockControllers.Single(b => b != null && b.IsHint()); } }

        [Fact]
        public void EachHintShowsAGhostOfTheFirstBlockNotYetInItsPlace()
        {
            LoadLevel();
            Place(0, 1f, 1.13f);
            Click("UICanvas/HintsManager/Confirm");
            StandIn.Step(90);
            Assert.Equal("Bar", Ghost.PrefabConnection.Prefab.name);
            Assert.Equal(new Vector3(1f, 3.13f, 0f), Ghost.transform.position);
            // With Square already placed, the ghost is the next block, Bar, at (1, 3.13). Its
            // mirror sits at (1, -3.13), the y value negated. Showing it costs one hint: 3 becomes
            // 2.
            Assert.Equal(new Vector3(1f, -3.13f, 0f), Ghost.MirrorTransform.transform.position);
            Assert.Equal(2, Save.GetInt("AvailableHints", 3));

            HintsManager.Instance.CheckNextHint();
            StandIn.Step(90);
            Assert.Equal("Bar", Ghost.PrefabConnection.Prefab.name); // a new ghost in place of the old, the hint not paid again
            // Checking again replaces the ghost without charging a second hint.
            Assert.Equal(2, Save.GetInt("AvailableHints", 3));
        }

        [Fact]
        public void ABlockPutOnTheGhostLetsTheNextHintShow()
        {
            LoadLevel();
            Click("UICanvas/HintsManager/Confirm");
            StandIn.Step(90);
            Assert.Equal(new Vector3(1f, 1.13f, 0f), Ghost.transform.position);
            Assert.Equal(new Vector3(1f, 1.13f, 0f), Place(0, 1f, 1.13f).transform.position);
            Click("UICanvas/HintsManager/Confirm");
            StandIn.Step(90);
            // The first ghost is at (1, 1.13). A block placed there lets the next hint move the
            // ghost to (1, 3.13), and two hints shown leave the count at 1.
            Assert.Equal(new Vector3(1f, 3.13f, 0f), Ghost.transform.position);
            Assert.Equal("1", Count);
        }

        [Fact]
        public void ThePortalShowsOnlyOnceThePlacedBlocksMatchTheSolution()
        {
            LoadLevel();
            PortalController portal = UnityEngine.Object.FindObjectOfType<PortalController>();
            portal.showIfCorrect = true;
            Place(0, 1f, 1.13f);
            portal.CheckSolution();
            Assert.False(portal.gameObject.activeSelf);
            Place(1, 1f, 3.13f);
            portal.CheckSolution();
            // The portal shows only after both blocks match the solution; one block is not enough.
            Assert.True(portal.gameObject.activeSelf);
            portal.showIfCorrect = false;
            portal.CheckSolution();
            // With showIfCorrect off, CheckSolution hides the portal even though the blocks match.
            Assert.False(portal.gameObject.activeSelf);
            HintsManager.Instance.CheckNextHint(); // solved: no ghost, no hint spent
            StandIn.Step(90);
            Assert.DoesNotContain(BlockController.AllBlockControllers, b => b != null && b.IsHint());
            Assert.Equal(3, Save.GetInt("AvailableHints", 3));
        }

        [Fact]
        public void InTheHintTutorialPlacingTheBlocksCompletesItsSteps()
        {
            LoadLevel();
            GameScenes.Tutorials.SetTutorialStep(TutorialData.TutorialStepName.C1L1_4);
            Place(0, 1f, 1.13f);
            // In the tutorial, placing a block advances C1L1_4 to C1L1_5, and the second placement
            // advances C1L1_8 to C1L1_END.
            Assert.Equal(TutorialData.TutorialStepName.C1L1_5, GameScenes.Tutorials.CurrentStep);
            GameScenes.Tutorials.SetTutorialStep(TutorialData.TutorialStepName.C1L1_8);
            Place(1, 1f, 3.13f);
            Assert.Equal(TutorialData.TutorialStepName.C1L1_END, GameScenes.Tutorials.CurrentStep);
        }

        [Fact]
        public void TheCardStateFollowsWhetherTheFirstWrongHintWasUsed()
        {
            LoadLevel();
            HintsManager.Instance.UseHint(1);
            HintsManager.UpdateHintsStatus();
            Assert.False(Card.GetBool("CardShow"));
            HintsManager.Instance.UseHint(0);
            HintsManager.UpdateHintsStatus();
            // CardShow follows whether hint 0 has been used: using hint 1 alone leaves it false.
            Assert.True(Card.GetBool("CardShow"));
        }

        [Fact]
        public void TheGamepadShowsConfirmsAndDismissesTheCard()
        {
            LoadLevel();
            var data = new BaseEventData(EventSystem.current);
            HintsManager.Instance.OnShowHint(data);
            Assert.Equal(1f, Card.GetFloat("Confirm"));
            HintsManager.Instance.OnConfirmButton(data);
            Assert.True(Card.GetBool("Show"));
            // The gamepad confirm shows the hint and closes the confirm card, setting Confirm to
            // -1.
            Assert.Equal(-1f, Card.GetFloat("Confirm"));

            HintsManager.Instance.OnMove();
            // A move disables the hint button, and a rewind makes the Infinite button
            // interactable.
            Assert.False(Find("UICanvas/HintsManager/HintButton").GetComponent<Button>().interactable);
            HintsManager.Instance.OnRewind();
            Assert.True(Find("UICanvas/HintsManager/Infinite").GetComponent<Button>().interactable);
        }

        // ---- rate prompt and notifications ----

        [Fact]
        public void RatingTheAppOpensItsStorePageOnce()
        {
            Application.SetPlayerSettings(identifier: "com.example.puzzle");
            Load("Hub");
            RateAppManager.Instance.ShowRateAppUI();
            Assert.True(Shown("UICanvas/RateAppUI"));
            Click("UICanvas/RateAppUI/Rate");
            // Rate opens the store page built from the application identifier.
            Assert.Equal("market://details?id=com.example.puzzle", Application.LastOpenedURL);
            // The bitwise and is 1 only when both flags have their lowest bit set, so one
            // assertion covers both rated keys. The prompt closes after rating.
            Assert.Equal(1, PlayerPrefs.GetInt("AppRatedEnd3", 0) & PlayerPrefs.GetInt("AppRatedEnd6", 0));
            Assert.False(Shown("UICanvas/RateAppUI"));

            RateAppManager.Instance.ShowRateAppUI();
            Click("UICanvas/RateAppUI/Cancel");
            // Cancel closes the prompt as well.
            Assert.False(Shown("UICanvas/RateAppUI"));
        }

        [Fact]
        public void OnAndroidTheRemindersGoToTheJavaNotificationManager()
        {
            RuntimePlatform platform = Application.platform;
            AndroidJavaClass.Calls.Clear();
            // The platform is restored in finally, so later tests run on the original platform
            // even if loading throws.
            Application.SetPlatform(RuntimePlatform.Android);
            try
            {
                Load("Hub");
                StandIn.Step();
                StandIn.SendApplicationPause(true);
            }
            finally { Application.SetPlatform(platform); }
            Assert.Equal(new[] { "ClearShowingNotifications", "CancelPendingNotification", "CancelPendingNotification", "CancelPendingNotification",
                "SetNotification", "SetNotification", "SetNotification" }, AndroidJavaClass.Calls.Select(c => c.methodName));
            object[] first = AndroidJavaClass.Calls[4].args;
            Assert.Equal(1, first[0]);
            // The first reminder uses id 1 and a delay of 3 to 5 days in milliseconds, where
            // 86400000 ms is one day.
            Assert.InRange((long)first[1], 3L * 86400000, 5L * 86400000);
            // Title, small icon, colour and identifier sit at argument indices 2, 9, 10 and 11.
            Assert.Equal(new object[] { "Come back and play", "notify_icon_small", 0x010101, Application.identifier }, new[] { first[2], first[9], first[10], first[11] });
        }

        [Fact]
        public void PausingSchedulesThreeRemindersSpacedByWhatIsOwned()
        {
            var log = new List<string>();
            Application.LogCallback listen = (message, trace, type) => log.Add(message);
            // The handler is removed in finally, so later tests do not keep logging into this
            // list.
            Application.logMessageReceived += listen;
            try
            {
                Load("Hub");
                StandIn.Step();
                Assert.Contains("ClearLocalNotifications", log);
                StandIn.SendApplicationPause(true);
                DateTime evening = DateTime.Today.AddHours(18);
                string[] scheduled = log.Where(l => l.StartsWith("ScheduleLocalNotification")).ToArray();
                Assert.Equal(3, scheduled.Length);
                // Reminders are at 18:00 local time. The first is four days from today, with its
                // title and body, and the third is twelve days out.
                Assert.Contains("fireDate: " + evening.AddDays(4) + ", title: Come back and play, alertBody: A puzzle is waiting for you.", scheduled[0]);
                Assert.Contains("fireDate: " + evening.AddDays(12), scheduled[2]);

                log.Clear();
                Save.SetInt("PurchasedLevel", 80);
                StandIn.SendApplicationPause(true);
                // With every chapter owned, the last reminder moves to 21 days out.
                Assert.Contains("fireDate: " + evening.AddDays(21), log.Last(l => l.StartsWith("Schedule")));
                StandIn.SendApplicationPause(false);
                // Resuming removes the reminder with id 3.
                Assert.Contains("RemoveLocalNotification, id: 3", log);
            }
            finally { Application.logMessageReceived -= listen; }
        }
    }
}
