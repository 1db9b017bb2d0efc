// The driver of a vehicle: a human pilot (tilt, tap, icons, on-screen, gamepad) or the AI.
public interface IRusherVehiclePilot : IRusherVehiclePart {
	/// <summary>
	/// Settable, so the pilot of a vehicle can be swapped after it is created.
	/// </summary>
	Player Pilot { get; set; }
	float Maneuverability { get; set; }
}
