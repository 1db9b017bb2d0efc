// Stand-in for UnityEngine.Camera, CameraClearFlags and RenderingPath (Unity 4 API shape), written from their callers in this project.
// A property bag that renders nothing, with real projection (perspective and orthographic) for the screen/world conversions.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }

    public class Camera : Behaviour {
        float m_Aspect = -1f;

        public Camera() {
            fieldOfView = 60f; nearClipPlane = 0.3f; farClipPlane = 1000f; orthographicSize = 5f;
            cullingMask = -1; clearFlags = CameraClearFlags.Skybox;
            backgroundColor = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);
            renderingPath = RenderingPath.UsePlayerSettings;
            rect = new Rect(0f, 0f, 1f, 1f);
        }

        // The first enabled camera tagged "MainCamera".
        public static Camera main {
            get {
                foreach (Camera c in allCameras) if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        // The enabled cameras of the active objects.
        public static Camera[] allCameras {
            get {
                List<Camera> list = new List<Camera>();
                foreach (Object o in Object.FindObjectsOfType(typeof(Camera))) {
                    Camera c = (Camera)o;
                    if (c.enabled) list.Add(c);
                }
                return list.ToArray();
            }
        }

        public float fieldOfView { get; set; }
        public float nearClipPlane { get; set; }
        public float farClipPlane { get; set; }
        public bool orthographic { get; set; }
        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float orthographicSize { get; set; }
        public float depth { get; set; }
        public int cullingMask { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public Color backgroundColor { get; set; }
        public RenderingPath renderingPath { get; set; }
        public RenderTexture targetTexture { get; set; }

        // The viewport, in parts of the screen.
        public Rect rect { get; set; }

        public Rect pixelRect {
            get { float w = ScreenW, h = ScreenH; return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h); }
            set { float w = ScreenW, h = ScreenH; rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h); }
        }

        // The viewport's width over its height, until a value is set.
        public float aspect {
            get {
                if (m_Aspect > 0f) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; }
        }

        float ScreenW { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float ScreenH { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // World to camera space, where the camera looks down -z (OpenGL's convention, as in Unity).
        public Matrix4x4 worldToCameraMatrix {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        public void Render() { }
        public void RenderWithShader(Shader shader, string replacementTag) { }

        public void CopyFrom(Camera other) {
            if (other == null) return;
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; depth = other.depth;
            cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
            renderingPath = other.renderingPath; targetTexture = other.targetTexture; rect = other.rect; m_Aspect = other.m_Aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        // Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
        void HalfExtents(out float halfW, out float halfH) {
            halfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            halfW = halfH * aspect;
        }

        // A screen point (pixels, z = distance in front of the camera) in the camera's local space (+z forward).
        Vector3 ScreenToLocal(Vector3 p) {
            Rect r = pixelRect;
            float nx = r.width != 0f ? (p.x - r.x) / r.width * 2f - 1f : 0f;
            float ny = r.height != 0f ? (p.y - r.y) / r.height * 2f - 1f : 0f;
            float halfW, halfH;
            HalfExtents(out halfW, out halfH);
            if (orthographic) return new Vector3(nx * halfW, ny * halfH, p.z);
            return new Vector3(nx * halfW * p.z, ny * halfH * p.z, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            return transform.position + transform.rotation * ScreenToLocal(position);
        }

        // From the near clip plane, through the screen point.
        public Ray ScreenPointToRay(Vector3 position) {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }
    }
}
