using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spawner has spawned its objects, by name.
/// </summary>
public class SpawnEvent {
	public Spawner Source { get; private set; }
	public Dictionary<string, GameObject> SpawnedObejcts { get; private set; }

	/// <summary>
	/// The dictionary is stored by reference, so later changes to it show through the event.
	/// </summary>
	public SpawnEvent(Spawner source, Dictionary<string, GameObject> spawnedObjects) {
		Source = source;
		SpawnedObejcts = spawnedObjects;
	}
}

/// <summary>
/// A vehicle ended its race at a position, after a time.
/// </summary>
public class IndividualRaceFinishEvent {
	public IRusherVehicle Vehicle { get; private set; }
	public int Position { get; private set; }
	public float Time { get; private set; }

	/// <summary>
	/// Values are kept as passed. No check is made here.
	/// </summary>
	public IndividualRaceFinishEvent(IRusherVehicle vehicle, int position, float time) {
		Vehicle = vehicle;
		Position = position;
		Time = time;
	}
}

/// <summary>
/// The race is over for every vehicle.
/// </summary>
public class RaceFinishEvent {
}
