using UnityEngine;

public class InstallShader : MonoBehaviour
{
    public Shader shader;
    public Renderer[] renderers = new Renderer[0];
    
    private void Awake()
    {
        Material material = new Material(shader);
        
        foreach(Renderer renderer in renderers)
        {
            material = new Material(shader);
            material.CopyPropertiesFromMaterial(renderer.sharedMaterial);
            renderer.material = material;
        }
    }
}
