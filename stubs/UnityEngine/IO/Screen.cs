// Stand-in for UnityEngine.Screen, ScreenOrientation and SleepTimeout (Unity 4 API shape), written from their callers in this project.
namespace UnityEngine {
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public sealed class SleepTimeout {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // A landscape phone-like screen, 1024x768 at 160 dpi.
    public sealed class Screen {
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        public static float dpi { get { return 160f; } }

        /// <summary>
        /// Setting orientation only stores the value. Width and height stay 1024 by 768, whereas
        /// Unity swaps them when the screen turns to portrait.
        /// </summary>
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        internal static void Reset() {
            orientation = ScreenOrientation.LandscapeLeft;
            autorotateToPortrait = autorotateToPortraitUpsideDown = false;
            autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
