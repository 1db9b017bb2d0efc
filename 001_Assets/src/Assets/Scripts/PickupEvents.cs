/// <summary>
/// Nitro starts burning; the percentage of the tank left.
/// </summary>
public class NitroStartEvent {
	/// <summary>
	/// Stored as passed. No range check is made here.
	/// </summary>
	public float NitroPercentage { get; private set; }

	public NitroStartEvent(float nitroPercentage) {
		NitroPercentage = nitroPercentage;
	}
}

/// <summary>
/// Nitro stops burning; the quantity left.
/// </summary>
public class NitroStopEvent {
	/// <summary>
	/// Set only in the constructor, so a dispatched event cannot change.
	/// </summary>
	public float Quantity { get; private set; }

	public NitroStopEvent(float quantity) {
		Quantity = quantity;
	}
}

/// <summary>
/// A nitro pickup was taken.
/// </summary>
public class NitroPickupEvent {
	/// <summary>
	/// Set only in the constructor.
	/// </summary>
	public float Quantity { get; private set; }

	public NitroPickupEvent(float quantity) {
		Quantity = quantity;
	}
}

/// <summary>
/// The vehicle drove over an accelerator pad.
/// </summary>
public class AcceleratorStartEvent {
}

/// <summary>
/// The accelerator pad's boost ended.
/// </summary>
public class AcceleratorStopEvent {
}
