/*
 * Times a top-speed attempt from its own GameObject, counting down from the active quest's Time
 * with the same notices as SprintQuestMode. On each frame with at least one second left, it wins
 * the quest once the tracked vehicle's Speed times MS_TO_KMS exceeds quest.Speed. Running out of
 * time loses the quest, and either outcome hides the timer and destroys the whole object.
 */
using UnityEngine;
using System;

public class TopSpeedQuestMode : MonoBehaviour {
    
    private Hud hud;
    private RusherVehicle vehicle;
    private float countdown;
    
    private int vehicleLayer;
    
    void Start() {
        vehicleLayer = LayerMask.NameToLayer("Vehicles");
        
        hud = Hud.Instance;
        hud.SetTimeVisible(RenreTo.GUI.Visibility.VISIBLE);
        
        // The vehicle is whichever RusherVehicle FindObjectOfType returns, looked up once.
        vehicle = FindObjectOfType(typeof(RusherVehicle)) as RusherVehicle;
        
        countdown = QuestPanel.ActiveQuest.quest.Time;
    }
    
    void Update() {
        if (countdown > QuestPanel.ActiveQuest.quest.Time - 4 && countdown - Time.deltaTime < QuestPanel.ActiveQuest.quest.Time - 4) {
            hud.ShowNotification(Localize.Instance.LocalizeKey("@{Hud.Notification.EliminationRace.OutOfTime}"), 5.0f);
        }

        countdown -= Time.deltaTime;
        if (countdown > 11 && countdown - Time.deltaTime < 11) {
            hud.TimeColor = Color.red;
            hud.ShowNotification(Localize.Instance.LocalizeKey("@{Hud.Notification.EliminationRace.HurryUp}"), 5.0f);
        }

        // The timeout is checked first, so reaching the target on that final frame still loses.
        if (countdown < 1.0f) {
            countdown = QuestPanel.ActiveQuest.quest.Time;
            
            hud.TimeColor = Color.white;
            hud.SetTimeVisible(RenreTo.GUI.Visibility.HIDDEN);
            
            QuestPanel.ActiveQuest.QuestLose();
            
            Destroy(gameObject);
        } else {
            // The comparison is strict: matching quest.Speed exactly does not win.
            if (vehicle.Speed * Constants.MS_TO_KMS > QuestPanel.ActiveQuest.quest.Speed) {
                hud.SetTimeVisible(RenreTo.GUI.Visibility.HIDDEN);
                
                QuestPanel.ActiveQuest.QuestWon();
                
                Destroy(gameObject);
            } else {
                var ts = TimeSpan.FromSeconds(countdown);
                hud.TimeText = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
            }
        }
    }
    
    void OnTriggerEnter(Collider vehicle) {
        if ((vehicle.gameObject.layer & vehicleLayer) > 0 && vehicle.transform.root.name.Equals(Constants.PLAYER_GO_NAME)) {
        }
    }
}
