/*
 * Offers a top-speed quest whose dialog names the target speed and time limit. Starting it creates
 * a separate _TopSpeedQuestMode object, which ending it finds by name and destroys.
 */
using UnityEngine;

public class TopSpeedQuestPanel : QuestPanel {
    
    void Start() {
    }
    
    protected override string GetQuestTitleText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.TopSpeedTitle}");
    }
    
    protected override string GetQuestMessageText() {
        var systemInfo = new SystemInfoDAO().GetSystemInfo();
        // For metric, quest.Speed is shown as-is and labelled KM/H; otherwise it is divided by
        // MS_TO_KMS, multiplied by MS_TO_MPH, rounded and labelled MPH.
        var isMetric = systemInfo.MeasureUnit == SystemInfo.MeasureUnits.Metric;
        var unit = isMetric ? "KM/H" : "MPH";
        var speed = Localize.Instance.LocalizeKey("@{QuestPanel.TopSpeedMessage}");
        var shownSpeed = isMetric ? quest.Speed : Mathf.RoundToInt(quest.Speed / Constants.MS_TO_KMS * Constants.MS_TO_MPH);
        // The localized message takes the speed as {0}, the unit as {1} and quest.Time as {2}.
        speed = string.Format(speed, shownSpeed, unit, quest.Time);
        
        return speed + "\n" + description.text;
    }
    
    protected override string GetQuestWonText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.TopSpeedWon}");
    }
    
    protected override string GetQuestLoseText() {
        return Localize.Instance.LocalizeKey("@{QuestPanel.TopSpeedLose}");
    }
    
    protected override string GetAcceptButtonText() {
        return Localize.Instance.LocalizeKey("@{Strings.Accept}");
    }
    
    protected override string GetCancelButtonText() {
        return Localize.Instance.LocalizeKey("@{Strings.Cancel}");
    }
    
    protected override void OnQuestWillStart() {
    }
    
    protected override void OnQuestStarted() {
        // The name must match the lookup in OnQuestEnded.
        var tm = new GameObject("_TopSpeedQuestMode");
        tm.AddComponent<TopSpeedQuestMode>();
    }
    
    protected override void OnQuestEnded(bool won) {
        Destroy(GameObject.Find("_TopSpeedQuestMode"));
    }
}
