/// <summary>
/// Carries the chosen Vehicle, set only by the constructor.
/// </summary>
public class VehicleSelectedEvent
{
    public VehicleSelectedEvent(Vehicle vehicle)
    {
        Vehicle = vehicle;
    }

    public Vehicle Vehicle { get; private set; }
}
