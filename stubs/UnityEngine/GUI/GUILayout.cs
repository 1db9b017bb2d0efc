// Stand-in for UnityEngine.GUILayout and GUILayoutOption (Unity 4 API shape), written from their callers in this project.
// A simple top-down layout: each control takes the full width of its area and its style's height, one under the other.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GUILayoutOption {
        GUILayoutOption() { }
    }

    public static class GUILayout {
        // An area being laid out, in the coordinates of the group it opened: its size and the top of the next control.
        sealed class Area { public float width, height, y; public int scrollIndex = -1; }

        static readonly List<Area> s_Areas = new List<Area>();
        // The content heights of the scroll views of the last frame and of this one, in the order they were begun.
        static List<float> s_LastHeights = new List<float>(), s_Heights = new List<float>();

        internal static void BeginFrame() {
            s_Areas.Clear();
            s_LastHeights = s_Heights;
            s_Heights = new List<float>();
        }

        static Area Top {
            get {
                if (s_Areas.Count == 0) s_Areas.Add(new Area { width = Screen.width, height = Screen.height });
                return s_Areas[s_Areas.Count - 1];
            }
        }

        static Area Pop() {
            if (s_Areas.Count == 0) { Debug.LogError("GUILayout: Mismatched LayoutGroup"); return null; }
            Area a = s_Areas[s_Areas.Count - 1];
            s_Areas.RemoveAt(s_Areas.Count - 1);
            return a;
        }

        static Rect Next(GUIContent content, GUIStyle style) {
            Area a = Top;
            float h = style.wordWrap ? style.CalcHeight(content, a.width) : style.CalcSize(content).y;
            Rect r = new Rect(0f, a.y, a.width, h);
            a.y += h;
            return r;
        }

        public static void Label(string text, params GUILayoutOption[] options) { Label(text, GUI.skin.Builtin("label"), options); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) {
            GUIContent content = new GUIContent(text);
            GUI.Label(Next(content, style), content, style);
        }

        public static bool Button(string text, params GUILayoutOption[] options) {
            GUIStyle style = GUI.skin.Builtin("button");
            GUIContent content = new GUIContent(text);
            return GUI.Button(Next(content, style), content, style);
        }

        public static void BeginArea(Rect screenRect) {
            GUI.BeginGroup(screenRect);
            s_Areas.Add(new Area { width = screenRect.width, height = screenRect.height });
        }
        public static void EndArea() { Pop(); GUI.EndGroup(); }

        // Takes the rest of the current area; scrolls within the content height it had in the last frame.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) {
            Area a = Top;
            Rect r = new Rect(0f, a.y, a.width, Math.Max(0f, a.height - a.y));
            a.y = Math.Max(a.y, a.height);
            int index = s_Heights.Count;
            s_Heights.Add(0f);
            float content = index < s_LastHeights.Count ? s_LastHeights[index] : 0f;
            Vector2 scroll = GUI.BeginLayoutScroll(r, scrollPosition, 0f, Math.Max(0f, content - r.height));
            s_Areas.Add(new Area { width = r.width, height = r.height, scrollIndex = index });
            return scroll;
        }
        public static void EndScrollView() {
            Area a = Pop();
            if (a != null && a.scrollIndex >= 0) s_Heights[a.scrollIndex] = a.y;
            GUI.EndScrollView();
        }
    }
}
