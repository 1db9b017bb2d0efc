/*
 * Shows a help panel bound from a JSON layout and closes it on the first key press. Show creates
 * the object and stores the callback, Awake binds the UI, and Update tears down the UI and the
 * object before invoking the callback.
 */
using System;
using UnityEngine;
using RenreTo.GUI;
using RenreTo.Gestures;
using RenreTo.Concurrency;

public class ControlsHelp : MonoBehaviour {
	
    Container container;

	Action callback;
	
	public static void Show(Action callback) {
		// The component is created along with the GameObject, so its Awake and UI binding run
		// here, before callback is assigned.
		var currentObject = new UnityEngine.GameObject("__ControlsHelp", new Type[] {typeof(ControlsHelp)});
		var helpView = currentObject.GetComponent<ControlsHelp>();
		helpView.callback = callback;
	}
	
	private void Awake() {
		container = GUIBinder.BindUi(this, "GUI/Json/Interface/ControlsHelp");
	}

    void Update() {
		if (Input.anyKeyDown) {
			container.Detach();
			container.Destroy();
			UnityEngine.Object.Destroy(this.gameObject);
			enabled = false;
			container = null;
			if (callback != null) {
				callback();
			}
		}
	}
}
