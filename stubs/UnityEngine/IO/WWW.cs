// Stand-in for UnityEngine.WWW, WWWForm, AssetBundle and Caching (Unity 4 API shape), written from their callers: local files only, no network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
    public sealed class WWW : IDisposable {
        byte[] data = new byte[0];
        string err;

        public WWW(string url) { Fetch(url); }
        /// <summary>
        /// The form is ignored here, so nothing is sent; Unity's WWW sends it as a POST request.
        /// </summary>
        public WWW(string url, WWWForm form) { Fetch(url); }

        // Completes at once: "file:" URLs and plain paths are read from disk; http(s) fails as with no network (never contacted).
        void Fetch(string url) {
            if (string.IsNullOrEmpty(url)) { err = "Empty URL"; return; }
            Uri uri;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
                string host = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : url;
                err = "Could not resolve host: " + host;
                return;
            }
            string path = url;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) {
                path = url.Substring(5);
                if (path.StartsWith("//")) path = path.Substring(2);
                if (!File.Exists(path)) path = Uri.UnescapeDataString(path);
            } else if (url.Contains("://")) {
                err = "Unsupported URL protocol: " + url;
                return;
            }
            if (!File.Exists(path)) { err = "Couldn't open file " + path; return; }
            data = File.ReadAllBytes(path);
        }

        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get { return err; } }
        public byte[] bytes { get { return data; } }

        public string text {
            get {
                using (StreamReader r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) return r.ReadToEnd();
            }
        }

        // A new texture each time: the decoded image, or a blank 8x8 one when the bytes are no image.
        public Texture2D texture {
            get {
                Texture2D t = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                LoadImageIntoTexture(t);
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(data); }

        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

        // No asset bundle can be had here.
        public AssetBundle assetBundle { get { return null; } }

        public static WWW LoadFromCacheOrDownload(string url, int version) {
            WWW w = new WWW(url);
            // Every result is a failure here: a read error is kept, and a file that was read is
            // still rejected and emptied, so no bundle is ever loaded, unlike Unity, which
            // downloads or caches the bundle.
            if (w.err == null) { w.err = "Cannot load the AssetBundle at " + url + ": not an AssetBundle"; w.data = new byte[0]; }
            return w;
        }

        public void Dispose() { }
    }

    public sealed class WWWForm {
        struct Field { public string name, fileName, mimeType; public byte[] value; public bool binary; }
        readonly List<Field> fields = new List<Field>();
        static readonly string boundary = "----UnityStandInBoundary";

        public void AddField(string fieldName, string value) {
            fields.Add(new Field { name = fieldName, value = Encoding.UTF8.GetBytes(value ?? "") });
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) {
            fields.Add(new Field { name = fieldName, value = contents ?? new byte[0], fileName = fileName, mimeType = mimeType, binary = true });
        }

        // url-encoded fields, or multipart/form-data once binary data was added.
        public byte[] data {
            get {
                MemoryStream m = new MemoryStream();
                if (!fields.Exists(f => f.binary)) {
                    for (int i = 0; i < fields.Count; i++) {
                        string part = (i > 0 ? "&" : "") + Uri.EscapeDataString(fields[i].name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(fields[i].value));
                        byte[] b = Encoding.UTF8.GetBytes(part);
                        m.Write(b, 0, b.Length);
                    }
                    return m.ToArray();
                }
                foreach (Field f in fields) {
                    StringBuilder h = new StringBuilder();
                    h.Append("--").Append(boundary).Append("\r\n");
                    h.Append("Content-Disposition: form-data; name=\"").Append(f.name).Append('"');
                    if (f.binary) h.Append("; filename=\"").Append(f.fileName ?? f.name + ".dat").Append('"');
                    h.Append("\r\nContent-Type: ").Append(f.binary ? (f.mimeType ?? "application/octet-stream") : "text/plain; charset=\"utf-8\"").Append("\r\n\r\n");
                    byte[] hb = Encoding.UTF8.GetBytes(h.ToString());
                    m.Write(hb, 0, hb.Length);
                    m.Write(f.value, 0, f.value.Length);
                    m.WriteByte(13); m.WriteByte(10);
                }
                byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                m.Write(end, 0, end.Length);
                return m.ToArray();
            }
        }
    }

    // Inert: no bundle is ever loaded.
    public sealed class AssetBundle : Object {
        public Object Load(string name) { return null; }
        public Object Load(string name, Type type) { return null; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class Caching {
        public static bool ready { get { return true; } }
        /// <summary>
        /// Nothing is ever cached in this stub, so this is always false; in Unity it reports
        /// whether that version is in the cache.
        /// </summary>
        public static bool IsVersionCached(string url, int version) { return false; }
    }
}
