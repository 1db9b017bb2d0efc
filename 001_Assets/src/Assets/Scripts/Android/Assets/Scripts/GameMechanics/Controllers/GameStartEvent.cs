/// <summary>
/// The player and the vehicle are ready in the garage: the interface may start.
/// </summary>
public class GameStartEvent
{
}
