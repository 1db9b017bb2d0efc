// The steering of a vehicle.
public interface IRusherVehiclePowerSteeringSystem : IRusherVehiclePart {
	float SteerAngle { get; set; }
	float MaxSteerAngle { get; set; }
}
