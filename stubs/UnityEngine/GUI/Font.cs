// Stand-in for UnityEngine.Font (Unity 4 API shape), written from its callers in this project.
namespace UnityEngine {
    public class Font : Object {
        public Material material { get; set; }

        public Font() { }
    }
}
