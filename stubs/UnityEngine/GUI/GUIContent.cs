// Stand-in for UnityEngine.GUIContent (Unity 4 API shape), written from its callers in this project.
namespace UnityEngine {
    public class GUIContent {
        string m_Text = "", m_Tooltip = "";

        public string text { get { return m_Text; } set { m_Text = value; } }
        public Texture image { get; set; }
        public string tooltip { get { return m_Tooltip; } set { m_Tooltip = value; } }

        public GUIContent() { }
        public GUIContent(string text) { m_Text = text; }
        public GUIContent(Texture image) { this.image = image; }
    }
}
