// Stand-in for ImageEffectBase of Unity's Standard Assets (Image Effects), written from its callers in this project.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour {
    public Shader shader;
    private Material m_Material;

    protected Material material {
        get {
            if (m_Material == null) {
                m_Material = new Material(shader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }
}
