using UnityEngine;

/// <summary>
/// Entorno del vehículo: gravedad extra, resistencia del aire y ángulos de aterrizaje.
/// </summary>
public interface IRusherVehicleEnvironment : IRusherVehiclePart
{
	float ExtraGravity { get; set; }
	float AirResistance { get; set; }
	Vector3 LandingAngles { get; set; }
}
