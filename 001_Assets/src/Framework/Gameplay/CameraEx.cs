using UnityEngine;

/// <summary>
/// Contains extensions methods for <see cref="Camera"/>.
/// </summary>
public static class CameraEx
{
    /// <summary>
    /// Disable every other cameras replacing them with specified <paramref name="camera"/>.
    /// </summary>
    /// <param name="camera">The target.</param>
    public static void DisableOthers(this Camera camera)
    {
        // make camera the main camera
        foreach (Camera mainCamera in Camera.allCameras)
        {
            // Camera.allCameras lists only enabled cameras. If the given camera is disabled,
            // nothing gets enabled and all others are turned off.
            mainCamera.enabled = (camera == mainCamera);
        }
    }
}
