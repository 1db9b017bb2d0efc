// Stand-in for UnityEngine's rendering types (Renderer, MeshRenderer, Material, Shader, Mesh, MeshFilter, TextMesh, RenderTexture,
// Graphics, Gizmos, Light, Projector, ParticleSystem, QualitySettings, Handheld and their enums) (Unity 4 API shape), written from
// their callers in this project. Inert: they keep what they are told and give it back; nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine {

    public enum RenderTextureFormat { ARGB32 = 0, ARGB4444 = 5, Default = 7 }
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    public class Shader : Object {
        // Any name is found: shaders are not shipped, so each is a blank stand-in of that name.
        public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
        public static void WarmupAllShaders() { }
    }

    public class Material : Object {
        Shader m_Shader;
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        /// <summary>
        /// The render queue is fixed at 2000 here, whereas Unity takes it from the shader.
        /// </summary>
        public Material(Shader shader) { this.shader = shader; renderQueue = 2000; }
        public Material(Material source) { renderQueue = 2000; if (source != null) { name = source.name; m_Shader = source.m_Shader; CopyPropertiesFromMaterial(source); } }
        // A material made from shader source: its shader is named after the source's `Shader "Name"`.
        public Material(string contents) {
            Match m = Regex.Match(contents ?? "", "Shader\\s*\"([^\"]*)\"");
            shader = Shader.Find(m.Success ? m.Groups[1].Value : "");
            renderQueue = 2000;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public int renderQueue { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }

        public void CopyPropertiesFromMaterial(Material mat) {
            textures = new Dictionary<string, Texture>(mat.textures);
            floats = new Dictionary<string, float>(mat.floats);
            colors = new Dictionary<string, Color>(mat.colors);
            vectors = new Dictionary<string, Vector4>(mat.vectors);
            renderQueue = mat.renderQueue;
        }
    }

    public class Renderer : Component {
        Material[] m_Shared = new Material[0];
        bool m_Instanced;

        public bool enabled { get; set; }
        public int lightmapIndex { get; set; }
        public Vector4 lightmapTilingOffset { get; set; }

        public Renderer() { enabled = true; lightmapIndex = -1; lightmapTilingOffset = new Vector4(1f, 1f, 0f, 0f); }

        public Material sharedMaterial {
            get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set { m_Shared = new Material[] { value }; m_Instanced = false; }
        }

        // The first read makes the renderer's own copies of its shared materials, as Unity does.
        public Material material {
            get { Instance(); return sharedMaterial; }
            set { m_Shared = new Material[] { value }; m_Instanced = true; }
        }

        public Material[] materials {
            get { Instance(); return (Material[])m_Shared.Clone(); }
            set { m_Shared = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = true; }
        }

        void Instance() {
            if (m_Instanced) return;
            for (int i = 0; i < m_Shared.Length; i++) {
                if (m_Shared[i] == null) continue;
                Material copy = new Material(m_Shared[i]);
                copy.name = m_Shared[i].name + " (Instance)";
                m_Shared[i] = copy;
            }
            m_Instanced = true;
        }

        // The world box of the mesh beside it, moved to the renderer's position (no rotation or scale); a point without one.
        public Bounds bounds {
            get {
                MeshFilter filter = GetComponent<MeshFilter>();
                Bounds b = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                b.center = b.center + transform.position;
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_UV = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];

        public Mesh() { }

        public Bounds bounds { get; set; }
        public int vertexCount { get { return m_Vertices.Length; } }

        // Arrays come and go as copies, as in Unity.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Copy(value); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Copy(value); } }
        /// <summary>
        /// Indices are not checked against the vertex count here, while Unity refuses triangles
        /// that point past the vertices; RecalculateNormals then skips any such triangle.
        /// </summary>
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = Copy(value); RecalculateBounds(); } }

        static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

        public void Clear() {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_UV = new Vector2[0]; m_Colors = new Color[0]; m_Triangles = new int[0];
            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void RecalculateBounds() {
            if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Each vertex gets the normalised sum of the normals of the triangles around it.
        public void RecalculateNormals() {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3) {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
    }

    public class MeshFilter : Component {
        Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        // As in Unity, reading `mesh` on a filter without one gives it a new empty mesh.
        public Mesh mesh {
            // A mesh that is already set comes back as the same shared object, whereas Unity's
            // first read gives the filter its own copy, so edits there don't reach other filters.
            get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component {
        public string text { get; set; }
        public Color color { get; set; }
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
        public float characterSize { get; set; }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }

        public TextMesh() { text = "Hello World"; color = Color.white; characterSize = 1f; anchor = TextAnchor.UpperLeft; alignment = TextAlignment.Left; }
    }

    public class RenderTexture : Texture {
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) {
            // Makes a new texture on every call, while Unity reuses released temporaries from a
            // pool; ReleaseTemporary does nothing here.
            return new RenderTexture(width, height, depthBuffer, format);
        }
        public static void ReleaseTemporary(RenderTexture temp) { }
        public void MarkRestoreExpected() { }
    }

    public class Graphics {
        /// <summary>
        /// Draws nothing, so dest keeps what it had, unlike Unity, which renders source into dest
        /// through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Gizmos {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class Light : Behaviour { }
    public class Projector : Behaviour { }

    public class ParticleSystem : Component {
        public void Play() { }
        public void Stop() { }
    }

    public class QualitySettings : Object {
        static int s_Level = 3;
        public static void SetQualityLevel(int index) { s_Level = index; }
    }

    public class Handheld {
        // There is no screen to play a movie on: it is over at once.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return true; }
    }
}
