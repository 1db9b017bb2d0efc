using UnityEngine;

/// <summary>
/// A colour was picked, for the car (base) layer or for the selected vinyl layer.
/// </summary>
public class ColorChangedEvent
{
    public Color Color { get; private set; }
    public Vector2 ColorPosition { get; private set; }
    public Vector2 ColorIndicatorPosition { get; private set; }
    /// <summary>
    /// x and y hold transparency and saturation, in that order.
    /// </summary>
    public Vector2 ColorTransparencyAndSaturation { get; private set; }
    /// <summary>
    /// True for the car base layer, false for the selected vinyl layer.
    /// </summary>
    public bool IsCarColor { get; private set; }

    public ColorChangedEvent(Color color, Vector2 colorPosition, Vector2 colorIndicatorPosition, Vector2 transparencyAndSaturation, bool isCarColor)
    {
        Color = color;
        ColorPosition = colorPosition;
        ColorIndicatorPosition = colorIndicatorPosition;
        ColorTransparencyAndSaturation = transparencyAndSaturation;
        IsCarColor = isCarColor;
    }
}
