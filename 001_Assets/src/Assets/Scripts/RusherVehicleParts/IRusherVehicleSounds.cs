using UnityEngine;

// The skid and nitrous sounds of a vehicle.
public interface IRusherVehicleSounds : IRusherVehiclePart {
	AudioClip AudioClipSkidSound { get; set; }
	AudioClip AudioClipNitrous { get; set; }
	void StopSound();
	void PlaySound();
}
