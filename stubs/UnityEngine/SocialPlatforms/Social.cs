// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity 4 API shape), written from its callers in this
// project. Social's calls go to Social.Active, by default a local platform (Game Center's place here) whose user signs in
// locally; see Local.cs.
using System;

namespace UnityEngine.SocialPlatforms {
    /// <summary>
    /// Declares the social-platform interfaces and a static Social class whose members each forward
    /// to Social.Active; the first read of Active with no platform assigned creates a Local, and
    /// assigning null makes the next read create a fresh one.
    /// </summary>
    public interface IUserProfile {
        string id { get; }
        string userName { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile {
        IUserProfile[] friends { get; }
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
    }

    public interface IScore {
        DateTime date { get; }
        int rank { get; }
        long value { get; }
        string userID { get; }
    }

    public interface IAchievement {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
        bool hidden { get; }
    }

    public interface IAchievementDescription {
        string id { get; }
        Texture2D image { get; }
        bool hidden { get; }
        int points { get; }
        string title { get; }
        string unachievedDescription { get; }
        string achievedDescription { get; }
    }

    public interface ISocialPlatform {
        ILocalUser localUser { get; }
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }
}

namespace UnityEngine {
    using UnityEngine.SocialPlatforms;

    public static class Social {
        private static ISocialPlatform active;

        public static ISocialPlatform Active {
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { Active.LoadScores(leaderboardID, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Active.LoadAchievementDescriptions(callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
    }
}
