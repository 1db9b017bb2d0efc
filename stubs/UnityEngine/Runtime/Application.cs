// Stand-in for UnityEngine.Application (Unity 4 API shape), written from its callers: paths from Engine, levels from Engine's scene table.
using System;
using System.IO;

namespace UnityEngine {

    public sealed class Application {
        static string defaultDataPath;

        // Engine.DataPath, else the repository's 001_Assets/src/Assets found above the program's folder.
        public static string dataPath {
            get {
                if (!string.IsNullOrEmpty(Engine.DataPath)) return Engine.DataPath;
                if (defaultDataPath == null) {
                    defaultDataPath = Path.GetFullPath("Assets");
                    for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent) {
                        string candidate = Path.Combine(d.FullName, "001_Assets", "src", "Assets");
                        if (Directory.Exists(candidate)) { defaultDataPath = candidate; break; }
                    }
                }
                return defaultDataPath;
            }
        }
        // Engine.PersistentDataPath, else ~/.rusher; the folder exists, as in Unity.
        public static string persistentDataPath {
            get {
                string p = !string.IsNullOrEmpty(Engine.PersistentDataPath) ? Engine.PersistentDataPath
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rusher");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string streamingAssetsPath {
            get { return !string.IsNullOrEmpty(Engine.StreamingAssetsPath) ? Engine.StreamingAssetsPath : dataPath + "/StreamingAssets"; }
        }

        public static void LoadLevel(string name) { Engine.LoadLevel(Engine.SceneIndex(name), name, false, null); }
        public static void LoadLevel(int index) { Engine.LoadLevel(index, null, false, null); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevelAsync(name, false); }
        public static void LoadLevelAdditive(string name) { Engine.LoadLevel(Engine.SceneIndex(name), name, true, null); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.LoadLevelAsync(name, true); }
        public static bool CanStreamedLevelBeLoaded(string levelName) { return Engine.SceneIndex(levelName) >= 0; }

        public static string loadedLevelName { get { return Engine.loadedLevelName; } }
        public static bool isLoadingLevel { get { return Engine.IsLoadingLevel; } }

        // Sets Engine.QuitRequested after sending OnApplicationQuit.
        public static void Quit() { Engine.Quit(); }

        /// <summary>
        /// platform, isEditor, systemLanguage and internetReachability are fixed values here,
        /// whereas Unity reports the running platform, whether it runs in the editor, the device's
        /// language and the actual connection.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        // The stand-in has no build to verify.
        public static bool genuine { get { return false; } }
        public static bool genuineCheckAvailable { get { return false; } }
        /// <summary>
        /// Only stored: nothing in level loading reads it, whereas Unity uses it to pace background
        /// loads.
        /// </summary>
        public static ThreadPriority backgroundLoadingPriority { get; set; }
    }
}
