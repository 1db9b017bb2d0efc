/*
 * Declares what a race vehicle exposes to its parts and listeners: wheels, physics, ground
 * contact, driver kind and a registry of named parts.
 */
using UnityEngine;

// The public face of RusherVehicle that its parts and listeners use.
public interface IRusherVehicle {
	WheelSettings WheelSettings { get; set; }
	WheelInfo FrontLeftWheel { get; set; }
	WheelInfo FrontRightWheel { get; set; }
	WheelInfo RearLeftWheel { get; set; }
	WheelInfo RearRightWheel { get; set; }
	Rigidbody Rigidbody { get; }
	Transform Transform { get; }
	Transform CenterOfMass { get; set; }
	Vector3 SpeedVector { get; }
	Vector3 LandingAngles { get; set; }
	Vector3 FloorNormal { get; }
	float Speed { get; }
	float SpeedFactor { get; }
	float SqrCamDistance { get; }
	int FloorLayer { get; set; }
	int SideWalkLayer { get; set; }
	int SpawnPosition { get; set; }
	bool IsAnyWheelGrounded { get; }
	bool IsAnyDriveWheelGrounded { get; }
	bool AllWheelsGrounded { get; }
	bool IsHuman { get; }
	bool IsIA { get; }
	bool IsVisible { get; }
	void Add(IRusherVehiclePart vehiclePart);
	bool Remove(IRusherVehiclePart part);
	/// <summary>
	/// Looks a part up by its name and gives it as T; callers such as RaceInfo check the result for
	/// null.
	/// </summary>
	T Get<T>(string partName) where T: IRusherVehiclePart;
	void Initialize();
	void Hide();
	void Show();
}
