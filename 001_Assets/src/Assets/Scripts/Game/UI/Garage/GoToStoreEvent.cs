/// <summary>
/// The player lacks money and is sent to the store.
/// </summary>
public class GoToStoreEvent
{
}
