// Stand-in for UnityEngine.Screen, ScreenOrientation, DeviceOrientation and SleepTimeout (Unity 4 API shape), written from their callers in this project.
namespace UnityEngine {
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public sealed class SleepTimeout {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // A landscape phone-like screen, 1024x768 at 160 dpi unless the host (or the game) calls SetResolution.
    public sealed class Screen {
        static int w = 1024, h = 768;

        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static float dpi { get { return 160f; } }
        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        internal static void Reset() {
            w = 1024; h = 768;
            orientation = ScreenOrientation.LandscapeLeft;
            autorotateToPortrait = autorotateToPortraitUpsideDown = false;
            autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
