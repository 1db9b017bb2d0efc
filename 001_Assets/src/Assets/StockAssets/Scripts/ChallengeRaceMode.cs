/*
 * Runs a challenge race against one spawned opponent. Once started it shows RaceInfo's race time,
 * and each LapEvent reports its vehicle finished in the next position, ending the race when no
 * vehicles are still running.
 */
using UnityEngine;
using System;

public class ChallengeRaceMode : MonoBehaviour, IRaceMode {
	
	private Hud hud;
	private RaceInfo raceInfo;
	
	private bool raceStarted;
	
	private int raceEndPosition = 1;
	
	void Start() {
		EventBus.Instance.Subscribe<LapEvent>(this);
		
		hud = Hud.Instance;
		raceInfo = RaceInfo.Instance;
		raceStarted = false;
	}
	
	void Update() {
		if (!raceStarted) {
			return;
		}
		
		TimeSpan ts = TimeSpan.FromSeconds(raceInfo.RaceTime);
		
		// Minutes and Seconds are components of the time span, so 3725 seconds shows 02:05.
		hud.TimeText = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
	}

	public void InitRace() {
		RushSpawner rushSpawner = transform.Find("_RushSpawner").GetComponent<RushSpawner>();
		rushSpawner.Oponents = 1;
		
		rushSpawner.Spawn();
	}

	public void StartRace() {
		raceStarted = true;
	}
	
	private void OnLapEvent(object source, LapEvent evt) {
		var vehicle = evt.Vehicle.GetComponent<RusherVehicle>();
		
		EventBus.Instance.Dispacth(this, new IndividualRaceFinishEvent(vehicle, raceEndPosition, raceInfo.RaceTime));
		raceEndPosition++;

		if (raceInfo.VehiclesRunning == 0) {
			EventBus.Instance.Dispacth(this, new RaceFinishEvent());
		}
	}
}
