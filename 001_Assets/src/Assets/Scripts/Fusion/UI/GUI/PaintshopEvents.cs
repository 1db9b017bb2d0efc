/// <summary>
/// The layers panel was opened: the car shows the layers being edited again.
/// </summary>
public class LayerPanelEvent
{
}

/// <summary>
/// The tool that a drag on the selected layer applies.
/// </summary>
public class LayerToggleChangeEvent
{
    /// <summary>
    /// The tools a drag can apply. Each event carries exactly one, set at construction.
    /// </summary>
    public enum LayerActionType
    {
        Move,
        Rotate,
        Scale,
        ScaleX,
        ScaleY
    }

    public LayerActionType Action { get; private set; }

    public LayerToggleChangeEvent(LayerActionType action)
    {
        Action = action;
    }
}

/// <summary>
/// Flip the selected layer.
/// </summary>
public class LayerFlipEvent
{
    /// <summary>
    /// Axis of the flip. It cannot change after the event is built.
    /// </summary>
    public enum FlipDirection
    {
        Horizontal,
        Vertical
    }

    public FlipDirection Direction { get; private set; }

    public LayerFlipEvent(FlipDirection direction)
    {
        Direction = direction;
    }
}

/// <summary>
/// Save the painted car as a custom skin.
/// </summary>
public class SkinSavedEvent
{
}
