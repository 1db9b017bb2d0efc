/*
 * Runs a sprint quest. It keeps its end point and indicators hidden until the quest is about to
 * start and puts a SprintQuestMode on the player's vehicle once it starts. On end it removes that
 * mode, hides the end point and resets the indicators.
 */
using UnityEngine;
using System;

public class SprintQuestPanel : QuestPanel {
    
    public GameObject endPoint;
    
	public GameObject indicators;
	
    void Start() {
        if (endPoint != null) {
            endPoint.SetActive(false);
        }
	if (indicators != null) {
		indicators.SetActive(false);	
	}
     
        // A panel without an end point cannot run its sprint, so its whole object is removed.
        if (endPoint == null) {
            Destroy(gameObject);
            return;
        }
    }
    
    protected override string GetQuestTitleText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.SprintTitle}");
    }
    
    protected override string GetQuestMessageText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.SprintMessage}") + "\n" + description.text;
    }
    
    protected override string GetQuestWonText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.SprintWon}");
    }
    
    protected override string GetQuestLoseText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.SprintLose}");
    }

    protected override string GetAcceptButtonText() {
        return Localize.Instance.LocalizeKey("@{Strings.Accept}");
    }
    
    protected override string GetCancelButtonText() {
        return Localize.Instance.LocalizeKey("@{Strings.Cancel}");
    }
    
    protected override void OnQuestWillStart() {
        endPoint.SetActive(true);
	if (indicators != null) {
		indicators.SetActive(true);
	}
    }
    
    protected override void OnQuestStarted() {
        vehicle.gameObject.AddComponent<SprintQuestMode>();
    }
    
    protected override void OnQuestEnded(bool won) {
        // Runs for both outcomes and for QuestRestart, so each attempt starts with a fresh
        // SprintQuestMode.
        Destroy(vehicle.gameObject.GetComponent<SprintQuestMode>());
        endPoint.SetActive(false);
		
		if (indicators != null) {
			// Indicators lit during the run through their material's _Factor are set back to 0
			// through the shared material before being hidden.
			Array.ForEach(indicators.GetComponentsInChildren<Renderer>(), (Renderer r) => {
				r.sharedMaterial.SetFloat("_Factor", 0.0f);	
			});
			indicators.SetActive(false);
		}
    }
}
