/*
 * Presents itself as a Unity ISocialPlatform singleton, with achievement IDs that mirror those on
 * the Xbox Live service. ReportProgress returns without acting and never invokes its callback.
 * IsLoggedIn has a private setter that nothing in this class assigns, so it stays false. Every
 * other ISocialPlatform member, including the localUser getter, throws NotImplementedException.
 * Callers must therefore reach only ReportProgress and IsLoggedIn, or handle the exception.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class XboxLiveManager : Zenrovan.Singleton<XboxLiveManager>, ISocialPlatform
{
    //Achievement IDs (Needs to be same as IDs on Xbox Live Service)
    public enum XboxAchievementID
    {
        /// <summary>
        /// Numbering starts at 1, so the first achievement is ID 1, not 0.
        /// </summary>
        ACH_COMPLETE_PROLOGUE = 1,
        ACH_COMPLETE_CHAPTER_1 = 2,
        ACH_COMPLETE_CHAPTER_2 = 3,
        ACH_COMPLETE_CHAPTER_3 = 4,
        ACH_COMPLETE_CHAPTER_4 = 5,
        ACH_COMPLETE_CHAPTER_5 = 6,
        ACH_COMPLETE_CHAPTER_6 = 7,
        ACH_COMPLETE_CHAPTER_7 = 8,
        ACH_COMPLETE_CHAPTER_8 = 9,
        ACH_COMPLETE_GAME = 10,
        ACH_PUZZLE_SPEEDSTER = 11,
        ACH_UPSIDE_DOWN = 12,
        ACH_INVERSION = 13,
        ACH_REVERSAL_OF_FORTUNE = 14,
        ACH_STRANGLED = 15,
        ACH_DOUBLE_WIPE_OUT = 16,
        ACH_DEATH_BY_GRAVITY = 17,
        ACH_STUCK = 18,
        ACH_PORTAL_BUDDIES = 19,
        /// <summary>
        /// This is one past the last real ID, 19. A loop from 1 while the ID is below 20 therefore
        /// visits all 19 achievements.
        /// </summary>
        TotalNumberOfAchievements = 20
    }
	
	public bool IsLoggedIn { get; private set; }

    public ILocalUser localUser { get { throw new NotImplementedException(); } }

    public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Callers that wait for the callback will never get a result.
    /// </summary>
    public void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
	}

    public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
    {
        throw new NotImplementedException();
    }

    public void LoadAchievements(Action<IAchievement[]> callback)
    {
        throw new NotImplementedException();
    }

    public IAchievement CreateAchievement()
    {
        throw new NotImplementedException();
    }

    public void ReportScore(long score, string board, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public void LoadScores(string leaderboardID, Action<IScore[]> callback)
    {
        throw new NotImplementedException();
    }

    public ILeaderboard CreateLeaderboard()
    {
        throw new NotImplementedException();
    }

    public void ShowAchievementsUI()
    {
        throw new NotImplementedException();
    }

    public void ShowLeaderboardUI()
    {
        throw new NotImplementedException();
    }

    public void Authenticate(ILocalUser user, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Both Authenticate overloads throw, so signing in through this interface always fails with an
    /// exception.
    /// </summary>
    public void Authenticate(ILocalUser user, Action<bool, string> callback)
    {
        throw new NotImplementedException();
    }

    public void LoadFriends(ILocalUser user, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public void LoadScores(ILeaderboard board, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public bool GetLoading(ILeaderboard board)
    {
        throw new NotImplementedException();
    }
}
