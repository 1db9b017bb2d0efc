// A part of a RusherVehicle (engine, pilot, GPS...), updated by its owner vehicle.
public interface IRusherVehiclePart {
	IRusherVehicle OwnerVehicle { get; set; }
	string Name { get; }
	void Initialize();
	void Deinitialize();
	void Update();
	void FixedUpdate();
	void OnGUI();
	void DrawGizmos();
}
