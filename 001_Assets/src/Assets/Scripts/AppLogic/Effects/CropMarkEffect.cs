using System;
using UnityEngine;

/// <summary>
/// Cinema crop marks: a black bar at the top and one at the bottom of the screen, each growing or shrinking to a
/// fraction of the screen height over a duration. It runs on real time, so it also works while the game is paused.
/// </summary>
public class CropMarkEffect : MonoBehaviour {

	private static CropMarkEffect instance;

	private float from;
	private float to;
	private float duration;
	private float startTime;
	private Action onFinish;
	private Texture2D black;

	public static CropMarkEffect Instance {
		get {
			if (instance == null) {
				instance = new GameObject("CropMarkEffect").AddComponent<CropMarkEffect>();
			}
			return instance;
		}
	}

	public static void Install(float size, float duration) {
		Install(size, duration, null);
	}

	public static void Install(float size, float duration, Action onFinish) {
		CropMarkEffect effect = Instance;
		effect.from = effect.Size;
		effect.to = size;
		effect.duration = duration;
		effect.startTime = Time.realtimeSinceStartup;
		effect.onFinish = onFinish;
	}

	// Height of each bar, in pixels.
	public float GetCropHeight() {
		return Size * Screen.height;
	}

	private float Size {
		get {
			float t = duration > 0.0f ? Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration) : 1.0f;
			return Mathf.Lerp(from, to, t);
		}
	}

	private void Awake() {
		black = new Texture2D(1, 1);
		black.SetPixel(0, 0, Color.black);
		black.Apply();
	}

	private void Update() {
		if (onFinish != null && Time.realtimeSinceStartup - startTime >= duration) {
			Action callback = onFinish;
			onFinish = null;
			callback();
		}
	}

	private void OnGUI() {
		float height = GetCropHeight();
		if (height <= 0.0f) {
			return;
		}
		GUI.DrawTexture(new Rect(0, 0, Screen.width, height), black);
		GUI.DrawTexture(new Rect(0, Screen.height - height, Screen.width, height), black);
	}
}
