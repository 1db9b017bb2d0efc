/*
 * Renders vehicles into a mask texture before the main camera draws, then passes that mask as
 * _Mask to the effect material when blitting the frame. Awake allocates a screen-sized temporary
 * render texture and builds a replacement shader. OnPreRender creates a disabled helper camera on
 * first use, copies the main camera into it, limits it to the Vehicles layer and renders into the
 * texture. OnDestroy releases the texture.
 */
using UnityEngine;

public class ColorCorrection : ImageEffectBase
{
    public RenderTexture carTexture;

    private GameObject shaderCamera;
    private Shader replaceShader;
    private int cullingMask;

    void Awake()
    {
        // Screen size is read once, so the mask keeps this resolution afterwards.
        int width = Screen.width;
        int height = Screen.height;

        // Has a 24-bit depth buffer and a 16-bit ARGB4444 colour format.
        carTexture = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB4444);

        // Objects tagged RenderType Car draw solid white, objects tagged Opaque draw transparent
        // black, and RenderWithShader skips objects matching neither subshader.
        replaceShader = new Material("Shader \"Hidden/RenderCarsOnly\" {" +
                                     "Properties {" +
                                     "_MainTex (\"Base\", 2D) = \"white\" {}" +
                                     "}" +
                                     "SubShader {" +
                                     "Tags { \"RenderType\"=\"Car\" }" +
                                     "Fog { Mode Off }" +
                                     "Pass {" +
                                     "SetTexture [_MainTex] {" +
                                     "ConstantColor (1,1,1,1)" +
                                     "Combine constant" +
                                     "}" +
                                     "}" +
                                     "}" +
                                     "SubShader {" +
                                     "Tags { \"RenderType\"=\"Opaque\" }" +
                                     "Pass {" +
                                     "Fog { Mode Off }" +
                                     "Color (0,0,0.0,0)" +
                                     "}" +
                                     "}" +
                                     "}").shader;
    }

    void OnDestroy ()
    {
        RenderTexture.ReleaseTemporary (carTexture);
    }

    void OnPreRender ()
    {
        if (!enabled || !gameObject.activeSelf)
        {
            return;
        }

        if (!shaderCamera)
        {
            // Kept in a field so it is built once; it is disabled, so it renders only when
            // RenderWithShader is called.
            shaderCamera = new GameObject("ShaderCamera", typeof(Camera));
            shaderCamera.camera.enabled = false;

            // Sets one bit per layer index; for example, if Vehicles is layer 8 the mask is 256.
            cullingMask = (1 << LayerMask.NameToLayer("Vehicles"));
        }

        Camera cam = shaderCamera.camera;

        // CopyFrom overwrites every camera setting each frame, so the mask, background, path,
        // clear flags and target must be reapplied after it.
        cam.CopyFrom(camera);        
        cam.cullingMask = cullingMask;
        cam.backgroundColor = new Color(0, 0, 0, 0);
        cam.camera.renderingPath = RenderingPath.VertexLit;
        cam.clearFlags = CameraClearFlags.SolidColor;
        
        cam.targetTexture = carTexture;
        // Rendering happens before the main camera draws, so the mask is ready for OnRenderImage
        // in the same frame.
        cam.RenderWithShader (replaceShader, "RenderType");
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetTexture("_Mask", carTexture);

        Graphics.Blit(source, destination, material);
    }
}
