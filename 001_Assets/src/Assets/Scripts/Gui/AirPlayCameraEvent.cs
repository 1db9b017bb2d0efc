/// <summary>
/// Event with no data; sending it is the whole message.
/// </summary>
public class AirPlayCameraEvent
{
}
