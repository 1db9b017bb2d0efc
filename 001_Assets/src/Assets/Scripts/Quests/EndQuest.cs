/*
 * Shows Text as a label that fades in, waits and fades out, styled by Won, plus Message as a
 * five-second HUD notification. Text, Message and Won must be set before Start runs. The component
 * removes itself once the two-second animation ends, and OnDestroy tears down the label.
 */
using UnityEngine;
using RenreTo.GUI;

public class EndQuest : MonoBehaviour {
    
    private static readonly float FADE_IN_TIME = 0.5f;
    private static readonly float FADE_OUT_DELAY = 1.0f;
    private static readonly float FADE_OUT_TIME = 0.5f;
    
	public string Text { get; set; }
	public string Message { get; set; }
	public bool Won { get; set; }
	
	private RenreTo.GUI.Label textLabel;
	
	void Start() {
		var animation = new SequenceAnimations();
		animation.Add(new FadeInAnimation(FADE_IN_TIME));
		animation.Add(new FadeOutAnimation(FADE_OUT_TIME, FADE_OUT_DELAY));
		
		textLabel = new RenreTo.GUI.Label("_EndQuestText", Text);
		textLabel.SetAllAnchors(true);
		textLabel.SetStyle(GUIBinder.ParseStyle(string.Format("GuiFinal/Skin:EndQuest{0}Text", Won ? "Won" : "Lose")));
		textLabel.SetWidgetAnimation(animation);
		
		Hud.Instance.ShowNotification(Message, true, 5.0f);
		
		Destroy(this, FADE_IN_TIME + FADE_OUT_DELAY + FADE_OUT_TIME);
	}
	
	void OnDestroy() {
		textLabel.Detach();
		textLabel.Destroy();
		textLabel = null;
	}
}
