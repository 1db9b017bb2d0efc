/// <summary>
/// A vehicle has all its parts initialized (source: the vehicle's GameObject).
/// </summary>
public class VehicleInitializedEvent {
	public IRusherVehicle RusherVehicle { get; private set; }

	public VehicleInitializedEvent(IRusherVehicle vehicle) {
		RusherVehicle = vehicle;
	}
}

/// <summary>
/// The gearbox changed gear.
/// </summary>
public class ChangeGearEvent {
	public int PreviousGear { get; private set; }
	public int CurrentGear { get; private set; }

	public ChangeGearEvent(int previousGear, int currentGear) {
		PreviousGear = previousGear;
		CurrentGear = currentGear;
	}
}

/// <summary>
/// The pilot asks for nitro.
/// </summary>
public class NitroWillStartEvent {
}

/// <summary>
/// The vehicle starts (Enter) or stops touching something (source: the vehicle's GameObject).
/// </summary>
public class CollisionEvent {
	public bool Enter { get; private set; }

	public CollisionEvent(bool enter) {
		Enter = enter;
	}
}

/// <summary>
/// The vehicle crashed for good (source: the vehicle's GameObject).
/// </summary>
public class DeadEvent {
}
