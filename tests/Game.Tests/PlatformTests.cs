/*
 * Checks the game's analytics sessions and achievement reporting, using the engine simulation that
 * EngineTest provides. The constructor empties Analytics.SentEvents and the first-time-in-hub
 * record before every test, so each assertion on sent events counts only what that test caused.
 * Metric creates a session asset and one metric bound to it. The metric tests then write values
 * and drive scene loads, frame steps and focus loss to see when a session is cleared, timed or
 * sent. The achievement tests go through Social.Active: some read the Reports of the signed-out
 * platform, and one swaps in an XboxLiveManager component.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using Xunit;
using Zenrovan;
using Zenrovan.AnalyticData;

namespace Game.Tests
{
    /// <summary>Analytics, the signed-out social platform the game reports to and the editor's platform (07).</summary>
    public class PlatformTests : EngineTest
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this constructor resets shared static
        /// state before each one. Without the Clear, Single() assertions would also see events left
        /// over from earlier tests.
        /// </summary>
        public PlatformTests()
        {
            Analytics.SentEvents.Clear();
            FirstTimeInHubController.DeleteFirstTimeInHub(false);
        }

        [Fact]
        public void UnpaidStoneRecordsWhereTheStoreOpenedAndSendsItWithTheScene()
        {
            // Written before Load so that the Hub scene starts from this unlock level and hub
            // flag.
            LevelUnlocker.SetUnlockedLevel(40);
            Singleton<GameSaveManager>.Instance.SetInt("FirstTimeInHub", 0);
            Load("Hub");
            // At the 1/60 s step the timer test relies on, 60 steps let the hub run for one second
            // before the click.
            StandIn.Step(60);
            GameObject stone = GameObject.Find("Wheel3").GetComponent<ChapterWheelController>().wheelButtons[0].gameObject;
            // A pointer click on the first button of Wheel3 is what should record
            // FullGameUnlockFromHub on the FullGameUnlock data.
            ExecuteEvents.Execute(stone, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            GameScenes.FullGameUnlock.Send();
            // Nothing else has been sent since the constructor cleared the list, so Single() finds
            // exactly the unlock event.
            var sent = Analytics.SentEvents.Single();
            Assert.Equal("FullGameUnlock", sent.Key);
            Assert.Equal(true, sent.Value["FullGameUnlockFromHub"]);
            Assert.Equal(false, sent.Value["FullGameUnlockFromEnd"]);
            // Send adds the name of the current scene next to the two source flags.
            Assert.Equal("Hub", sent.Value["Scene Name"]);
            // After sending, the hub flag reads false again, so Send resets the data it has just
            // sent.
            Assert.False(GameScenes.FullGameUnlock.GetData<bool>("FullGameUnlockFromHub"));
            // A second Send with nothing newly recorded adds no event, so the list still holds one
            // entry.
            GameScenes.FullGameUnlock.Send();
            Assert.Single(Analytics.SentEvents);
        }

        /// <summary>
        /// sendOn fills the manager's sendAnalytic, clear fills clearOnSceneStart and focus fills
        /// sendOnFocusLost. The manager is named "Session", which becomes the key of its sent
        /// events. The assets are created inside StandIn.Build and leave it through captured
        /// locals, because Build takes an action.
        /// </summary>
        private static (AnalyticsManager manager, CustomAnalytics metric) Metric(string name, string sendOn = null, bool clear = false, bool focus = false)
        {
            AnalyticsManager manager = null;
            CustomAnalytics metric = null;
            StandIn.Build(() =>
            {
                manager = ScriptableObject.CreateInstance<AnalyticsManager>().Set("sendAnalytic", sendOn).Set("clearOnSceneStart", clear).Set("sendOnFocusLost", focus);
                manager.name = "Session";
                metric = ScriptableObject.CreateInstance<CustomAnalytics>().Set("analyticsManagers", new[] { manager });
                metric.name = name;
            });
            return (manager, metric);
        }

        [Fact]
        public void MetricsAddUpAppendAndTime()
        {
            var (manager, deaths) = Metric("Deaths");
            // Increment adds to the stored int, so 2 then 3 gives 5.
            deaths.Increment(2);
            deaths.Increment(3);
            Assert.Equal(5, manager.GetData<int>("Deaths"));
            var (texts, moves) = Metric("Moves");
            // Set replaces the text and Append concatenates to it, so "a" then "b" gives "ab".
            moves.Set("a");
            moves.Append("b");
            Assert.Equal("ab", texts.GetData<string>("Moves"));
            var (timed, time) = Metric("Time");
            time.StartTimer();
            // 30 steps at 1/60 s is 0.5 s. The range around 0.5 allows for float rounding in the
            // accumulated frame times.
            StandIn.Step(30);
            time.EndTimer();
            Assert.InRange(timed.GetData<float>("Time"), 0.49f, 0.51f);
            // None of these managers has a send key or focus sending, so recording values alone
            // sends nothing.
            Assert.Empty(Analytics.SentEvents);
        }

        [Fact]
        public void WritingTheSendKeySendsAtOnceWithoutASceneName()
        {
            // The send key equals the metric's own name, so writing Deaths triggers an immediate
            // send.
            var (manager, deaths) = Metric("Deaths", "Deaths");
            deaths.Set(1);
            var sent = Analytics.SentEvents.Single();
            Assert.Equal("Session", sent.Key);
            // The event holds only the metric and has no "Scene Name" entry, unlike the
            // scene-driven sends.
            Assert.Equal(new[] { "Deaths" }, sent.Value.Keys.ToArray());
            // The manager's value reads 0 after the send, so sending also resets it.
            Assert.Equal(0, manager.GetData<int>("Deaths"));
        }

        [Fact]
        public void SceneStartClearsAndLostFocusSendsUntilTheAssetIsDestroyed()
        {
            var (cleared, a) = Metric("A", clear: true);
            var (sender, b) = Metric("B", focus: true);
            a.Set(1);
            b.Set(2);
            // Starting a new scene clears only the manager that has clearOnSceneStart set.
            Load("MainMenu");
            Assert.Equal(0, cleared.GetData<int>("A"));
            // Losing focus sends only the manager with sendOnFocusLost, with B still at 2.
            StandIn.SendApplicationFocus(false);
            Assert.Equal(2, Analytics.SentEvents.Single().Value["B"]);
            b.Set(3);
            // Once the manager asset is destroyed, a later focus loss sends nothing, even though B
            // was changed to 3.
            Object.DestroyImmediate(sender);
            StandIn.SendApplicationFocus(false);
            Assert.Single(Analytics.SentEvents);
        }

        [Fact]
        public void AHintUsedInALevelIsSentWithTheSceneNameWhenTheGameLosesFocus()
        {
            Load("MainMenu");
            Load("C1Level1");
            // Clicking the HintsManager's Confirm button counts one hint used.
            ExecuteEvents.Execute(GameObject.Find("UICanvas/HintsManager/Confirm"), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            StandIn.Step(90);
            StandIn.SendApplicationFocus(false);
            // Several managers may send on focus loss, so the event keyed "Analytics" is picked
            // out by name.
            var sent = Analytics.SentEvents.Single(e => e.Key == "Analytics").Value;
            Assert.Equal(1, sent["HintsUsed"]);
            Assert.Equal("C1Level1", sent["Scene Name"]);
        }

        [Fact]
        public void AchievementsReachTheSignedOutPlatformWhichRefusesSignIn()
        {
            bool? signedIn = null;
            // The callback runs synchronously here, so signedIn is set by the time of the next
            // line.
            Social.Active.Authenticate(Social.localUser, ok => signedIn = ok);
            Assert.False(signedIn);
            Assert.False(Social.localUser.authenticated);
            LevelUnlocker.SetUnlockedLevel(7);
            Load("PrologueLevel");
            // Finishing the prologue reports exactly one achievement to the signed-out platform,
            // even though sign-in was refused.
            GameScenes.FinishLevel.InvokeGlobal();
            Assert.Equal("ACH_COMPLETE_PROLOGUE", ((SignedOutPlatform)Social.Active).Reports.Single().Key);
        }

        [Fact]
        public void TappingTheWatcherThreeTimesReportsTheSqueakAndARewindStartsTheCountAgain()
        {
            Load("C1Level2");
            GameObject watcher = GameObject.Find("Watcher");
            // This is the platform's live list, so the assertions below see reports made after
            // this line.
            var reports = ((SignedOutPlatform)Social.Active).Reports;
            System.Action<int> tap = times =>
            {
                for (int i = 0; i < times; i++) ExecuteEvents.Execute(watcher, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            };
            // Two taps report nothing; the third reaches the count and reports ACH_SQUEAK.
            tap(2);
            Assert.Empty(reports);
            tap(1);
            Assert.Equal("ACH_SQUEAK", reports.Single().Key);
            // An external click reports again, giving two entries, so reports are not deduplicated
            // here.
            watcher.GetComponent<AchievementUnlocker>().OnExternalClick();
            Assert.Equal(2, reports.Count);
            // After the rewind event, two more taps add nothing, because the tap count started
            // again from zero.
            GameScenes.RewindEvent.InvokeGlobal();
            tap(2);
            Assert.Equal(2, reports.Count);
        }

        [Fact]
        public void TheEditorPlatformTakesEveryReportAndRefusesTheRest()
        {
            Load("MainMenu");
            Load("C1Level2");
            bool? reported = null;
            // The editor platform accepts a report for any id and answers true through the
            // callback.
            Social.ReportProgress("ACH_SQUEAK", 100, ok => reported = ok);
            Assert.True(reported);
            // UnlockAchievement runs against this platform without throwing, while reading the
            // local user does throw.
            GameObject.Find("Watcher").GetComponent<AchievementUnlocker>().UnlockAchievement();
            Assert.Throws<System.NotImplementedException>(() => Social.localUser);
        }

        [Fact]
        public void TheXboxShellTakesReportsSilentlyAndIsNeverSignedIn()
        {
            XboxLiveManager xbox = new GameObject("XboxLive").AddComponent<XboxLiveManager>();
            // Replaces the active social platform for this test with a component on a new
            // GameObject.
            Social.Active = xbox;
            bool called = false;
            // The report is accepted without any exception, but its callback is never invoked.
            Social.ReportProgress("ACH_SQUEAK", 100, ok => called = true);
            Assert.False(called);
            Assert.False(xbox.IsLoggedIn);
            Assert.Throws<System.NotImplementedException>(() => Social.localUser);
        }
    }
}
