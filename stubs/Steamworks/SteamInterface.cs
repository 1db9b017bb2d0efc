// Stand-in for the Steam wrapper's Steamworks.SteamInterface.Stats, written from its callers in this project. Every
// achievement name is known; unlocked achievements are kept in persistentDataPath/Steam/achievements.txt and given back.
using UnityEngine.SocialPlatforms;

namespace Steamworks {
    public static class SteamInterface {
        public static class Stats {
            const string Service = "Steam";

            public static bool GetAchievement(string name, out bool achieved) {
                achieved = StandInStore.Read(Service, "achievements.txt").ContainsKey(name);
                return true;
            }

            public static bool SetAchievement(string name) {
                StandInStore.Write(Service, "achievements.txt", name, "unlocked");
                return true;
            }

            public static bool ClearAchievement(string name) {
                StandInStore.Write(Service, "achievements.txt", name, null);
                return true;
            }

            public static bool StoreStats() { return true; }
        }
    }
}
