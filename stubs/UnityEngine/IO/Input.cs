// Stand-in for UnityEngine.Input, Touch and TouchPhase (Unity 4 API shape), written from their callers in this project; fed by HostInput.
using System.Collections.Generic;

namespace UnityEngine {
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch {
        internal int m_FingerId;
        internal Vector2 m_Position, m_DeltaPosition;
        internal float m_DeltaTime;
        internal int m_TapCount;
        internal TouchPhase m_Phase;

        public int fingerId { get { return m_FingerId; } }
        public Vector2 position { get { return m_Position; } }
        public Vector2 deltaPosition { get { return m_DeltaPosition; } }
        public float deltaTime { get { return m_DeltaTime; } }
        public int tapCount { get { return m_TapCount; } }
        public TouchPhase phase { get { return m_Phase; } }
    }

    public static class Input {
        static bool multiTouch = true;

        // The touches of this frame only (queued by the host for this frame).
        public static Touch[] touches {
            get {
                List<Touch> all = HostInput.current;
                int n = multiTouch ? all.Count : System.Math.Min(1, all.Count);
                Touch[] r = new Touch[n];
                for (int i = 0; i < n; i++) r[i] = all[i];
                return r;
            }
        }
        public static int touchCount { get { return multiTouch ? HostInput.current.Count : System.Math.Min(1, HostInput.current.Count); } }
        public static bool multiTouchEnabled { get { return multiTouch; } set { multiTouch = value; } }

        // The mouse follows finger 0.
        public static Vector3 mousePosition { get { return new Vector3(HostInput.mousePos.x, HostInput.mousePos.y, 0f); } }
        /// <summary>
        /// Only button 0 ever reads as down here. Unity also reports buttons 1 and 2, which this
        /// stub always gives as false.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && HostInput.mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && HostInput.mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && HostInput.mouseUp; }

        public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 ? HostInput.mouseHeld : HostInput.keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Mouse0 ? HostInput.mouseDown : HostInput.keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Mouse0 ? HostInput.mouseUp : HostInput.keysUp.Contains(key); }
        public static bool anyKey { get { return HostInput.keysHeld.Count > 0 || HostInput.mouseHeld; } }
        public static bool anyKeyDown { get { return HostInput.keysDown.Count > 0 || HostInput.mouseDown; } }

        // The host has no joystick and no accelerometer: axes at 0, buttons up, no tilt.
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }

        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static string[] GetJoystickNames() { return new string[0]; }

        internal static void Reset() { multiTouch = true; }
    }
}
