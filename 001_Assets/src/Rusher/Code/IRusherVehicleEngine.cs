/// <summary>
/// Motor de un vehículo.
/// </summary>
public interface IRusherVehicleEngine : IRusherVehiclePart
{
	float Throttle { get; set; }
	bool Handbrake { get; set; }
	int CurrentGear { get; set; }
	float CurrentGearTopSpeed { get; }
	float CurrentGearBaseSpeed { get; }
	float TopSpeed { get; }
	float MaxSpeed { get; }
	float SpeedFactorMultiplier { get; set; }
	float TimeFactorMultiplier { get; set; }
	/// <summary>
	/// The caller supplies the idle and maximum RPM, so the engine reports a value within a range
	/// it does not own.
	/// </summary>
	float GetRPM(float idleRPM, float maxRPM);
}
