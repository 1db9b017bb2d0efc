// Stand-in for the Google Play Games Unity plugin (0.9.x; GooglePlayGames.PlayGamesPlatform, BasicApi, Android), written
// from its callers in this project. Sign-in succeeds locally; scores and achievement progress are kept in files under
// persistentDataPath/GooglePlayGames, given back and logged by its own screens (the local platform's work,
// UnityEngine/SocialPlatforms).
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
    public class PlayGamesPlatform : Local {
        internal const string Service = "GooglePlayGames";
        private static PlayGamesPlatform instance;

        private PlayGamesPlatform() : base(Service) { }

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        // Makes Play Games the platform behind UnityEngine.Social.
        public static PlayGamesPlatform Activate() {
            Social.Active = Instance;
            return Instance;
        }

        public void Authenticate(Action<bool> callback) { user.Authenticate(callback); }
        public bool IsAuthenticated() { return user.authenticated; }
        public void SignOut() { user.authenticated = false; }

        // An incremental achievement: the steps add up.
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback) {
            ReportProgress(achievementID, Progress(achievementID) + steps, callback);
        }
    }
}

namespace GooglePlayGames.BasicApi {
    public interface IPlayGamesClient { }

    public class DummyClient : IPlayGamesClient { }
}

namespace GooglePlayGames.Android {
    public class AndroidClient : GooglePlayGames.BasicApi.IPlayGamesClient { }
}
