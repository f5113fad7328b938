// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms), a sign-in service here that never signs anyone in.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        IAchievement CreateAchievement();
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        ILeaderboard CreateLeaderboard();
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void Authenticate(ILocalUser user, Action<bool> callback);
        void Authenticate(ILocalUser user, Action<bool, string> callback);
        void LoadFriends(ILocalUser user, Action<bool> callback);
        void LoadScores(ILeaderboard board, Action<bool> callback);
        bool GetLoading(ILeaderboard board);
    }

    /// <summary>
    /// Unity's IUserProfile also has isFriend, state and image; only userName and id exist here.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    /// <summary>
    /// Unity's ILocalUser also has Authenticate, LoadFriends, friends and underage; only
    /// authenticated exists here.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }

    /// <summary>
    /// These four have no members here, while Unity's carry data and calls such as
    /// IAchievement.ReportProgress and ILeaderboard.LoadScores.
    /// </summary>
    public interface IAchievement { }
    public interface IAchievementDescription { }
    public interface IScore { }
    public interface ILeaderboard { }

    /// <summary>The default Social.Active: no user is signed in and every request is refused (callbacks get false, loads
    /// get nothing). Stand-in-only: Reports lists each refused progress report (achievement id, progress), oldest first.</summary>
    public sealed class SignedOutPlatform : ISocialPlatform
    {
        private sealed class NoUser : ILocalUser
        {
            public string userName => "";
            public string id => "0";
            public bool authenticated => false;
        }

        private readonly NoUser user = new NoUser();
        public readonly List<KeyValuePair<string, double>> Reports = new List<KeyValuePair<string, double>>();

        public ILocalUser localUser => user;
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => callback?.Invoke(new IUserProfile[0]);
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Reports.Add(new KeyValuePair<string, double>(achievementID, progress));
            callback?.Invoke(false);
        }
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => callback?.Invoke(new IAchievementDescription[0]);
        public void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(new IAchievement[0]);
        public IAchievement CreateAchievement() => null;
        public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
        public void LoadScores(string leaderboardID, Action<IScore[]> callback) => callback?.Invoke(new IScore[0]);
        public ILeaderboard CreateLeaderboard() => null;
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
        public void Authenticate(ILocalUser user, Action<bool> callback) => callback?.Invoke(false);
        public void Authenticate(ILocalUser user, Action<bool, string> callback) => callback?.Invoke(false, "No user is signed in.");
        public void LoadFriends(ILocalUser user, Action<bool> callback) => callback?.Invoke(false);
        public void LoadScores(ILeaderboard board, Action<bool> callback) => callback?.Invoke(false);
        public bool GetLoading(ILeaderboard board) => false;
    }
}

namespace UnityEngine
{
    /// <summary>Unity's Social: forwards to Active, which is a SignedOutPlatform until the game sets another (setting null restores a fresh one).</summary>
    public static class Social
    {
        private static ISocialPlatform active;

        public static ISocialPlatform Active { get => active ??= new SignedOutPlatform(); set => active = value; }
        public static ILocalUser localUser => Active.localUser;
        /// <summary>
        /// Unity's Social forwards more calls too, such as ReportScore, LoadScores and
        /// ShowAchievementsUI; only localUser and ReportProgress exist here.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
    }
}
