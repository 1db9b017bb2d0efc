// Stand-in for UnityEngine.GUI (Unity 4 API shape), written from its callers in this project.
// Immediate mode as a recorder: each draw call of a frame is kept as a GUIRecord (screen GUI coordinates, y down, after GUI.matrix and
// the enclosing groups), and the controls answer the host's touches of the frame (Input.touches, y flipped with Screen.height).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
    public class GUIRecord {
        public string Kind;
        public Rect Rect;
        public string Text;
        public string Texture;
        public bool On;   // a toggle's state as drawn

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.#}, {2:0.#}, {3:0.#}, {4:0.#}){5}{6}", Kind, Rect.x, Rect.y, Rect.width, Rect.height,
                string.IsNullOrEmpty(Text) ? "" : " \"" + Text + "\"", Texture == null ? "" : " [" + Texture + "]");
        }
    }

    public static class GUI {
        // An enclosing group or scroll view: the offset of its contents (before GUI.matrix) and its visible area on screen.
        sealed class Clip { public Vector2 offset; public Rect screen; }
        struct Drag { public Vector2 position, delta; }

        static readonly List<Clip> s_Clips = new List<Clip>();
        static readonly List<Vector2> s_Ended = new List<Vector2>(), s_Pressed = new List<Vector2>(), s_Began = new List<Vector2>();
        static Rect s_HotSlider;
        static readonly List<Drag> s_Moved = new List<Drag>();
        static readonly KeyCode[] s_Keys = (KeyCode[])Enum.GetValues(typeof(KeyCode));
        static List<GUIRecord> s_Current = new List<GUIRecord>();
        static GUISkin s_Skin, s_DefaultSkin;
        static Matrix4x4 s_Matrix = Matrix4x4.identity;
        static Color s_Color = Color.white;
        static bool s_Enabled = true, s_FocusClaimed;
        static string s_NextName, s_Focused = "";

        // What was drawn during the last completed frame, in drawing order.
        public static List<GUIRecord> Drawn { get; private set; } = new List<GUIRecord>();

        public static GUISkin skin {
            get {
                if (s_Skin != null) return s_Skin;
                if (s_DefaultSkin == null) { s_DefaultSkin = ScriptableObject.CreateInstance<GUISkin>(); s_DefaultSkin.name = "GameSkin"; }
                return s_DefaultSkin;
            }
            set { s_Skin = value; }
        }
        /// <summary>
        /// Stored only here; in Unity it sets the order in which the OnGUI code of different
        /// scripts draws and takes input.
        /// </summary>
        public static int depth { get; set; }
        public static bool enabled { get { return s_Enabled; } set { s_Enabled = value; } }
        /// <summary>
        /// Stored only: records carry no colour, while Unity tints the controls drawn after it is
        /// set.
        /// </summary>
        public static Color color { get { return s_Color; } set { s_Color = value; } }
        public static Matrix4x4 matrix { get { return s_Matrix; } set { s_Matrix = value; } }

        // ---- host side ----

        // As Unity sends the frame's input events to OnGUI before Update and repaints after LateUpdate, a frame has an input
        // pass (its touches and key; nothing it draws is kept) and a repaint pass (no input; what it draws is the frame's Drawn).
        internal static void BeginFrame(bool input) {
            s_Current = new List<GUIRecord>();
            s_Clips.Clear();
            s_Matrix = Matrix4x4.identity; s_Color = Color.white; s_Enabled = true; depth = 0; s_Skin = null;
            s_NextName = null; s_FocusClaimed = false;
            s_Ended.Clear(); s_Pressed.Clear(); s_Began.Clear(); s_Moved.Clear();
            float h = Screen.height;
            if (input) foreach (Touch t in Input.touches) {
                Vector2 p = new Vector2(t.position.x, h - t.position.y);
                if (t.phase == TouchPhase.Ended) s_Ended.Add(p);
                if (t.phase == TouchPhase.Began) { s_Began.Add(p); s_Pressed.Add(p); s_HotSlider = new Rect(); }
                if (t.phase == TouchPhase.Moved) { s_Pressed.Add(p); s_Moved.Add(new Drag { position = p, delta = t.deltaPosition }); }
            }
            Event.current = new Event(EventType.Repaint, KeyCode.None);
            if (input) foreach (KeyCode k in s_Keys)
                if (k > KeyCode.None && k < KeyCode.Mouse0 && Input.GetKeyDown(k)) { Event.current = new Event(EventType.KeyDown, k); break; }
            GUILayout.BeginFrame();
        }

        internal static void EndFrame(bool input) {
            if (s_Clips.Count > 0) {
                Debug.LogError("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced.");
                s_Clips.Clear();
            }
            if (s_Began.Count > 0 && !s_FocusClaimed) s_Focused = "";
            if (!input) Drawn = s_Current;
            s_Current = new List<GUIRecord>();
        }

        public static void Reset() {
            s_Current = new List<GUIRecord>();
            Drawn = new List<GUIRecord>();
            s_Clips.Clear();
            s_Ended.Clear(); s_Pressed.Clear(); s_Began.Clear(); s_Moved.Clear(); s_HotSlider = new Rect();
            s_Matrix = Matrix4x4.identity; s_Color = Color.white; s_Enabled = true; depth = 0;
            s_Skin = null; s_DefaultSkin = null;
            s_NextName = null; s_Focused = ""; s_FocusClaimed = false;
            GUIStyle.ResetNone();
            GUIUtility.Reset();
            Event.current = new Event(EventType.Repaint, KeyCode.None);
            GUILayout.BeginFrame();
        }

        // ---- geometry ----

        static Vector2 Offset { get { return s_Clips.Count == 0 ? new Vector2(0f, 0f) : s_Clips[s_Clips.Count - 1].offset; } }

        // A point of the current group in GUI coordinates before GUI.matrix.
        internal static Vector2 Unclip(Vector2 p) { Vector2 o = Offset; return new Vector2(p.x + o.x, p.y + o.y); }

        // The screen rectangle of a rect of the current group: its corners through GUI.matrix, bounding box.
        static Rect ToScreen(Rect r) {
            Vector2 o = Offset;
            float x0 = r.x + o.x, y0 = r.y + o.y, x1 = x0 + r.width, y1 = y0 + r.height;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++) {
                Vector4 q = s_Matrix * new Vector4((i & 1) == 0 ? x0 : x1, (i & 2) == 0 ? y0 : y1, 0f, 1f);
                minX = Math.Min(minX, q.x); maxX = Math.Max(maxX, q.x); minY = Math.Min(minY, q.y); maxY = Math.Max(maxY, q.y);
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        static bool Inside(Rect r, Vector2 p) { return p.x >= r.x && p.x < r.x + r.width && p.y >= r.y && p.y < r.y + r.height; }
        static bool Visible(Vector2 p) { return s_Clips.Count == 0 || Inside(s_Clips[s_Clips.Count - 1].screen, p); }

        // The first of the points inside the control's screen rect and the groups' visible area, while GUI.enabled.
        static bool Hit(List<Vector2> points, Rect screen, out Vector2 at) {
            at = new Vector2(0f, 0f);
            if (!s_Enabled) return false;
            foreach (Vector2 p in points) if (Inside(screen, p) && Visible(p)) { at = p; return true; }
            return false;
        }
        static bool Hit(List<Vector2> points, Rect screen) { return Hit(points, screen, out _); }

        static void Push(Rect position, float scrollX, float scrollY) {
            Rect screen = ToScreen(position);
            if (s_Clips.Count > 0) {
                Rect parent = s_Clips[s_Clips.Count - 1].screen;
                float x0 = Math.Max(screen.x, parent.x), y0 = Math.Max(screen.y, parent.y);
                float x1 = Math.Min(screen.x + screen.width, parent.x + parent.width), y1 = Math.Min(screen.y + screen.height, parent.y + parent.height);
                screen = new Rect(x0, y0, Math.Max(0f, x1 - x0), Math.Max(0f, y1 - y0));
            }
            Vector2 o = Offset;
            s_Clips.Add(new Clip { offset = new Vector2(o.x + position.x - scrollX, o.y + position.y - scrollY), screen = screen });
        }

        static void Pop() {
            if (s_Clips.Count == 0) { Debug.LogError("GUI Error: You are popping more GUIClips than you are pushing. Make sure they are balanced."); return; }
            s_Clips.RemoveAt(s_Clips.Count - 1);
        }

        // Appends the record of a draw call; its texture is the content's image, else the background of the style state drawn.
        static Rect Record(string kind, Rect position, string text, Texture image, GUIStyleState state) {
            Rect screen = ToScreen(position);
            Texture texture = image != null ? image : (state != null ? state.background : null);
            s_Current.Add(new GUIRecord { Kind = kind, Rect = screen, Text = text, Texture = texture != null ? texture.name : null });
            return screen;
        }
        static Rect Record(string kind, Rect position, GUIContent content, GUIStyleState state) {
            return Record(kind, position, content != null ? content.text : null, content != null ? content.image : null, state);
        }

        static string TakeName() { string n = s_NextName; s_NextName = null; return n; }

        static float Clamp(float v, float a, float b) { float lo = Math.Min(a, b), hi = Math.Max(a, b); return v < lo ? lo : (v > hi ? hi : v); }

        // ---- controls ----

        public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.Builtin("label")); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
        public static void Label(Rect position, GUIContent content) { Label(position, content, skin.Builtin("label")); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { TakeName(); Record("Label", position, content, style.normal); }

        public static void Box(Rect position, GUIContent content) { Box(position, content, skin.Builtin("box")); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { TakeName(); Record("Box", position, content, style.normal); }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true); }
        // ScaleToFit draws in the centred part of the rect that has the texture's aspect; StretchToFill and ScaleAndCrop fill the rect.
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) {
            // A null texture is skipped without a word here, whereas Unity reports it in the log.
            if (image == null) return;
            if (scaleMode == ScaleMode.ScaleToFit && image.width > 0 && image.height > 0 && position.width > 0f && position.height > 0f) {
                float aspect = (float)image.width / image.height;
                if (aspect > position.width / position.height) {
                    float h = position.width / aspect;
                    position = new Rect(position.x, position.y + (position.height - h) * 0.5f, position.width, h);
                } else {
                    float w = position.height * aspect;
                    position = new Rect(position.x + (position.width - w) * 0.5f, position.y, w, position.height);
                }
            }
            Record("Texture", position, null, image, null);
        }

        // True when a touch ended this frame inside the button.
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
        public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.Builtin("button")); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) {
            TakeName();
            // Any touch that ends inside counts, wherever it began; Unity's button also needs the
            // press to have begun on it.
            return Hit(s_Ended, Record("Button", position, content, style.normal));
        }

        // Flips when a touch ended this frame inside the toggle.
        public static bool Toggle(Rect position, bool value, GUIContent content) { return Toggle(position, value, content, skin.Builtin("toggle")); }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) {
            TakeName();
            Rect screen = Record("Toggle", position, content, value ? style.onNormal : style.normal);
            s_Current[s_Current.Count - 1].On = value;
            // As with Button, a touch that began elsewhere still flips it; Unity flips only on a
            // release that follows a press on the toggle.
            return Hit(s_Ended, screen) ? !value : value;
        }

        // The text unchanged, drawn masked; a touch beginning inside gives it the keyboard focus.
        public static string PasswordField(Rect position, string password, char maskChar) { return PasswordField(position, password, maskChar, skin.textField); }
        public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) {
            string name = TakeName();
            Rect screen = Record("PasswordField", position, new string(maskChar, password == null ? 0 : password.Length), null, style.normal);
            if (Hit(s_Began, screen)) { s_Focused = name ?? ""; s_FocusClaimed = true; }
            // Typed keys never reach the text here; Unity's password field edits it with keyboard
            // input.
            return password;
        }

        public static void SetNextControlName(string name) { s_NextName = name; }
        public static string GetNameOfFocusedControl() { return s_Focused; }

        // A touch that began inside moves the value to the touched point, proportionally.
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
            return HorizontalSlider(position, value, leftValue, rightValue, skin.Builtin("horizontalslider"), skin.Builtin("horizontalsliderthumb"));
        }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) {
            return Slider("HorizontalSlider", position, value, leftValue, rightValue, slider, false);
        }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) {
            return VerticalSlider(position, value, topValue, bottomValue, skin.Builtin("verticalslider"), skin.Builtin("verticalsliderthumb"));
        }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb) {
            return Slider("VerticalSlider", position, value, topValue, bottomValue, slider, true);
        }
        /// <summary>
        /// The thumb style is never used and no thumb is recorded; Unity draws the thumb with it.
        /// </summary>
        static float Slider(string kind, Rect position, float value, float start, float end, GUIStyle slider, bool vertical) {
            TakeName();
            Rect screen = Record(kind, position, null, null, slider.normal);
            float length = vertical ? screen.height : screen.width;
            // The touch that began inside keeps the slider till it lifts (Unity's hot control): moved past an end, it gives that end.
            if (Hit(s_Began, screen)) s_HotSlider = screen;
            if (s_Pressed.Count > 0 && s_HotSlider == screen && length > 0f) {
                Vector2 p = s_Pressed[0];
                value = start + (end - start) * Clamp((vertical ? p.y - screen.y : p.x - screen.x) / length, 0f, 1f);
            }
            return Clamp(value, start, end);
        }

        // A touch (began or moved) inside centres the thumb (of the given size) on the touched point; the value stays in [left, right - size].
        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue, GUIStyle style) {
            return Scrollbar("HorizontalScrollbar", position, value, size, leftValue, rightValue, style, false);
        }
        public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue, GUIStyle style) {
            return Scrollbar("VerticalScrollbar", position, value, size, topValue, bottomValue, style, true);
        }
        static float Scrollbar(string kind, Rect position, float value, float size, float start, float end, GUIStyle style, bool vertical) {
            TakeName();
            Rect screen = Record(kind, position, null, null, style.normal);
            Vector2 p;
            float length = vertical ? screen.height : screen.width;
            if (Hit(s_Pressed, screen, out p) && length > 0f) value = start + (end - start) * (vertical ? p.y - screen.y : p.x - screen.x) / length - size * 0.5f;
            return Clamp(value, start, Math.Max(start, end - size));
        }

        // ---- groups ----

        public static void BeginGroup(Rect position) { TakeName(); Push(position, 0f, 0f); }
        public static void BeginGroup(Rect position, GUIContent content) { BeginGroup(position, content, GUIStyle.none); }
        // A group with content or a styled background draws it as a "Group" record.
        public static void BeginGroup(Rect position, GUIContent content, GUIStyle style) {
            TakeName();
            bool hasContent = content != null && (!string.IsNullOrEmpty(content.text) || content.image != null);
            if (hasContent || style.normal.background != null) Record("Group", position, content, style.normal);
            Push(position, 0f, 0f);
        }
        public static void EndGroup() { Pop(); }

        // The scroll position, moved by the touches dragged inside the view and kept within the view rect.
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
            TakeName();
            Vector2 scroll = DragScroll(position, scrollPosition,
                Math.Max(0f, viewRect.width - position.width), Math.Max(0f, viewRect.height - position.height));
            // No scrollbars are recorded, while Unity draws them when the view rect is larger than
            // the position.
            Push(position, scroll.x + viewRect.x, scroll.y + viewRect.y);
            return scroll;
        }
        public static void EndScrollView() { Pop(); }

        // For GUILayout's scroll views, whose content is only known after it is drawn.
        internal static Vector2 BeginLayoutScroll(Rect position, Vector2 scrollPosition, float maxX, float maxY) {
            Vector2 scroll = DragScroll(position, scrollPosition, maxX, maxY);
            Push(position, scroll.x, scroll.y);
            return scroll;
        }

        static Vector2 DragScroll(Rect position, Vector2 scroll, float maxX, float maxY) {
            Rect screen = ToScreen(position);
            if (s_Enabled)
                foreach (Drag d in s_Moved)
                    if (Inside(screen, d.position) && Visible(d.position)) { scroll = new Vector2(scroll.x - d.delta.x, scroll.y + d.delta.y); break; }
            return new Vector2(Clamp(scroll.x, 0f, maxX), Clamp(scroll.y, 0f, maxY));
        }
    }
}
