// Stand-in for UnityEngine.TouchScreenKeyboard and TouchScreenKeyboardType (Unity 4 API shape), written from their callers; the host types with HostInput.Type.
namespace UnityEngine {
    public enum TouchScreenKeyboardType {
        Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7
    }

    public class TouchScreenKeyboard {
        static TouchScreenKeyboard open;
        bool isActive = true, isDone;

        public string text { get; set; }
        public bool done { get { return isDone; } }
        public bool active {
            get { return isActive; }
            set { isActive = value; if (!value && open == this) open = null; }
        }

        TouchScreenKeyboard(string text) { this.text = text ?? ""; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
                bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "") {
            if (open != null) open.isActive = false;
            open = new TouchScreenKeyboard(text);
            return open;
        }

        // HostInput.Type: the open keyboard gets the text, is done and closes. With no keyboard open the text is dropped.
        internal static void HostType(string text) {
            if (open == null) return;
            open.text = text ?? "";
            open.isDone = true;
            open.isActive = false;
            open = null;
        }

        internal static void Reset() { open = null; }
    }
}
