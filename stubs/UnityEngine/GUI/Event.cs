// Stand-in for UnityEngine.Event and EventType (Unity 4 API shape), written from their callers in this project.
namespace UnityEngine {
    public enum EventType { KeyDown = 4, Repaint = 7 }

    // The GUI event of the current frame: a key press when a key went down this frame, a repaint otherwise (set by GUI.BeginFrame).
    public class Event {
        static Event s_Current = new Event(EventType.Repaint, KeyCode.None);

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public bool isKey { get { return type == EventType.KeyDown; } }

        public static Event current { get { return s_Current; } internal set { s_Current = value; } }

        internal Event(EventType type, KeyCode keyCode) { this.type = type; this.keyCode = keyCode; }
    }
}
