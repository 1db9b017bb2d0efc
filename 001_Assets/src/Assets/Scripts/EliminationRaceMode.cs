/*
 * Runs an elimination race in which, once StartRace has been called, a repeating countdown warns
 * through the HUD and, at each expiry, eliminates the last-placed vehicle. If that vehicle is
 * human, its finish and the race finish are dispatched and this component destroys itself;
 * otherwise the race ends when one vehicle remains.
 */
using UnityEngine;
using System;

public class EliminationRaceMode : MonoBehaviour, IRaceMode {

    private static readonly float ELIMINATION_TIME = 21.0f;

    private Hud hud;
    private RaceInfo raceInfo;
    private float countdown;
    private bool raceStarted;

    private void Start() {
        this.hud = Hud.Instance;
        this.raceInfo = RaceInfo.Instance;
        this.countdown = ELIMINATION_TIME;
        this.raceStarted = false;
    }

    private void Update() {
        if (!this.raceStarted) {
            return;
        }

        // Fires on the single frame the countdown crosses 17 seconds (21 minus 4), tested before
        // this frame's deltaTime is subtracted.
        if (this.countdown > ELIMINATION_TIME - 4.0f && this.countdown - Time.deltaTime < ELIMINATION_TIME - 4.0f) {
            this.hud.ShowNotification(Localize.Instance.LocalizeKey("@{Hud.Notification.EliminationRace.OutOfTime}"), 5.0f);
        }

        this.countdown -= Time.deltaTime;
        // Tests the already decremented value minus another deltaTime, so this fires one frame
        // early: 11.01 with a 0.02 delta triggers it.
        if (this.countdown > 11.0f && this.countdown - Time.deltaTime < 11.0f) {
            this.hud.TimeColor = Color.red;
            this.hud.ShowNotification(Localize.Instance.LocalizeKey("@{Hud.Notification.EliminationRace.HurryUp}"), 5.0f);
        }
        // Expiring below 1 rather than 0 means the display never shows 00:00.
        if (this.countdown < 1.0f) {
            this.countdown = ELIMINATION_TIME;
            this.hud.TimeColor = Color.white;

            RusherVehicle vehicle = this.raceInfo.GetLastVehicle();

            if (vehicle.IsHuman) {
                EventBus.Instance.Dispacth(this, new IndividualRaceFinishEvent(vehicle, this.raceInfo.VehiclesRunning, this.raceInfo.RaceTime));
                EventBus.Instance.Dispacth(this, new RaceFinishEvent());
                Destroy(this);
            } else {
                this.hud.ShowNotification(vehicle.name + " " + Localize.Instance.LocalizeKey("@{Hud.Notification.EliminationRace.Eliminated}"), 5.0f);
                this.raceInfo.RemoveLastVehicle();
                if (this.raceInfo.VehiclesRunning == 1) {
                    // After the removal only the winner is left, so it is reported in place 1.
                    EventBus.Instance.Dispacth(this, new IndividualRaceFinishEvent(this.raceInfo.GetLastVehicle(), 1, this.raceInfo.RaceTime));
                    EventBus.Instance.Dispacth(this, new RaceFinishEvent());
                    Destroy(this);
                }
            }
        }
        TimeSpan t = TimeSpan.FromSeconds(this.countdown);
        this.hud.TimeText = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
    }

    public void InitRace() {

        RushSpawner spawner = transform.Find("_RushSpawner").GetComponent<RushSpawner>();
        spawner.Oponents = 5.0f;
        spawner.Spawn();
    }

    public void StartRace() {
        this.raceStarted = true;
    }
}
