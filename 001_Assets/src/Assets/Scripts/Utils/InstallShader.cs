/*
 * On Awake, gives each listed renderer its own new material using the chosen shader, carrying over
 * the properties of its current shared material.
 */
using UnityEngine;

public class InstallShader : MonoBehaviour
{
    public Shader shader;
    public Renderer[] renderers = new Renderer[0];
    
    private void Awake()
    {
        foreach(Renderer renderer in renderers)
        {
            Material material = new Material(shader);
            material.CopyPropertiesFromMaterial(renderer.sharedMaterial);
            renderer.material = material;
        }
    }
}
