using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Rusher.Tests
{
    // Shared set-up: a fresh engine whose Assets folder is the game's, or the tests' own data folder.
    static class TestWorld
    {
        public static string RepoRoot { get { return Path.GetFullPath(Path.Combine(ThisDir(), "..", "..")); } }
        public static string GameAssets { get { return Path.Combine(RepoRoot, "001_Assets", "src", "Assets"); } }
        public static string TestData { get { return Path.Combine(ThisDir(), "Data"); } }

        public static void Start(string dataPath)
        {
            Engine.Reset();
            Engine.DataPath = dataPath;
        }

        // A fresh copy of the built seed database where the game keeps the player's save (Constants.RUSHER_DB). The old file
        // is unlinked first: a connection or a background read the last test left open keeps it, not the new copy.
        public static string FreshSave()
        {
            File.Delete(Constants.RUSHER_DB);
            File.Delete(Constants.RUSHER_DB + "-journal");
            // File.Copy does not overwrite, so this only succeeds because the deletes above ran
            // first.
            File.Copy(Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets", "Rusher.db"), Constants.RUSHER_DB);
            return Constants.RUSHER_DB;
        }

        // A touch in GUI coordinates (origin top-left, y down, as the widgets are laid out).
        public static void Touch(int finger, float x, float y, TouchPhase phase)
        {
            // Host input counts y up from the bottom. With Screen.height 800, a GUI y of 100
            // becomes 700.
            HostInput.Touch(finger, x, Screen.height - y, phase);
        }

        /// <summary>
        /// CallerFilePath is filled in at compile time, so these paths follow the source tree, not
        /// the build output folder.
        /// </summary>
        static string ThisDir([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }
    }
}
