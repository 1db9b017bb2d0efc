/// <summary>
/// Sonido del motor de un vehículo.
/// </summary>
public interface IRusherVehicleEngineSound : IRusherVehiclePart
{
	RusherVehicleEngineSound.SoundConfig[] EngineState { get; set; }
}
