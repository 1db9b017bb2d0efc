using UnityEngine;

/// <summary>
/// Device helpers for the phone and tablet layouts.
/// </summary>
public static class MobileUtils
{
    // Screens of this diagonal (inches) or more get the tablet layouts.
    private const float TABLET_DIAGONAL = 6.5f;

    public static bool IsTablet()
    {
        float dpi = Screen.dpi > 0 ? Screen.dpi : 160f;
        float width = Screen.width / dpi;
        float height = Screen.height / dpi;
        return Mathf.Sqrt(width * width + height * height) >= TABLET_DIAGONAL;
    }
}
