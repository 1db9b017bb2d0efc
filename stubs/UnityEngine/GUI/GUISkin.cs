// Stand-in for UnityEngine.GUISkin (Unity 4 API shape), written from its callers in this project: a set of named plain GUIStyles.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class GUISkin : ScriptableObject {
        static readonly string[] s_Builtin = {
            "box", "button", "toggle", "label", "textfield", "textarea", "window",
            "horizontalslider", "horizontalsliderthumb", "verticalslider", "verticalsliderthumb",
            "horizontalscrollbar", "horizontalscrollbarthumb", "verticalscrollbar", "verticalscrollbarthumb", "scrollview"
        };
        readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public GUISkin() {
            foreach (string n in s_Builtin) m_Styles[n] = new GUIStyle { name = n };
        }

        public GUIStyle textField { get { return m_Styles["textfield"]; } set { m_Styles["textfield"] = value; } }
        public GUIStyle textArea { get { return m_Styles["textarea"]; } set { m_Styles["textarea"] = value; } }

        // The style of a built-in control, for the GUI's overloads without a style.
        internal GUIStyle Builtin(string styleName) { return m_Styles[styleName]; }

        // The style of that name; an unknown name warns as Unity does and becomes a plain style of that name in this skin.
        public GUIStyle GetStyle(string styleName) {
            GUIStyle style;
            if (styleName != null && m_Styles.TryGetValue(styleName, out style) && style != null) return style;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            style = new GUIStyle { name = styleName ?? "" };
            if (styleName != null) m_Styles[styleName] = style;
            return style;
        }
    }
}
