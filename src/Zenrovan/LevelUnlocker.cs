/*
 * Tracks the highest unlocked level number, cached in a static field and saved through
 * GameSaveManager. An instance registers for the finish-level global event; its InvokeEvent
 * unlocks the active scene's level, records the best completion time and reports achievements.
 * OnStartLevel should run when a level begins, because completion time is measured from that call.
 */
using System;
using UnityEngine;

namespace Zenrovan
{
    using Events;
    using SceneUtility;

    public class LevelUnlocker : MonoBehaviour, IZenrovanEvent
    {
        private const string LevelUnlockedPrefsKey = "UnlockedLevel";
        private const string ChapterReverseCompletedPrefsKey = "ReverseChapter";
        private const string LevelTimeSpentPrefsKey = "TimeSpentOnLevel";
        /// <summary>
        /// 10800 seconds is three hours. It is both the default time for a level with no record and
        /// the limit for the summed best times.
        /// </summary>
        private const float AchievementSpeedsterRequirement = 10800;

        [SerializeField, Tooltip("Scene controls")]
        private SceneControls sceneControls;

		[SerializeField, Tooltip("The event that is invoked once a level is finished")]
		private GlobalEvent finishLevelEvent;

        /// <summary>
        /// -1 marks the cache as not yet read from the save. The field is static, so every instance
        /// and static caller shares it.
        /// </summary>
        private static int UnlockedLevel = -1;
        private float startTime;
        
        /// <summary>
        /// Gets the chapter unlocked, starting from 0.
        /// </summary>
        /// <value>The chapter unlocked.</value>
        public static int ChapterUnlocked
        {
            get
            {
                // Integer division groups every levelsPerChapter consecutive values into one
                // chapter, counted from 0.
                return GetUnlockedLevel() / ButtonLoader.levelsPerChapter;
            }
        }

        /// <summary>
        /// Gets the level number unlocked starting from 1.
        /// </summary>
        /// <value>The level number unlocked.</value>
        public static int LevelUnlocked
        {
            get
            {
                // The remainder gives the position inside the chapter, and +1 makes it count from
                // 1.
                return GetUnlockedLevel() % ButtonLoader.levelsPerChapter + 1;
            }
        }

        /// <summary>
        /// The component itself is returned as the owner for the global event's handler
        /// registration.
        /// </summary>
        public UnityEngine.Object Owner => this;

        /// <summary>
        /// Reloads the unlocked level
        /// </summary>
        public static void ReloadUnlockedLevel()
        {
            // Forces a fresh read, for when the saved value may have changed outside
            // SetUnlockedLevel.
            UnlockedLevel = GameSaveManager.Instance.GetInt(LevelUnlockedPrefsKey, 0);
        }

        /// <summary>
        /// Returns the unlocked level number
        /// </summary>
        /// <returns>The unlocked level.</returns>
        public static int GetUnlockedLevel()
        {
            // Loaded lazily on first use, with 0 when nothing is saved.
            if (UnlockedLevel < 0)
                UnlockedLevel = GameSaveManager.Instance.GetInt(LevelUnlockedPrefsKey, 0);

            return UnlockedLevel;
        }

        /// <summary>
        /// Sets the unlocked level.
        /// </summary>
        /// <param name="level">Level.</param>
        public static void SetUnlockedLevel(int level)
        {
            // The cache and the save are updated together so that later reads agree.
            UnlockedLevel = level;
            GameSaveManager.Instance.SetInt(LevelUnlockedPrefsKey, level);
        }

        /// <summary>
        /// Deletes the unlocked level
        /// </summary>
        public static void DeleteUnlockedLevel(bool deleteSave = true)
        {
            // Resetting to -1 makes the next GetUnlockedLevel read the save again; with deleteSave
            // false the stored value simply comes back.
            UnlockedLevel = -1;
            if (deleteSave)
                GameSaveManager.Instance.DeleteKey(LevelUnlockedPrefsKey);
        }

		private void OnEnable()
		{
			// Registering on enable and deregistering on disable keeps a disabled unlocker from
			// reacting to the finish event.
			GlobalEvent.RegisterHandler(this, finishLevelEvent);
		}

		private void OnDisable()
		{
			GlobalEvent.DeregisterHandler(this, finishLevelEvent);
		}

		public void OnStartLevel()
		{
            // Time.time is the game clock used by RecordTimeSpent, so the measured time counts
            // from this call.
            startTime = Time.time;
		}

		/// <summary>
        /// Unlocks the current level;
        /// </summary>
        public void UnlockLevel()
        {
            // The level number comes from the active scene's "LevelNumber" property, looked up by
            // build index.
            int levelnumber = sceneControls.GetSceneProperty<int>(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex, "LevelNumber");
            // The time is recorded on every finish, including replays, before the unlock check.
            RecordTimeSpent(levelnumber);

            // Only a higher level is written, so replaying an earlier level never lowers progress.
            if (GetUnlockedLevel() < levelnumber)
            {
                SetUnlockedLevel(levelnumber);

                // Only the highest matching threshold is reported per call; finishing level 50
                // reports only the chapter 5 achievement, since 50 >= 48.
                if (levelnumber >= 80)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_COMPLETE_GAME.ToString(), 100, null);
                }
                else if (levelnumber >= 72)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_COMPLETE_CHAPTER_8.ToString(), 100, null);
                }
                else if (levelnumber >= 64)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_COMPLETE_CHAPTER_7.ToString(), 100, null);
                }
                else if (levelnumber >= 56)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_COMPLETE_CHAPTER_6.ToString(), 100, null);
                }
                else if (levelnumber >= 48)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_COMPLETE_CHAPTER_5.ToString(), 100, null);
                }
                else if (levelnumber >= 40)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_COMPLETE_CHAPTER_4.ToString(), 100, null);
                }
                else if (levelnumber >= 32)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_COMPLETE_CHAPTER_3.ToString(), 100, null);
                }
                else if (levelnumber >= 24)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_COMPLETE_CHAPTER_2.ToString(), 100, null);
                }
                else if (levelnumber >= 16)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_COMPLETE_CHAPTER_1.ToString(), 100, null);
                }
                else if (levelnumber >= 8)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_COMPLETE_PROLOGUE.ToString(), 100, null);
                }
            }
        }

        /// <summary>
        /// Invokes the event and runs UnlockLevel
        /// </summary>
        public void InvokeEvent()
        {
            // The parameterless event invocation is what runs the unlock when the finish event
            // fires.
            UnlockLevel();
        }

        /// <summary>
        /// The value overload ignores its argument and unlocks nothing.
        /// </summary>
        public void InvokeEvent(object value)
        {
        }

        private void RecordTimeSpent(int level)
        {
            // If OnStartLevel was never called, startTime is 0 and this is the time since the game
            // started.
            float levelTimeSpent = Time.time - startTime;
            string levelTimePrefsKey = LevelTimeSpentPrefsKey + level;
            // A level with no record defaults to 10800, so any first finish under three hours
            // counts as a new best.
            float existingLevelTime = GameSaveManager.Instance.GetFloat(LevelTimeSpentPrefsKey + level, AchievementSpeedsterRequirement);

            if (levelTimeSpent < existingLevelTime)
            {
                GameSaveManager.Instance.SetFloat(LevelTimeSpentPrefsKey + level, levelTimeSpent);

                // The sum covers levels 8 through 80, 73 entries, and each unrecorded level adds
                // 10800. In practice every level needs a record, averaging under about 148 seconds
                // (10800 / 73), for the sum to reach 10800 or less.
                float bestTimeSum = 0;
                for (int i = 8; i <= 80; i++)
                {
                    bestTimeSum += GameSaveManager.Instance.GetFloat(LevelTimeSpentPrefsKey + i, AchievementSpeedsterRequirement);
                }

                if (bestTimeSum <= AchievementSpeedsterRequirement)
                {
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_PUZZLE_SPEEDSTER.ToString(), 100, null);
                }
            }
        }

        /// <summary>
        /// Counts set bits in the saved "ReverseChapter1" to "ReverseChapter9" integers, checking
        /// the low levelsPerChapter bits of each, and logs the total. A saved value of 5 (binary
        /// 101) adds 2.
        /// </summary>
        private void CountNumberOfInverseLevelsCompleted()
        {
            int inverseCompletedCount = 0;
            for (int chapter = 1; chapter <= 9; chapter++)
            {
                int levelsCompleted = GameSaveManager.Instance.GetInt(ChapterReverseCompletedPrefsKey + chapter, 0);

                for (int level = 0; level < ButtonLoader.levelsPerChapter; level++)
                {
                    // Shift binds tighter than &, so this tests bit number level of the saved
                    // value.
                    if ((levelsCompleted & 1 << level) != 0)
                        inverseCompletedCount++;
                }
            }

            Debug.Log("CountNumberOfInverseLevelsCompleted: " + inverseCompletedCount);
        }
    }
}
