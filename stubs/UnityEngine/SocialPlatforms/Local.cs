// Stand-in for Unity's local social platform (UnityEngine.SocialPlatforms.Local, Social.Active by default): the user signs
// in locally; scores and achievement progress are kept in files under persistentDataPath/Social and given back; friends
// are read from persistentDataPath/Social/friends.txt ("id<TAB>name" a line) when there is one. Its own leaderboard and
// achievement screens log what it holds: each leaderboard with the player's score, each achievement with its progress.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SocialPlatforms {
    // What a stand-in was told, kept in persistentDataPath/<service>/<file>, one "key<TAB>value" a line.
    internal static class StandInStore {
        static string PathOf(string service, string file) { return Path.Combine(Application.persistentDataPath, service, file); }

        public static Dictionary<string, string> Read(string service, string file) {
            var d = new Dictionary<string, string>();
            string p = PathOf(service, file);
            if (File.Exists(p))
                foreach (string line in File.ReadAllLines(p)) {
                    int t = line.IndexOf('\t');
                    // A line with no tab, or whose tab comes first, is skipped; when a key
                    // repeats, its last line wins.
                    if (t > 0) d[line.Substring(0, t)] = line.Substring(t + 1);
                }
            return d;
        }

        // A null value removes the key.
        public static void Write(string service, string file, string key, string value) {
            var d = Read(service, file);
            if (value == null) d.Remove(key); else d[key] = value;
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, service));
            File.WriteAllLines(PathOf(service, file), d.Select(kv => kv.Key + "\t" + kv.Value));
        }

        public static double Number(Dictionary<string, string> d, string key) {
            string v;
            // A missing key counts as 0; a value that is not a number makes double.Parse throw a
            // FormatException.
            return d.TryGetValue(key, out v) ? double.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : 0;
        }

        public static string Text(double v) { return v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }

    internal class UserProfile : IUserProfile {
        public string id { get; set; }
        public string userName { get; set; }
        public Texture2D image { get { return null; } }
    }

    internal class LocalScore : IScore {
        public DateTime date { get; set; }
        public int rank { get; set; }
        public long value { get; set; }
        public string userID { get; set; }
    }

    internal class LocalAchievement : IAchievement, IAchievementDescription {
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100; } }
        public bool hidden { get { return false; } }
        public Texture2D image { get { return null; } }
        public int points { get { return 0; } }
        public string title { get { return id; } }
        public string unachievedDescription { get { return id; } }
        public string achievedDescription { get { return id; } }

        // One per achievement the service was told of (id -> percent).
        public static LocalAchievement[] From(Dictionary<string, string> d) {
            // Progress is capped at 100 only here, on reading: reporting 150 stores 150, which
            // Progress gives back, while LoadAchievements gives 100 and completed true.
            return d.Keys.Select(k => new LocalAchievement { id = k, percentCompleted = Math.Min(100, StandInStore.Number(d, k)) }).ToArray();
        }
    }

    internal class LocalUser : UserProfile, ILocalUser {
        public bool authenticated;
        public IUserProfile[] friends { get; private set; }

        public LocalUser() { id = "local"; userName = "Local User"; friends = new IUserProfile[0]; }

        public void Authenticate(Action<bool> callback) {
            authenticated = true;
            if (callback != null) callback(true);
        }

        public void LoadFriends(Action<bool> callback) {
            friends = StandInStore.Read(Local.Folder, "friends.txt").Select(kv => (IUserProfile)new UserProfile { id = kv.Key, userName = kv.Value }).ToArray();
            // Friends load whether or not the user signed in; the callback gets false before
            // Authenticate.
            if (callback != null) callback(authenticated);
        }
    }

    public class Local : ISocialPlatform {
        internal const string Folder = "Social";
        internal readonly LocalUser user = new LocalUser();
        private readonly string Service;

        public Local() : this(Folder) { }
        internal Local(string service) { Service = service; }

        public ILocalUser localUser { get { return user; } }

        // The service's own screens show (log) what it holds.
        public void ShowLeaderboardUI() {
            foreach (var kv in StandInStore.Read(Service, "scores.txt")) Debug.Log(Service + " leaderboard " + kv.Key + ": " + user.userName + " " + kv.Value);
        }

        public void ShowAchievementsUI() {
            foreach (LocalAchievement a in LocalAchievement.From(StandInStore.Read(Service, "achievements.txt")))
                Debug.Log(Service + " achievement " + a.id + ": " + StandInStore.Text(a.percentCompleted) + "%");
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback) {
            var d = StandInStore.Read(Service, "scores.txt");
            // Each board holds only its last reported score, so this gives at most one score,
            // ranked 1, for the local user and dated now.
            IScore[] scores = d.ContainsKey(leaderboardID)
                ? new IScore[] { new LocalScore { date = DateTime.Now, rank = 1, value = (long)StandInStore.Number(d, leaderboardID), userID = user.id } }
                : new IScore[0];
            if (callback != null) callback(scores);
        }

        public void ReportScore(long score, string board, Action<bool> callback) {
            StandInStore.Write(Service, "scores.txt", board, score.ToString());
            if (callback != null) callback(true);
        }

        public void LoadAchievements(Action<IAchievement[]> callback) {
            if (callback != null) callback(LocalAchievement.From(StandInStore.Read(Service, "achievements.txt")));
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) {
            if (callback != null) callback(LocalAchievement.From(StandInStore.Read(Service, "achievements.txt")));
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            StandInStore.Write(Service, "achievements.txt", achievementID, StandInStore.Text(progress));
            if (callback != null) callback(true);
        }

        internal double Progress(string achievementID) { return StandInStore.Number(StandInStore.Read(Service, "achievements.txt"), achievementID); }
    }
}
