using UnityEngine;

/// <summary>
/// El vehículo derrapa o deja de derrapar.
/// </summary>
public class DriftEvent
{
	public bool IsDrifting { get; private set; }

	public DriftEvent(bool isDrifting)
	{
		IsDrifting = isDrifting;
	}
}

/// <summary>
/// Un vehículo completó una vuelta (origen: su GPS).
/// </summary>
public class LapEvent
{
	public GameObject Vehicle { get; private set; }
	public float LapTime { get; private set; }
	public int Lap { get; private set; }

	public LapEvent(GameObject vehicle, float lapTime, int lap)
	{
		Vehicle = vehicle;
		LapTime = lapTime;
		Lap = lap;
	}
}
