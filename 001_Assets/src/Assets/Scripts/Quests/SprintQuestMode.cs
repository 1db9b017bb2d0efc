/*
 * Times a sprint on the player's vehicle, counting down from the active quest's Time. It wins on
 * entering any checkpoint-layer trigger and loses once less than one second remains, hiding the
 * timer and removing itself either way.
 */
using UnityEngine;
using System;
using RenreTo;
using RenreTo.GUI;

public class SprintQuestMode : MonoBehaviour {
    
    private Hud hud;
    private float countdown;
    
    private int checkpointLayer;
    private int indicatorLayer;
    
    void Start() {
        checkpointLayer = LayerMask.NameToLayer("Checkpoint");
		indicatorLayer = LayerMask.NameToLayer("Indicators");
		
        hud = Hud.Instance;
        hud.SetTimeVisible(Visibility.VISIBLE);
        
        countdown = QuestPanel.ActiveQuest.quest.Time;
    }
    
    void Update() {
        // Fires on the frame the countdown, before this frame's decrement, passes Time - 4: at 56
        // seconds left of 60.
        if (countdown > QuestPanel.ActiveQuest.quest.Time - 4 && countdown - Time.deltaTime < QuestPanel.ActiveQuest.quest.Time - 4) {
            hud.ShowNotification(Localize.Instance.LocalizeKey("@{Hud.Notification.EliminationRace.OutOfTime}"), 5.0f);
        }

        countdown -= Time.deltaTime;
        // Checked after the decrement, so the warning and red timer come on the frame before the
        // next decrement would take the countdown below 11.
        if (countdown > 11 && countdown - Time.deltaTime < 11) {
            hud.TimeColor = Color.red;
            hud.ShowNotification(Localize.Instance.LocalizeKey("@{Hud.Notification.EliminationRace.HurryUp}"), 5.0f);
        }

        // Losing below 1 rather than 0 keeps the truncated display from showing 00:00: 1.7 seconds
        // left reads 00:01.
        if (countdown < 1.0f) {
            countdown = QuestPanel.ActiveQuest.quest.Time;
            
            hud.TimeColor = Color.white;
            hud.SetTimeVisible(Visibility.HIDDEN);
            
            QuestPanel.ActiveQuest.QuestLose();
            
            Destroy(this);
        } else {
            TimeSpan ts = TimeSpan.FromSeconds(countdown);
            hud.TimeText = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
        }
    }
    
    void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == checkpointLayer) {
            hud.SetTimeVisible(Visibility.HIDDEN);
            
            QuestPanel.ActiveQuest.QuestWon();
            
            Destroy(this);
        } else if (other.gameObject.layer == indicatorLayer) {
			other.renderer.material.SetFloat("_Factor", 1.0f);
		}
    }
}
