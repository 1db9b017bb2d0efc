/// <summary>
/// Event carrying a Paused flag, fixed when the event is constructed.
/// </summary>
public class AirPlayPauseEvent
{
    public AirPlayPauseEvent (bool paused)
    {
        Paused = paused;
    }

    public bool Paused { get; private set; }
}
