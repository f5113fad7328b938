/*
 * Replaces the active social platform with a local implementation in which achievement and score
 * reports simply succeed. The enum's member names, converted with ToString, serve as the
 * achievement IDs passed to Social.ReportProgress.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialPlatformManager : MonoBehaviour
{
    /// <summary>
    /// TotalNumberOfAchievements is the last member, so its value equals the number of achievements
    /// before it, 36.
    /// </summary>
    public enum AchievementID
    {
        ACH_COMPLETE_PROLOGUE,
        ACH_COMPLETE_CHAPTER_1,
        ACH_COMPLETE_CHAPTER_2,
        ACH_COMPLETE_CHAPTER_3,
        ACH_COMPLETE_CHAPTER_4,
        ACH_COMPLETE_CHAPTER_5,
        ACH_COMPLETE_CHAPTER_6,
        ACH_COMPLETE_CHAPTER_7,
        ACH_COMPLETE_CHAPTER_8,
        ACH_COMPLETE_GAME,
        ACH_PUZZLE_SPEEDSTER,
        ACH_UPSIDE_DOWN,
        ACH_INVERSION,
        ACH_REVERSAL_OF_FORTUNE,
        ACH_STRANGLED,
        ACH_DOUBLE_WIPE_OUT,
        ACH_DEATH_BY_GRAVITY,
        ACH_BIG_BANG,
        ACH_STUCK,
        ACH_PORTAL_BUDDIES,
        ACH_SHOCKER,
        ACH_ROCKING_HORSE,
        ACH_RAINING_LEAVES,
        ACH_FLY_AWAY,
        ACH_SQUEAK,
        ACH_RIPPLE_EFFECT,
        ACH_SPRINKLER,
        ACH_STOMP,
        ACH_BLACKOUT,
        ACH_THE_RACCOONS,
        ACH_STOP_THE_ABDUCTION,
        ACH_KENTUCKY_DERBY,
        ACH_RAT_RACE,
        ACH_SPLIT_THE_COCONUTS,
        ACH_KEEPIE_UPPIE_KING,
        ACH_GOOD_AIR,
        TotalNumberOfAchievements,
    }

	// Use this for initialization
	void Awake ()
    {
        // Set in Awake so later Social calls in the scene reach SocialPlatformEditor instead of
        // the platform default.
        Social.Active = new SocialPlatformEditor();
    }
}

/// <summary>
/// Only ReportProgress and ReportScore return normally; every other member, including the localUser
/// getter and both Authenticate overloads, throws NotImplementedException, so code using this
/// platform must avoid them.
/// </summary>
public class SocialPlatformEditor : ISocialPlatform
{
    public ILocalUser localUser
    {
        get
        {
            throw new NotImplementedException();
        }
    }

    public void Authenticate(ILocalUser user, Action<bool, string> callback)
    {
        throw new NotImplementedException();
    }

    public void Authenticate(ILocalUser user, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public IAchievement CreateAchievement()
    {
        throw new NotImplementedException();
    }

    public ILeaderboard CreateLeaderboard()
    {
        throw new NotImplementedException();
    }

    public bool GetLoading(ILeaderboard board)
    {
        throw new NotImplementedException();
    }

    public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
    {
        throw new NotImplementedException();
    }

    public void LoadAchievements(Action<IAchievement[]> callback)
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

    public void LoadScores(string leaderboardID, Action<IScore[]> callback)
    {
        throw new NotImplementedException();
    }

    public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Ignores the ID and progress value and invokes the callback with true when one is given; a
    /// null callback, as the callers here pass, is allowed.
    /// </summary>
    public void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
        if(callback != null)
            callback(true);
    }

    /// <summary>
    /// As with ReportProgress, the score is not stored and the callback receives true.
    /// </summary>
    public void ReportScore(long score, string board, Action<bool> callback)
    {
        if (callback != null)
            callback(true);
    }

    public void ShowAchievementsUI()
    {
        throw new NotImplementedException();
    }

    public void ShowLeaderboardUI()
    {
        throw new NotImplementedException();
    }
}
