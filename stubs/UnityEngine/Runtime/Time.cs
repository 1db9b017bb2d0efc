// Stand-in for UnityEngine.Time (Unity 4 API shape), written from its callers: driven by Engine.Step, deterministic.
namespace UnityEngine {

    public class Time {
        internal static double now, fixedNow, realtime;
        internal static float delta;
        internal static int frames;
        internal static bool inFixedUpdate;
        static float scale = 1f, fixedDelta = 0.02f;

        // Game time: advances by Engine.FrameStep * timeScale each frame (the fixed clock inside FixedUpdate).
        public static float time { get { return (float)(inFixedUpdate ? fixedNow : now); } }
        public static float deltaTime { get { return inFixedUpdate ? fixedDelta : delta; } }
        public static float fixedDeltaTime { get { return fixedDelta; } set { fixedDelta = value; } }
        public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
        // Advances by Engine.FrameStep each frame, whatever the timeScale.
        public static float realtimeSinceStartup { get { return (float)realtime; } }
        public static int frameCount { get { return frames; } }

        internal static void Reset() {
            now = fixedNow = realtime = 0; delta = 0f; frames = 0; inFixedUpdate = false; scale = 1f; fixedDelta = 0.02f;
        }
    }
}
