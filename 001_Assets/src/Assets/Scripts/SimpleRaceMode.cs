using UnityEngine;

/// <summary>
/// The simple and time-trial race: a full field; RaceInfo finishes each vehicle on its last lap.
/// </summary>
public class SimpleRaceMode : MonoBehaviour, IRaceMode {

    public void InitRace() {
        RushSpawner spawner = transform.Find("_RushSpawner").GetComponent<RushSpawner>();
        spawner.Oponents = 5.0f;
        spawner.Spawn();
    }

    public void StartRace() {
    }
}
