// Stand-in for UnityEngine.GUIStyle and GUIStyleState (Unity 4 API shape), written from their callers in this project.
// Text is measured by a fixed rule: a character is 0.5*fontSize wide, a line 1.2*fontSize high (fontSize 0 counts as 14).
using System;

namespace UnityEngine {
    public class GUIStyleState {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }

        public GUIStyleState() { textColor = Color.black; }
        internal GUIStyleState(GUIStyleState other) { background = other.background; textColor = other.textColor; }
    }

    public class GUIStyle {
        static GUIStyle s_None;
        public static GUIStyle none { get { return s_None ?? (s_None = new GUIStyle { name = "none" }); } }
        internal static void ResetNone() { s_None = null; }

        string m_Name = "";
        public string name { get { return m_Name; } set { m_Name = value; } }
        public GUIStyleState normal { get; set; }
        public GUIStyleState hover { get; set; }
        public GUIStyleState active { get; set; }
        public GUIStyleState onNormal { get; set; }
        public GUIStyleState onHover { get; set; }
        public GUIStyleState onActive { get; set; }
        public RectOffset padding { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }

        public GUIStyle() {
            normal = new GUIStyleState(); hover = new GUIStyleState(); active = new GUIStyleState();
            onNormal = new GUIStyleState(); onHover = new GUIStyleState(); onActive = new GUIStyleState();
            padding = new RectOffset();
        }

        // A deep copy: the states and the padding are new objects with the same values.
        public GUIStyle(GUIStyle other) : this() {
            if (other == null) return;
            m_Name = other.m_Name;
            normal = new GUIStyleState(other.normal); hover = new GUIStyleState(other.hover); active = new GUIStyleState(other.active);
            onNormal = new GUIStyleState(other.onNormal); onHover = new GUIStyleState(other.onHover); onActive = new GUIStyleState(other.onActive);
            padding.left = other.padding.left; padding.right = other.padding.right;
            padding.top = other.padding.top; padding.bottom = other.padding.bottom;
            fontSize = other.fontSize; alignment = other.alignment; wordWrap = other.wordWrap;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
        }

        float Px { get { return fontSize > 0 ? fontSize : 14f; } }
        float CharWidth { get { return 0.5f * Px; } }
        float LineHeight { get { return 1.2f * Px; } }
        float PadH { get { return padding.left + padding.right; } }
        float PadV { get { return padding.top + padding.bottom; } }

        static string[] Paragraphs(string text) {
            string[] lines = (text ?? "").Split('\n');
            for (int i = 0; i < lines.Length; i++) lines[i] = lines[i].TrimEnd('\r');
            return lines;
        }
        static bool HasText(GUIContent c) { return c != null && !string.IsNullOrEmpty(c.text); }
        static Texture Image(GUIContent c) { return c == null ? null : c.image; }
        static float ImageWidth(GUIContent c) { Texture t = Image(c); return t != null ? t.width : 0f; }
        static float ImageHeight(GUIContent c) { Texture t = Image(c); return t != null ? t.height : 0f; }

        // Text without wrapping: the longest line's characters by the lines; no text and no image measures one empty line.
        Vector2 TextSize(GUIContent c) {
            if (!HasText(c)) return Image(c) != null ? new Vector2(0f, 0f) : new Vector2(0f, LineHeight);
            string[] lines = Paragraphs(c.text);
            int longest = 0;
            foreach (string l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * CharWidth, lines.Length * LineHeight);
        }

        // Lines of the text wrapped greedily at word boundaries to maxChars a line (words longer than a line are cut).
        static int WrappedLines(string text, int maxChars) {
            int count = 0;
            foreach (string para in Paragraphs(text)) {
                int lines = 1, used = 0;
                foreach (string word in para.Split(' ')) {
                    int len = word.Length;
                    if (used > 0 && used + 1 + len <= maxChars) { used += 1 + len; continue; }
                    if (used > 0) { lines++; used = 0; }
                    while (len > maxChars) { lines++; len -= maxChars; }
                    used = len;
                }
                count += lines;
            }
            return count;
        }

        public Vector2 CalcSize(GUIContent content) {
            Vector2 text = TextSize(content);
            float w = text.x + ImageWidth(content) + PadH;
            float h = Math.Max(text.y, ImageHeight(content)) + PadV;
            return new Vector2(fixedWidth > 0f ? fixedWidth : w, fixedHeight > 0f ? fixedHeight : h);
        }

        // The height at the given width: with wordWrap the text wraps at width minus padding and image (no wrapping at width <= 0).
        public float CalcHeight(GUIContent content, float width) {
            if (fixedHeight > 0f) return fixedHeight;
            float textHeight = TextSize(content).y;
            float inner = width - PadH - ImageWidth(content);
            if (wordWrap && HasText(content) && width > 0f)
                textHeight = WrappedLines(content.text, Math.Max(1, (int)Math.Floor(inner / CharWidth))) * LineHeight;
            return Math.Max(textHeight, ImageHeight(content)) + PadV;
        }

        // maxWidth: the unwrapped width; minWidth: with wordWrap the longest word, else the same as maxWidth.
        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth) {
            if (fixedWidth > 0f) { minWidth = maxWidth = fixedWidth; return; }
            maxWidth = TextSize(content).x + ImageWidth(content) + PadH;
            if (!wordWrap || !HasText(content)) { minWidth = maxWidth; return; }
            int longest = 0;
            foreach (string para in Paragraphs(content.text))
                foreach (string word in para.Split(' ')) longest = Math.Max(longest, word.Length);
            minWidth = longest * CharWidth + ImageWidth(content) + PadH;
        }
    }
}
