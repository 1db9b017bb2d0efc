// Stand-in for Unity Ads (UnityEngine.Advertisements): not supported on this platform, so no video is ever ready.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static bool isSupported { get { return false; } }
        public static bool allowPrecache { get; set; }
        public static void Initialize(string appId) { }
        public static bool isReady(string zoneId) { return false; }

        public static void Show(string zoneId, ShowOptions options) {
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
        }
    }
}
