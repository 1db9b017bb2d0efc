/*
 * Renders a vehicle mask into a screen-sized temporary texture before the main camera draws, using
 * a replacement shader and a helper camera. Unlike ColorCorrection, the helper camera is built
 * once in Awake with settings copied from the main camera, and each pre-render syncs only field of
 * view, position and rotation. No culling mask is set, so the helper draws the layers copied from
 * the main camera. OnDestroy releases the texture.
 */
using UnityEngine;

[AddComponentMenu ("Image Effects/Nitro & Acc Effect")]
public class NitroAndAccPostprocess : ImageEffectBase 
{
	public float blurSpread = 0;
    public float grayLevel = 0;
    public float vignetting = 0;

    public RenderTexture carTexture;

    private GameObject shaderCamera;
    private int originalLayer;
    private int carLayer;

    private Shader replaceShader;

    public float exposure = 1f;
    public float displacement = 1f;

	void Awake()
	{		
		int width = Screen.width;
        int height = Screen.height;

        // Screen size is read once, so the mask keeps the resolution from Awake.
        carTexture = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB4444);

        // The Car pass combines constant white colour with the texture's alpha, so vehicle mask
        // alpha follows their _MainTex.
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
                                     "Combine constant, texture" +
                                     "}" +
                                     "}" +
                                     "}" +
                                     "SubShader {" +
                                     "Tags { \"RenderType\"=\"Opaque\" }" +
                                     "Pass {" +
                                     "Fog { Mode Off }" +
                                     "Color (0,0,0,0)" +
                                     "}" +
                                     "}" +
                                     "}").shader;

        // CopyFrom runs only here, so later main-camera changes other than field of view and
        // transform do not reach the helper.
        shaderCamera = new GameObject("ShaderCamera", typeof(Camera));
        shaderCamera.camera.CopyFrom(camera);
        shaderCamera.camera.enabled = false;
        // Flags are set on the camera component, keeping it out of the hierarchy and out of scene
        // saves.
        shaderCamera.camera.hideFlags = HideFlags.HideAndDontSave;
        shaderCamera.camera.backgroundColor = new Color(0, 0, 0, 0);
        shaderCamera.camera.clearFlags = CameraClearFlags.SolidColor;
        shaderCamera.camera.targetTexture = carTexture;        
	}

    void OnDestroy ()
    {
        RenderTexture.ReleaseTemporary (carTexture);
    }

    void Update ()
    { 
    }

    void OnPreRender ()
    {
        if (!enabled || !gameObject.activeSelf)
        {
            return;
        }

        // Keeps the helper aligned with the main view so the mask lines up with the rendered
        // frame.
        shaderCamera.camera.fieldOfView = camera.fieldOfView;

        shaderCamera.transform.position = transform.position;
        shaderCamera.transform.rotation = transform.rotation;

        Camera cam = shaderCamera.camera;

        cam.RenderWithShader (replaceShader, "RenderType");
    }
}
