/*
 * Base class for a quest trigger in a level: when the player's vehicle enters it, time slows to a
 * stop and a dialog offers the quest. Accepting moves the vehicle to startPoint, hides the other
 * panels and runs OnQuestWillStart, then OnQuestStarted. The running quest mode later calls
 * QuestWon or QuestLose, which restore the panels and call OnQuestEnded. The static all list holds
 * the panels still open and ActiveQuest the one being played, so only one quest runs at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using RenreTo;

public abstract class QuestPanel : MonoBehaviour {
	
	private static QuestPanel activeQuest;
	
	public static List<QuestPanel> all = new List<QuestPanel>();
	
	public static QuestPanel ActiveQuest {
		get {
			return activeQuest;
		}
	}
    
	public Transform startPoint;
	
	public Quest quest;
	
    protected TextMesh title;
    protected TextMesh description;
    
	protected RusherVehicle vehicle;
    protected EngineSound engineSound;
    
    private LinearInterpolator reduceTimeScale;
    private float fixedDeltaTime;
    private float lastTimeScale;
    
	private int vehicleLayer;
	
	private bool alreadyFired;
	
	void Awake() {
		// Each Awake clears the active quest, so a freshly loaded level starts with none.
		activeQuest = null;
		
        var qdao = new QuestDAO();
        var quest = qdao.GetQuestByPath(Application.loadedLevelName + "_" + name);
        
		// QuestWon stores state 2, so won quests, like ones without a record, remove their panel.
		if (quest == null || quest.State == 2) {
			Destroy(gameObject);
			return;
		}
		
		all.Add(this);
		
		lastTimeScale = Time.timeScale;
		fixedDeltaTime = Time.fixedDeltaTime;
		
		vehicleLayer = LayerMask.NameToLayer("Vehicles");
		
		title = transform.Find("Title").GetComponent<TextMesh>();
		
        // The reward line reads the inspector-assigned quest field, not the record loaded above.
        var questData = string.Format("{0}: # {1} + {2} XP", Localize.Instance.LocalizeKey("@{Strings.Reward}"), this.quest.Reward, this.quest.Xp);
        
		foreach (TextMesh tm in GetComponentsInChildren<TextMesh>()) {
			if (tm.name.Equals("Description")) {
				tm.text = questData;
                description = tm;
			}
		}
	}
    
    void Update() {
        // While a slowdown runs, the time scale follows the interpolator from 1 to 0; once it
        // finishes, time freezes and the dialog opens.
        if (alreadyFired && reduceTimeScale != null) {
            if (reduceTimeScale.HasFinished()) {
                alreadyFired = false;
                reduceTimeScale.Reset();
                engineSound.Pause();
                SetTimeScale(0.0f);
                Messagebox.EnableTitleBar(true);
                Messagebox.Show(title.text, GetQuestMessageText(), GetAcceptButtonText(), GetCancelButtonText(),
                    new Messagebox.ButtonAcceptClicked(OnQuestAccepted), new Messagebox.ButtonCancelClicked(OnQuestRejected));
            } else {
                SetTimeScale(reduceTimeScale.Interpolate());   
            }
        }
    }
	
	void OnDestroy() {
		all.Remove(this);
	}
	
	void OnTriggerEnter(Collider vehicle) {
		// An entry is ignored if the time scale changed since the previous entry.
		var tmp = lastTimeScale;
		lastTimeScale = Time.timeScale;
		if (tmp != Time.timeScale) {
			return;
		}
        
		if (activeQuest != null) {
            return;
        }
		
		if (!alreadyFired && (vehicle.gameObject.layer & vehicleLayer) > 0 && vehicle.transform.root.name.Equals(Constants.PLAYER_GO_NAME)) {
			alreadyFired = true;
			
			this.vehicle = vehicle.transform.root.GetComponent<RusherVehicle>();
			
			// The slowdown length is 8 / Speed, so Speed 20 gives 0.4 and Speed 40 gives 0.2.
			reduceTimeScale = new LinearInterpolator(1.0f, 0.0f, 8.0f / this.vehicle.Speed);
            engineSound = this.vehicle.GetComponentInChildren<EngineSound>();
		}
	}
	
	void OnTriggerExit(Collider vehicle) {
		// Leaving before the dialog appears restores normal time and re-arms the trigger.
		if ((vehicle.gameObject.layer & vehicleLayer) > 0 && vehicle.transform.root.name.Equals(Constants.PLAYER_GO_NAME)) { 
			if (alreadyFired && reduceTimeScale != null) {
				SetTimeScale(1.0f);
			}
			alreadyFired = false;
		}
	}
    
    protected abstract string GetQuestTitleText();
    protected abstract string GetQuestMessageText();
    protected abstract string GetQuestWonText();
    protected abstract string GetQuestLoseText();
    protected abstract string GetAcceptButtonText();
    protected abstract string GetCancelButtonText();
    protected abstract void OnQuestWillStart();
	protected abstract void OnQuestStarted();
    protected abstract void OnQuestEnded(bool won);
	
	public void QuestWon() {
		var qdao = new QuestDAO();
        var quest = qdao.GetQuestByPath(Application.loadedLevelName + "_" + name);
        quest.State = 2;
        qdao.Persist(quest);
		
        var sdao = new SystemInfoDAO();
        var pdao = new PlayerDAO();
		var player = sdao.GetPlayer();
		
		player.Money += quest.Reward;
		player.Xp += quest.Xp;
		
		pdao.Persist(player);

        var endQuest = vehicle.gameObject.AddComponent<EndQuest>();
        endQuest.Text = Localize.Instance.LocalizeKey("@{Strings.Congratulations}").ToUpper();
        endQuest.Message = GetQuestWonText();
        endQuest.Won = true;

		all.Remove(this);
		// Destroy takes effect after this frame's updates, so the steps below still run on this
		// panel.
		Destroy(gameObject);

		all.ForEach((QuestPanel q) => q.gameObject.SetActive(true));
		
		activeQuest = null;

        OnQuestEnded(true);
        
		if (!AchievementManager.Instance.IsAchieved(11)) {
			AchievementManager.Instance.SetProgress(11, 100.0);
			AchievementManager.Instance.SetProgress(24, AchievementManager.Instance.GetProgress(24) + 3.45);
		}
        
        LeaderboardManager.Instance.Increment(1, 10 * quest.Town.Id);
        LeaderboardManager.Instance.Increment(quest.Town.Id + 1, 10 * quest.Town.Id);
		
		// When this was the last open panel, an all-completed dialog follows.
		if (all.Count == 0) {
			Messagebox.Close();
			Messagebox.SetDelay(3.5f);
			Messagebox.EnableTitleBar(true);
			Messagebox.Show("@{QuestPanel.AllCompleted.Title}", "@{QuestPanel.AllCompleted.Message}", 
				Localize.Instance.LocalizeKey("@{Strings.Ok}").ToUpper(), null);
		}
	}
    
    /// <summary>
    /// A loss saves nothing, so the quest stays open; only the banner, the panels and the active
    /// quest are reset.
    /// </summary>
    public void QuestLose() {
        var endQuest = vehicle.gameObject.AddComponent<EndQuest>();
        endQuest.Text = Localize.Instance.LocalizeKey("@{EndRace.Finished}").ToUpper();
        endQuest.Message = GetQuestLoseText();
        endQuest.Won = false;
        
		all.ForEach((QuestPanel q) => q.gameObject.SetActive(true));
		
		activeQuest = null;
		
        OnQuestEnded(false);
    }
    
    /// <summary>
    /// Ends the attempt as lost without a banner, then runs the accept path again from startPoint.
    /// </summary>
    public void QuestRestart() {
        OnQuestEnded(false);
        OnQuestAccepted();
    }
	
	private void OnQuestAccepted() {
        vehicle.Rigidbody.velocity = Vector3.zero;
        if (startPoint != null) {
            vehicle.transform.position = startPoint.position + Vector3.up * 0.1f;
            vehicle.transform.forward = startPoint.forward;
        }
        
        Hud.Instance.HideHud();
        
        // Only this panel stays active during the quest.
        all.ForEach((QuestPanel q) =>  { 
            q.gameObject.SetActive(q.gameObject.Equals(gameObject));
            Debug.Log(q.name + " " + q.gameObject.Equals(gameObject));
        });
        
		activeQuest = this;
        
		// OnQuestWillStart runs after the first crop-mark transition; the HUD, engine sound,
		// normal time and OnQuestStarted follow the second.
		CropMarkEffect.Install(0.5f, 0.25f, () => {
            OnQuestWillStart();
			CropMarkEffect.Install(0.0f, 0.25f, () => {
                Hud.Instance.ShowHud();
                engineSound.Play();
                SetTimeScale(1.0f);			
				OnQuestStarted();
			});
		});
	}
    
    private void OnQuestRejected() {
        engineSound.Play();
        SetTimeScale(1.0f);
    }
    
    /// <summary>
    /// fixedDeltaTime scales from the value captured in Awake, which keeps physics steps per game
    /// second constant: 0.02 at scale 1 becomes 0.01 at 0.5.
    /// </summary>
    private void SetTimeScale(float timeScale) {
        Time.fixedDeltaTime = fixedDeltaTime * timeScale;
        Time.timeScale = timeScale;
        engineSound.SetSoundSpeed(timeScale);
    }
}
