/*
 * Hands the inspector-assigned touch texture to the shared gesture system when this object starts.
 */
using UnityEngine;

public class GestureSystemTouchImage : MonoBehaviour
{
    public Texture2D touchTexture;

    private void Start()
    {
        GestureSystem.SharedInstance.touchTexture = touchTexture;
    }
}
