/*
 * Plays the spoiler's "speed" animation forward when its object gets a NitroStartEvent, and
 * backward from the end on a NitroStopEvent.
 */
using UnityEngine;

public class SpoilerAnimation : MonoBehaviour {
	// Use this for initialization
	void Start () {
		EventBus.Instance.Subscribe<NitroStartEvent>(gameObject, this);
		EventBus.Instance.Subscribe<NitroStopEvent>(gameObject, this);
	}
	
	private void OnNitroStartEvent(object source, NitroStartEvent e) {
		AnimationState stateSpoiler = animation["speed"];
		stateSpoiler.speed = 1;
		animation.Play("speed");
	}
	
	private void OnNitroStopEvent(object source, NitroStopEvent e) {
		AnimationState stateSpoiler = animation["speed"];
		stateSpoiler.speed = -1f;
		// Starting at the clip's length with speed -1 plays it in reverse.
		stateSpoiler.time = stateSpoiler.length;
		animation.Play("speed");
	}
}
