// Stand-in for the Facebook SDK for Unity (6.x API shape: FB, FBResult, Facebook.HttpMethod), written from its callers in
// this project. Sign-in succeeds locally (user "local"). The Graph API keeps what it is told: a POST to a path is kept in
// persistentDataPath/Facebook/<path>.txt (one JSON object a line; an uploaded image is kept as a file beside it and named
// by its "image" field), a GET of the path gives back {"data": [...]}; "me" is the local user and "me/friends" is read
// from persistentDataPath/Facebook/friends.txt ("id<TAB>name" a line) when there is one, as is a friend's own path. The
// request dialog (AppRequest) keeps what it was asked in persistentDataPath/Facebook/apprequests.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Facebook;

namespace Facebook {
    public enum HttpMethod { GET, POST }
    public delegate void FacebookDelegate(FBResult result);
    public delegate void InitDelegate();
}

public class FBResult {
    public FBResult(string text, string error = null) { Text = text; Error = error; }
    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB {
    static string Dir { get { return Path.Combine(Application.persistentDataPath, "Facebook"); } }

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    /// <summary>
    /// A fixed string while logged in; the SDK's token is issued by Facebook at sign-in.
    /// </summary>
    public static string AccessToken { get { return IsLoggedIn ? "local-access-token" : ""; } }

    public static void Init(InitDelegate onInitComplete) {
        IsInitialized = true;
        if (onInitComplete != null) onInitComplete();
    }

    /// <summary>
    /// Scope is ignored and no dialog shows; the SDK asks the player to grant the listed
    /// permissions.
    /// </summary>
    public static void Login(string scope = "", FacebookDelegate callback = null) {
        IsLoggedIn = true;
        if (callback != null) callback(new FBResult("{\"access_token\":\"" + AccessToken + "\"}"));
    }

    public static void Logout() { IsLoggedIn = false; }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null) {
        var fields = (formData ?? new Dictionary<string, string>()).ToDictionary(kv => kv.Key, kv => (object)kv.Value);
        Answer(query, method, fields, callback);
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData) {
        Answer(query, method, Fields(formData), callback);
    }

    // The request dialog, where the player picks the friends to invite: what the game asked is kept as a POST to
    // "apprequests". Only the parameters the game passes.
    public static void AppRequest(string message, string title = "") {
        Answer("apprequests", HttpMethod.POST, new Dictionary<string, object> { { "message", message }, { "title", title } }, null);
    }

    static void Answer(string query, HttpMethod method, Dictionary<string, object> fields, FacebookDelegate callback) {
        // The callback runs before this returns; the SDK calls it only when the web request ends.
        FBResult result = IsLoggedIn ? Graph(query.Split('?')[0].Trim('/'), method, fields) : new FBResult("", "not logged in");
        if (callback != null) callback(result);
    }

    static FBResult Graph(string path, HttpMethod method, Dictionary<string, object> fields) {
        string file = Path.Combine(Dir, path.Replace('/', '_') + ".txt");
        if (method == HttpMethod.POST) {
            Directory.CreateDirectory(Dir);
            foreach (var kv in fields.Where(kv => kv.Value is byte[]).ToList()) {
                string image = Path.Combine(Dir, path.Replace('/', '_') + "_" + DateTime.Now.Ticks + ".png");
                File.WriteAllBytes(image, (byte[])kv.Value);
                fields[kv.Key] = image;
            }
            File.AppendAllText(file, JsonConvert.SerializeObject(fields) + "\n");
            return new FBResult("{\"id\":\"" + path + "_" + File.ReadAllLines(file).Length + "\"}");
        }
        var friends = Read(Path.Combine(Dir, "friends.txt")).Select(l => User(l.Split('\t')[0], l.Split('\t').Last())).ToList();
        var user = path == "me" ? User("local", "Local User") : friends.FirstOrDefault(f => (string)f["id"] == path);
        if (user != null) return new FBResult(JsonConvert.SerializeObject(user));
        IEnumerable<object> data = path == "me/friends" ? friends
            : Read(file).Select(l => (object)JsonConvert.DeserializeObject<Dictionary<string, object>>(l));
        return new FBResult(JsonConvert.SerializeObject(new Dictionary<string, object> { { "data", data.ToList() } }));
    }

    static string[] Read(string file) { return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Length > 0).ToArray() : new string[0]; }

    static Dictionary<string, object> User(string id, string name) {
        return new Dictionary<string, object> { { "id", id }, { "name", name }, { "first_name", name.Split(' ')[0] }, { "last_name", name.Contains(' ') ? name.Substring(name.IndexOf(' ') + 1) : "" } };
    }

    // The fields of a form, read back from its body: text as strings, files as bytes.
    static Dictionary<string, object> Fields(WWWForm form) {
        var fields = new Dictionary<string, object>();
        string text = Encoding.Latin1.GetString(form.data);
        if (!text.StartsWith("--")) {
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                fields[Uri.UnescapeDataString(pair.Split('=')[0])] = Uri.UnescapeDataString(pair.Substring(pair.IndexOf('=') + 1));
            return fields;
        }
        string boundary = text.Substring(0, text.IndexOf("\r\n"));
        foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None).Where(p => p.Contains("\r\n\r\n"))) {
            string head = part.Substring(0, part.IndexOf("\r\n\r\n"));
            string value = part.Substring(head.Length + 4, part.Length - head.Length - 6);
            string name = head.Split(new[] { "name=\"" }, StringSplitOptions.None)[1].Split('"')[0];
            fields[name] = head.Contains("filename=") ? (object)Encoding.Latin1.GetBytes(value) : Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
        }
        return fields;
    }
}
