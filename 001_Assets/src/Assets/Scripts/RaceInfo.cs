using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The race runtime (in the track's -Logic scene, and in towns): the vehicles still running, ranked by laps and by
/// the distance left to the finish; the race time; the race mode of the race's type, set up at start (InitRace)
/// and started when the intro ends (StartRace). In the modes that do not finish vehicles themselves (all but
/// Elimination and Challenge), a vehicle finishes when it has run the race's laps, at the next position.
/// </summary>
public class RaceInfo : MonoBehaviour {

	public static RaceInfo Instance { get; private set; }

	private List<RusherVehicle> running = new List<RusherVehicle>();
	private Race race;
	private IRaceMode raceMode;
	private float startTime = -1;
	private int finished;

	public float RaceTime {
		get { return startTime < 0 ? 0 : Time.time - startTime; }
	}

	public int VehiclesRunning {
		get { return Ranking().Count; }
	}

	private void Awake() {
		Instance = this;
		EventBus.Instance.Subscribe<VehicleInitializedEvent>(this);
		EventBus.Instance.Subscribe<IndividualRaceFinishEvent>(this);
		EventBus.Instance.Subscribe<LapEvent>(this);
	}

	private void Start() {
		race = SessionManager.Instance.Get<Race>(Constants.RACE);
		if (race == null) {
			return;
		}

		Type modeType = race.Type == Race.RaceType.Elimination ? typeof(EliminationRaceMode)
			: race.Type == Race.RaceType.Challenge ? typeof(ChallengeRaceMode) : typeof(SimpleRaceMode);
		foreach (MonoBehaviour behaviour in (MonoBehaviour[])FindObjectsOfType(typeof(MonoBehaviour))) {
			if (behaviour is IRaceMode && behaviour.GetType() != modeType) {
				DestroyImmediate(behaviour.gameObject);
			} else if (behaviour is IRaceMode) {
				raceMode = (IRaceMode)behaviour;
			}
		}

		if (raceMode != null) {
			raceMode.InitRace();
		}
	}

	private void OnDestroy() {
		EventBus.Instance.Unsubscribe<VehicleInitializedEvent>(this);
		EventBus.Instance.Unsubscribe<IndividualRaceFinishEvent>(this);
		EventBus.Instance.Unsubscribe<LapEvent>(this);
		if (Instance == this) {
			Instance = null;
		}
	}

	public void StartRace() {
		startTime = Time.time;
		foreach (RusherVehicle vehicle in Ranking()) {
			RusherVehicleGPS gps = vehicle.Get<IRusherVehicleGPS>(RusherVehicleGPS.NAME) as RusherVehicleGPS;
			if (gps != null) {
				gps.StartLapTimer();
			}
		}

		if (raceMode != null) {
			raceMode.StartRace();
		}
	}

	/// <summary>
	/// 1 for the leader; the vehicles that have finished count ahead of the running ones.
	/// </summary>
	public int GetPositionRace(GameObject vehicle) {
		return finished + Ranking().FindIndex(v => v.gameObject == vehicle) + 1;
	}

	public bool IsBehindPlayer(IRusherVehicle vehicle) {
		List<RusherVehicle> ranking = Ranking();
		int human = ranking.FindIndex(v => v.IsHuman);
		return human >= 0 && ranking.IndexOf(vehicle as RusherVehicle) > human;
	}

	public RusherVehicle GetLastVehicle() {
		List<RusherVehicle> ranking = Ranking();
		return ranking.Count > 0 ? ranking[ranking.Count - 1] : null;
	}

	public void RemoveLastVehicle() {
		RusherVehicle last = GetLastVehicle();
		if (last != null) {
			running.Remove(last);
			Destroy(last.gameObject);
		}
	}

	private List<RusherVehicle> Ranking() {
		running.RemoveAll(v => v == null);
		List<RusherVehicle> ranking = new List<RusherVehicle>(running);
		ranking.Sort((a, b) => {
			IRusherVehicleGPS ga = a.Get<IRusherVehicleGPS>(RusherVehicleGPS.NAME);
			IRusherVehicleGPS gb = b.Get<IRusherVehicleGPS>(RusherVehicleGPS.NAME);
			if (ga == null || gb == null || ga.GetCurrentWaypoint() == null || gb.GetCurrentWaypoint() == null) {
				return 0;
			}
			int byLap = gb.GetLap().CompareTo(ga.GetLap());
			return byLap != 0 ? byLap : ga.GetCurrentWaypoint().distance.CompareTo(gb.GetCurrentWaypoint().distance);
		});
		return ranking;
	}

	private void OnVehicleInitializedEvent(object source, VehicleInitializedEvent evt) {
		RusherVehicle vehicle = evt.RusherVehicle as RusherVehicle;
		if (vehicle != null && !running.Contains(vehicle)) {
			running.Add(vehicle);
		}
	}

	private void OnIndividualRaceFinishEvent(object source, IndividualRaceFinishEvent evt) {
		if (running.Remove(evt.Vehicle as RusherVehicle)) {
			finished++;
		}
	}

	private void OnLapEvent(object source, LapEvent evt) {
		if (race == null || race.Type == Race.RaceType.Elimination || race.Type == Race.RaceType.Challenge || evt.Lap < race.Laps) {
			return;
		}

		RusherVehicle vehicle = evt.Vehicle.GetComponent<RusherVehicle>();
		if (running.Contains(vehicle)) {
			EventBus.Instance.Dispacth(this, new IndividualRaceFinishEvent(vehicle, finished + 1, RaceTime));
			if (VehiclesRunning == 0) {
				EventBus.Instance.Dispacth(this, new RaceFinishEvent());
			}
		}
	}
}
