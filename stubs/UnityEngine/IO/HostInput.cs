// Stand-in host side of UnityEngine.Input (no Unity counterpart): the Player and the tests queue touches, keys and typed text here.
using System.Collections.Generic;

namespace UnityEngine {
    public static class HostInput {
        struct Queued { public int finger; public Vector2 pos; public TouchPhase phase; }

        // Each entry is one future frame; a finger (or a key) appears at most once per frame, later ones go to later frames.
        static readonly List<List<Queued>> pendingTouches = new List<List<Queued>>();
        static readonly List<List<KeyCode>> pendingKeys = new List<List<KeyCode>>();
        static readonly Dictionary<int, Vector2> lastPos = new Dictionary<int, Vector2>();
        static readonly Dictionary<int, int> tapCounts = new Dictionary<int, int>();
        static readonly Dictionary<int, int> lastEndFrame = new Dictionary<int, int>();
        static int frame;

        internal static readonly List<Touch> current = new List<Touch>();
        internal static Vector2 mousePos;
        internal static bool mouseHeld, mouseDown, mouseUp;
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        // Queue a touch for the next frame (Unity screen coordinates: origin bottom-left, y up).
        public static void Touch(int fingerId, float x, float y, TouchPhase phase) {
            int i = 0;
            while (i < pendingTouches.Count && pendingTouches[i].Exists(q => q.finger == fingerId)) i++;
            if (i == pendingTouches.Count) pendingTouches.Add(new List<Queued>());
            pendingTouches[i].Add(new Queued { finger = fingerId, pos = new Vector2(x, y), phase = phase });
        }

        // The key goes down in the next frame (held that frame) and up in the frame after.
        public static void Key(KeyCode k) {
            int i = 0;
            while (KeyAt(i, k) || (i == 0 ? keysHeld.Contains(k) : KeyAt(i - 1, k))) i++;
            while (pendingKeys.Count <= i) pendingKeys.Add(new List<KeyCode>());
            pendingKeys[i].Add(k);
        }

        static bool KeyAt(int i, KeyCode k) { return i < pendingKeys.Count && pendingKeys[i].Contains(k); }

        // The on-screen keyboard: the open TouchScreenKeyboard gets the text and is done.
        public static void Type(string text) { TouchScreenKeyboard.HostType(text); }

        // Called by Engine.Step at the start of each frame.
        internal static void NextFrame() {
            frame++;
            current.Clear();
            mouseDown = mouseUp = false;
            List<Queued> now = Pop(pendingTouches);
            if (now != null) foreach (Queued q in now) {
                Vector2 prev;
                bool hadPrev = lastPos.TryGetValue(q.finger, out prev);
                int taps;
                if (q.phase == TouchPhase.Began) {
                    int ended;
                    bool quick = lastEndFrame.TryGetValue(q.finger, out ended) && (frame - ended) * Engine.FrameStep <= 0.5f
                        && hadPrev && (q.pos - prev).magnitude <= 40f;
                    taps = quick && tapCounts.ContainsKey(q.finger) ? tapCounts[q.finger] + 1 : 1;
                    tapCounts[q.finger] = taps;
                } else if (!tapCounts.TryGetValue(q.finger, out taps)) taps = 1;
                Touch t = new Touch();
                t.m_FingerId = q.finger;
                t.m_Position = q.pos;
                t.m_DeltaPosition = q.phase != TouchPhase.Began && hadPrev ? q.pos - prev : Vector2.zero;
                t.m_DeltaTime = Engine.FrameStep;
                t.m_TapCount = taps;
                t.m_Phase = q.phase;
                current.Add(t);
                lastPos[q.finger] = q.pos;
                if (q.phase == TouchPhase.Ended) lastEndFrame[q.finger] = frame;
                else if (q.phase == TouchPhase.Canceled) { lastEndFrame.Remove(q.finger); tapCounts.Remove(q.finger); }
                if (q.finger == 0) {
                    mousePos = q.pos;
                    if (q.phase == TouchPhase.Ended || q.phase == TouchPhase.Canceled) {
                        if (mouseHeld) mouseUp = true;
                        mouseHeld = false;
                    } else {
                        if (!mouseHeld) mouseDown = true;
                        mouseHeld = true;
                    }
                }
            }

            keysUp.Clear();
            keysUp.UnionWith(keysHeld);
            keysHeld.Clear();
            keysDown.Clear();
            List<KeyCode> keys = Pop(pendingKeys);
            if (keys != null) { keysDown.UnionWith(keys); keysHeld.UnionWith(keys); }
        }

        static List<T> Pop<T>(List<List<T>> queue) {
            if (queue.Count == 0) return null;
            List<T> first = queue[0];
            queue.RemoveAt(0);
            return first;
        }

        // Forget all input (and the IO caches: prefs, resources, keyboard, screen) — called by Engine.Reset.
        public static void Reset() {
            pendingTouches.Clear(); pendingKeys.Clear(); lastPos.Clear(); tapCounts.Clear(); lastEndFrame.Clear();
            current.Clear(); keysHeld.Clear(); keysDown.Clear(); keysUp.Clear();
            mousePos = Vector2.zero; mouseHeld = mouseDown = mouseUp = false;
            frame = 0;
            Input.Reset();
            TouchScreenKeyboard.Reset();
            Screen.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
        }
    }
}
