using UnityEngine;

public class ColorSetting : ImageEffectBase
{
    public Texture2D carTexture;
    public Vector4 color;

    /// <summary>
    /// Binds the ramp texture and colour from the public fields every frame, then blits the source
    /// frame through the effect material.
    /// </summary>
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetTexture("_RampTex", carTexture);
        material.SetVector("_Color", color);

        Graphics.Blit(source, destination, material);
    }
}
