// Stand-in for the Google+ native plugin (GooglePlusPlugin and its event manager GooglePlusPluginManager), written from its
// callers in this project. Answers come at once through the manager's events, as JSON arrays of
// {Id, UserName, FirstName, LastName, ProfilePicture, Email}. The player is a local user; friends are read from
// persistentDataPath/GooglePlus/friends.txt ("id<TAB>name" a line) when there is one; posts are kept in
// persistentDataPath/GooglePlus/posts.txt, a posted image copied beside it; leaderboard increments add up in the
// Play Games stand-in's scores.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class GooglePlusPluginManager {
    public static Action<string> getMeResultSucessfulEvent, getMeResultFailedEvent;
    public static Action<string> getFriendResultSucessfulEvent, getFriendResultFailedEvent;
    public static Action<string> getGameFriendsResultSucessfulEvent, getGameFriendsResultFailedEvent;
    public static Action<string> incrementLeaderboardResultSucessfulEvent, incrementLeaderboardResultFailedEvent;
    public static Action<string> incrementLeaderboardResultCastingErrorEvent;
}

public static class GooglePlusPlugin {
    const string Service = "GooglePlus";

    static void Raise(Action<string> e, string payload) { if (e != null) e(payload); }

    static string Users(IEnumerable<KeyValuePair<string, string>> users) {
        return JsonConvert.SerializeObject(users.Select(u => new Dictionary<string, string> {
            { "Id", u.Key }, { "UserName", u.Value }, { "FirstName", u.Value }, { "LastName", "" }, { "ProfilePicture", "" }, { "Email", "" } }));
    }

    public static void GetMe() {
        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            Raise(GooglePlusPluginManager.getMeResultSucessfulEvent, Users(new[] { new KeyValuePair<string, string>("local", "Local User") }));
        else
            Raise(GooglePlusPluginManager.getMeResultFailedEvent, "not signed in");
    }

    public static void GetFriend(string id) {
        var friends = StandInStore.Read(Service, "friends.txt").Where(kv => kv.Key == id).ToList();
        Raise(friends.Count > 0 ? GooglePlusPluginManager.getFriendResultSucessfulEvent : GooglePlusPluginManager.getFriendResultFailedEvent, friends.Count > 0 ? Users(friends) : "no such friend");
    }

    public static void GetGameFriends() {
        Raise(GooglePlusPluginManager.getGameFriendsResultSucessfulEvent, Users(StandInStore.Read(Service, "friends.txt")));
    }

    public static void PostText(string message) { Keep(message, ""); }

    public static void PostLink(string message, string url) { Keep(message, url); }

    // fileUrl is "file:" and a path; the image is kept as posts/<n>.png.
    public static void PostImage(string message, string fileUrl) {
        string dir = Path.Combine(Application.persistentDataPath, Service, "posts");
        Directory.CreateDirectory(dir);
        string kept = Path.Combine(dir, Directory.GetFiles(dir).Length + 1 + ".png");
        File.Copy(fileUrl.Substring("file:".Length), kept);
        Keep(message, kept);
    }

    static void Keep(string message, string attachment) {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, Service));
        File.AppendAllText(Path.Combine(Application.persistentDataPath, Service, "posts.txt"), message + "\t" + attachment + "\n");
    }

    public static void IncrementLeaderboard(string id, long value) {
        var p = GooglePlayGames.PlayGamesPlatform.Instance;
        p.LoadScores(id, scores => p.ReportScore((scores.Length > 0 ? scores[0].value : 0) + value, id, null));
        Raise(GooglePlusPluginManager.incrementLeaderboardResultSucessfulEvent, "Leaderboard " + id + " incremented by " + value);
    }
}
