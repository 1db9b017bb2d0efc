// Stand-in for UnityEngine.GUIUtility (Unity 4 API shape), written from its callers in this project.
namespace UnityEngine {
    public static class GUIUtility {
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }

        // Rotates what is drawn next by angle degrees around pivotPoint (in the current group's coordinates).
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {
            Vector2 p = GUI.Unclip(pivotPoint);
            GUI.matrix = Matrix4x4.TRS(new Vector3(p.x, p.y, 0f), Quaternion.Euler(0f, 0f, angle), new Vector3(1f, 1f, 1f))
                * Matrix4x4.TRS(new Vector3(-p.x, -p.y, 0f), Quaternion.Euler(0f, 0f, 0f), new Vector3(1f, 1f, 1f)) * GUI.matrix;
        }

        // Scales what is drawn next by scale around pivotPoint (in the current group's coordinates).
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) {
            Vector2 p = GUI.Unclip(pivotPoint);
            GUI.matrix = Matrix4x4.TRS(new Vector3(p.x, p.y, 0f), Quaternion.Euler(0f, 0f, 0f), new Vector3(scale.x, scale.y, 1f))
                * Matrix4x4.TRS(new Vector3(-p.x, -p.y, 0f), Quaternion.Euler(0f, 0f, 0f), new Vector3(1f, 1f, 1f)) * GUI.matrix;
        }

        internal static void Reset() { hotControl = 0; keyboardControl = 0; }
    }
}
