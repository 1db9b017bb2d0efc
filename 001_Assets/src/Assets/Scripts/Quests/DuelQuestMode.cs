/*
 * Counts the distinct checkpoint-layer triggers a duel racer enters. When the count reaches
 * checkpointCount, a human racer wins the active quest and any other racer makes the player lose.
 * The duel panel adds one copy to each racer.
 */
using UnityEngine;
using System.Collections.Generic;

public class DuelQuestMode : MonoBehaviour {
    
    public GameObject oponent;
    
    private RusherVehicle vehicle;
    private int checkpointLayer;
    private HashSet<Collider> checkpoints;

    public int checkpointCount = 1;
	
	private int indicatorLayer;
    
    void Start() {
        vehicle = GetComponent<RusherVehicle>();
        
        checkpointLayer = LayerMask.NameToLayer("Checkpoint");
        checkpoints = new HashSet<Collider>();
		
		indicatorLayer = LayerMask.NameToLayer("Indicators");
    }
    
    void OnTriggerEnter(Collider other) {
        // A trigger already in the set is skipped, so each checkpoint counts once.
        if (other.gameObject.layer == checkpointLayer && !checkpoints.Contains(other)) {
            checkpoints.Add(other);
            
            if (checkpoints.Count == checkpointCount) {
                RusherVehicle endPoint = GetComponent<RusherVehicle>();
                if (endPoint.IsHuman) {
                    QuestPanel.ActiveQuest.QuestWon();
                    
                    Destroy(this);
                } else {
                    QuestPanel.ActiveQuest.QuestLose();
                }
            }
        } else if (other.gameObject.layer == indicatorLayer && vehicle.IsHuman) {
			other.renderer.material.SetFloat("_Factor", 1.0f);
		}
    }
}
