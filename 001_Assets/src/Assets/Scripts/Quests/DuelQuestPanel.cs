/*
 * Sets up a duel quest. At load it hides its course and turns the first path's children into a
 * looping waypoint list. Just before the quest starts, it spawns a random AI opponent on the first
 * waypoint and shows the course. The player and the opponent each get a DuelQuestMode with the
 * same checkpoint count, and ending the quest removes the opponent, the player's mode and the
 * course.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using static PathFinder;

public class DuelQuestPanel : QuestPanel {
    
    public GameObject endPoint;
    
	public GameObject indicators;
	
    public GameObject[] paths;
    public GameObject checkpoints;
    
    private Waypoint[] waypoints;
    
    private GameObject oponentInstance;
    public int oponentOffset = 1;
    
    void Start() {
        if (endPoint != null) {
            endPoint.SetActive(false);
        }
        if (checkpoints != null) {
            checkpoints.SetActive(false);
        }
		if (indicators != null) {
			indicators.SetActive(false);	
		}
        
        // Without an end point, a path or any checkpoint the duel cannot run, so the whole panel
        // object is removed.
        if (endPoint == null) {
            Destroy(gameObject);
            return;
        }
        
        if (paths == null || paths.Length == 0 || checkpoints == null || checkpoints.transform.childCount == 0) {
            Destroy(gameObject);
            return;
        }
        
        // Each waypoint faces the next child; the last child has no next one, so it uses its own
        // transform's forward.
        var w = new List<Waypoint>();
        for (int i = 0; i < paths[0].transform.childCount; ++i) {
            var wt = paths[0].transform.GetChild(i);
            var next = i < paths[0].transform.childCount - 1 ? 
                paths[0].transform.GetChild((i + 1)).position :
                wt.position + wt.forward;
            var dw = new Waypoint();
            var forward = next - wt.position;
            forward.Normalize();
            dw.index = i;
            dw.path = wt.name;
            dw.forward = forward;
            dw.right = Vector3.Cross(Vector3.up, forward).normalized;
            dw.position = wt.position;
            dw.distance = 0.0f;
            dw.streetWidth = 20.0f;
            dw.endCount = paths[0].transform.childCount - i - 1;
            w.Add(dw);
        }
        // Orders waypoints by the integer starting at character 8 of each child name, so every
        // name needs one there; all names then become the single path label "A".
        w.Sort((Waypoint x, Waypoint y) => int.Parse(x.path.Substring(8)).CompareTo(int.Parse(y.path.Substring(8))));
        w.ForEach((Waypoint w2) => w2.path = "A");
        // Distances are filled backwards: each is the step to the next waypoint plus that one's
        // distance, and the last wraps to the first, whose distance is still 0. Points at x = 0,
        // 10, 30 get 60, 50 and 30, so the first holds the full loop length.
        for (int i = w.Count - 1; i >= 0; --i) {
            var w2 = w[i];
            var nw = w[i + 1 >= w.Count ? 0 : i + 1];
            w2.distance = (nw.position - w2.position).magnitude + nw.distance;
        }
        waypoints = w.ToArray();
    }
    
    protected override string GetQuestTitleText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.DuelTitle}");
    }
    
    protected override string GetQuestMessageText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.DuelMessage}") + "\n" + description.text;
    }
    
    protected override string GetQuestWonText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.DuelWon}");
    }
    
    protected override string GetQuestLoseText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.DuelLose}");	
    }
    
    protected override string GetAcceptButtonText() {
        return Localize.Instance.LocalizeKey("@{Strings.Accept}");
    }
    
    protected override string GetCancelButtonText() {
        return Localize.Instance.LocalizeKey("@{Strings.Cancel}");
    }
    
    protected override void OnQuestWillStart() {
        var systemInfo = new SystemInfoDAO().GetPlayer();
        // Takes the first of one random player picked with oponentOffset passed for both of those
        // arguments; that player's vehicle ItemPath plus "Race" names the prefab loaded from
        // Resources.
        var player = new PlayerDAO().GetRandomPlayers(systemInfo, systemInfo.Vehicle, oponentOffset, oponentOffset, 1).FirstOrDefault();
        GameObject prefab = Resources.Load(player.Vehicle.ItemPath + "Race", typeof(GameObject)) as GameObject;
        oponentInstance = Instantiate(prefab, waypoints[0].position, Quaternion.LookRotation(waypoints[0].forward)) as GameObject;
        VehicleLoader.LoadWheels(player, player.Vehicle, oponentInstance);
        VehicleLoader.LoadVehicleSkinRandomly(player.Vehicle, oponentInstance, true, true);
        
        // Tuning comes from the same record used to pick the opponent, not from the opponent's own
        // record.
        var improvements = new VehicleImprovementHelper(systemInfo);
        var facade = oponentInstance.GetComponent<RusherVehicleFacade>();
        
        facade.pilotType = RusherVehicleFacade.PilotType.AITown;
        facade.waypoints = waypoints;
        facade.player = player;
        
        facade.breakingTime = improvements.BreakingTime;
        facade.maneuverability = improvements.Maneuverability;
        facade.maxSteerAngle = improvements.MaxSteerAngle;
        facade.speedFactor = improvements.SpeedFactor;
        facade.timeFactor = improvements.TimeFactor;
        
        facade.spawnPosition = 0;
        			
        // The opponent's DuelQuestMode is added only once it reports itself initialized.
        EventBus.Instance.Subscribe<VehicleInitializedEvent>(oponentInstance, this);
        
        if (checkpoints != null) {
            checkpoints.SetActive(true);
        }
        endPoint.SetActive(true);
		if (indicators != null) {
			indicators.SetActive(true);	
		}
    }
    
    protected override void OnQuestStarted() {
        var duel = vehicle.gameObject.AddComponent<DuelQuestMode>();
        // One more than the number of checkpoint children, the same count the opponent gets.
        duel.checkpointCount = checkpoints.transform.childCount + 1;
    }
    
    protected override void OnQuestEnded(bool won) {
        if (checkpoints != null) {
            checkpoints.SetActive(false);
        }
        Destroy(oponentInstance);
        oponentInstance = null;
        
        Destroy(vehicle.gameObject.GetComponent<DuelQuestMode>());
        endPoint.SetActive(false);
        
        MinimapCamera.Instance.FindVehicles();
		if (indicators != null) {
			// Resets each indicator's shared material so the next attempt starts with them unlit.
			Array.ForEach(indicators.GetComponentsInChildren<Renderer>(), (Renderer r) => {
				r.sharedMaterial.SetFloat("_Factor", 0.0f);	
			});
			indicators.SetActive(false);
		}
    }
    
    /// <summary>
    /// Runs once: it activates the opponent's AI pilot if present, gives it the checkpoint tracker,
    /// then unsubscribes.
    /// </summary>
    private void OnVehicleInitializedEvent(object source, VehicleInitializedEvent e) {
        RusherVehicleAIPilot pilot = e.RusherVehicle.Get<RusherVehicleAIPilot>(RusherVehicleAIPilot.NAME);
        if (pilot != null) {
            pilot.Active = true;
        }
        
        var duel = e.RusherVehicle.Transform.gameObject.AddComponent<DuelQuestMode>();
        duel.checkpointCount = checkpoints.transform.childCount + 1;
        
        EventBus.Instance.Unsubscribe<VehicleInitializedEvent>(this);
    }
}
