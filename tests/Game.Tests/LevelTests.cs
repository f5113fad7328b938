/*
 * These tests check what finishing a level does: it saves the unlocked level and the time spent to
 * `GameSaveManager`, reports achievements to the active social platform, and loads the next scene
 * or the menu. Each test goes through `Finish`, which loads a level scene, runs it for a number of
 * frames, raises the global finish event and then runs one more frame. The platform captured in
 * the constructor records the reports, and `Reports` reads them back as keys. The last test covers
 * reading saved progress back as a chapter and a level, and deleting it.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using Xunit;
using Zenrovan;

namespace Game.Tests
{
    /// <summary>Level progress: finishing a level saves it and goes on (02.18-02.20).</summary>
    public class LevelTests : EngineTest
    {
        /// <summary>The signed-out platform of a run that did not come through the main menu (which installs the game's own).</summary>
        private readonly SignedOutPlatform platform;

        public LevelTests()
        {
            // The cast expects `Social.Active` to be a `SignedOutPlatform` when the test is
            // constructed; any other platform throws here and fails the test before it runs.
            platform = (SignedOutPlatform)Social.Active;
        }

        /// <summary>
        /// The keys keep the order in which they were recorded, so `Assert.Equal` against an array
        /// checks which achievements were reported, how many there were and their order.
        /// </summary>
        private string[] Reports() { return platform.Reports.Select(r => r.Key).ToArray(); }

        private static void Finish(string level, float seconds)
        {
            Load(level);
            // The frame count is seconds × 60, so 2f runs 120 frames; the time assertions expect
            // that many frames to count as about that many seconds.
            StandIn.Step((int)(seconds * 60));
            GameScenes.FinishLevel.InvokeGlobal();
            // The extra frame lets the finish handling run before the tests read the save data and
            // the active scene.
            StandIn.Step();
        }

        [Fact]
        public void FinishingALevelSavesItAndOpensTheNext()
        {
            // The expected numbers fit chapter × 8 + level: 1 × 8 + 3 = 11 here, 1 × 8 + 2 = 10
            // and 9 × 8 + 8 = 80 in the later tests.
            Finish(GameScenes.LevelScene(1, 3), 2f);
            Assert.Equal(11, Singleton<GameSaveManager>.Instance.GetInt("UnlockedLevel"));
            Assert.Equal(11, LevelUnlocker.GetUnlockedLevel());
            // A range is used instead of equality because the measured time comes from frame steps
            // and need not be exactly 2.
            Assert.InRange(Singleton<GameSaveManager>.Instance.GetFloat("TimeSpentOnLevel11", 0f), 1.9f, 2.1f);
            Assert.Equal(new[] { "ACH_COMPLETE_PROLOGUE" }, Reports());
            Assert.Equal("C1Level4", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void FinishingAChaptersLastLevelOpensTheMenu()
        {
            Finish(GameScenes.LevelScene(9, 8), 1f);
            Assert.Equal(80, LevelUnlocker.GetUnlockedLevel());
            Assert.Equal(new[] { "ACH_COMPLETE_GAME" }, Reports());
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ReplayingAnEarlierLevelKeepsTheProgressAndTheBestTime()
        {
            // Progress and a best time are set beyond the replayed level first, so the test can
            // show that finishing an earlier level lowers neither.
            LevelUnlocker.SetUnlockedLevel(20);
            Singleton<GameSaveManager>.Instance.SetFloat("TimeSpentOnLevel10", 1f);
            // This run takes 3 seconds, longer than the stored 1, so the stored time must stay at
            // 1 and no achievement is reported.
            Finish(GameScenes.LevelScene(1, 2), 3f);
            Assert.Equal(20, Singleton<GameSaveManager>.Instance.GetInt("UnlockedLevel"));
            Assert.Equal(1f, Singleton<GameSaveManager>.Instance.GetFloat("TimeSpentOnLevel10", 0f));
            Assert.Empty(Reports());
        }

        [Fact]
        public void ProgressIsReadAsChapterAndLevelAndCanBeDeleted()
        {
            Singleton<GameSaveManager>.Instance.SetInt("UnlockedLevel", 19);
            // `ReloadUnlockedLevel` rereads the value written above, after which the stored 19
            // reads as chapter 2, level 4.
            LevelUnlocker.ReloadUnlockedLevel();
            Assert.Equal(2, LevelUnlocker.ChapterUnlocked);
            Assert.Equal(4, LevelUnlocker.LevelUnlocked);
            LevelUnlocker.DeleteUnlockedLevel();
            Assert.Equal(0, LevelUnlocker.GetUnlockedLevel());
            // After deletion the key is absent, so `GetInt` returns the supplied default of -1
            // rather than a stored value.
            Assert.Equal(-1, Singleton<GameSaveManager>.Instance.GetInt("UnlockedLevel", -1));
        }
    }
}
