/*
 * On Awake, assigns the one inspector material to every listed renderer, replacing what they had.
 */
using UnityEngine;

public class InstallMaterial : MonoBehaviour
{
    public Material material;
    public Renderer[] renderers = new Renderer[0];
    
    private void Awake()
    {
        foreach(Renderer renderer in renderers)
        {
            renderer.material = material;    
        }
    }
}
