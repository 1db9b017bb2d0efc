// Stand-in for UnityEngine.Resources and TextAsset (Unity 4 API shape), written from their callers: files under Application.dataPath/Resources, placeholders for art that does not ship.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
    public class TextAsset : Object {
        byte[] data = new byte[0];

        public TextAsset() { }
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data ?? new byte[0]; }

        public string text {
            get {
                using (StreamReader r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) return r.ReadToEnd();
            }
        }
    }

    public sealed class Resources {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        // A file (any extension; each path part matched ignoring case) is a TextAsset, or a decoded Texture2D for a texture
        // request on a png/jpg. With no file: null for TextAsset or untyped requests, else a blank placeholder of the asked type.
        public static Object Load(string path, Type systemTypeInstance) {
            if (string.IsNullOrEmpty(path)) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string key = (Application.dataPath ?? "") + "|" + path.Replace('\\', '/').ToLowerInvariant() + "|" + type.FullName;
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached != null) return cached;

            Object asset = null;
            string file = Find(path, typeof(Texture).IsAssignableFrom(type));
            bool textRequest = type.IsAssignableFrom(typeof(TextAsset));
            if (file != null && textRequest) {
                asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            } else if (file != null && type.IsAssignableFrom(typeof(Texture2D)) && IsImage(file)) {
                Texture2D t = new Texture2D(4, 4);
                if (t.LoadImage(File.ReadAllBytes(file))) { t.name = Path.GetFileNameWithoutExtension(file); asset = t; }
            }
            if (asset == null && !textRequest) asset = Placeholder(path, type);
            if (asset != null) cache[key] = asset;
            return asset;
        }

        static bool IsImage(string file) {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".png" || ext == ".jpg" || ext == ".jpeg";
        }

        // The file for a resource path, or null.
        static string Find(string path, bool preferImage) {
            string dir = Path.Combine(Application.dataPath ?? "", "Resources");
            string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            for (int i = 0; i < parts.Length - 1; i++) {
                if (!Directory.Exists(dir)) return null;
                string next = null;
                foreach (string d in Sorted(Directory.GetDirectories(dir)))
                    if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                if (next == null) return null;
                dir = next;
            }
            if (!Directory.Exists(dir)) return null;
            string last = parts[parts.Length - 1], found = null;
            foreach (string f in Sorted(Directory.GetFiles(dir))) {
                string n = Path.GetFileName(f);
                if (n.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                if (!string.Equals(Path.GetFileNameWithoutExtension(n), last, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(n, last, StringComparison.OrdinalIgnoreCase)) continue;
                if (!preferImage || IsImage(f)) return f;
                if (found == null) found = f;
            }
            return found;
        }

        static string[] Sorted(string[] names) { Array.Sort(names, StringComparer.Ordinal); return names; }

        // A blank asset of the asked type, named after the path (a prefab after its last part, as Unity names prefabs).
        static Object Placeholder(string path, Type type) {
            Object o;
            if (type.IsAssignableFrom(typeof(Texture2D))) o = new Texture2D(4, 4);
            else if (type == typeof(GameObject)) {
                string[] parts = path.Split('/');
                return GameObject.CreatePrefab(parts[parts.Length - 1]);
            }
            else if (type == typeof(Material)) o = new Material(Shader.Find("Diffuse"));
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
            else if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
                     && type.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(type);
            else return null;
            o.name = path;
            return o;
        }

        public static void UnloadAsset(Object assetToUnload) {
            List<string> gone = new List<string>();
            foreach (KeyValuePair<string, Object> kv in cache) if (ReferenceEquals(kv.Value, assetToUnload)) gone.Add(kv.Key);
            foreach (string k in gone) cache.Remove(k);
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        // Editor only in Unity: null in a player.
        public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }

        // A blank asset of the asked type named after the file (e.g. Font "Arial").
        public static Object GetBuiltinResource(Type type, string path) {
            string key = "builtin|" + path + "|" + type.FullName;
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached != null) return cached;
            Object o = Placeholder(Path.GetFileNameWithoutExtension(path), type);
            if (o != null) cache[key] = o;
            return o;
        }

        internal static void Reset() { cache.Clear(); }
    }
}
