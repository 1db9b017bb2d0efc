/*
 * Plays the player's death effect: a full-screen overlay, spinning particle sprites, slow motion,
 * slowed audio and a fading postprocess. When the human vehicle initializes, its DeadEvent is
 * subscribed. OnDeadEvent then builds the fade sequence, spawns particles and slows time. OnGUI
 * draws until the sequence finishes, then restores time, sound and the postprocess.
 */
using UnityEngine;
using System.Collections.Generic;
using RenreTo;

public class DeadViewController : MonoBehaviour
{
	public Texture2D brokenGrass;
	public Texture2D brokenParticles;

	public float duration = 2f;
	public float fadeOut = 0.2f;

	public float minScale = 0.5f;
	public float maxScale = 3f;
	public float maxRotationSpeed = 35f;

	public float slowMotionFactor = 0.1f;

	public int maxParticles = 3;

	private RusherVehicle vehicle;

	private NitroAndAccPostprocess fx;

	private EngineSound engineSound;

	private Interpolator fxInterpolator;
	/// <summary>
	/// Null except while the death effect runs. OnGUI does nothing while it is null, and
	/// OnDeadEvent starts a new effect only while it is null.
	/// </summary>
	private SequenceInterpolator brokenGlassInterpolator;

	/// <summary>
	/// Physics step as it was at Awake, kept so slow motion can scale it and the end of the effect
	/// can put it back.
	/// </summary>
	private float fixedDeltaTime;

	private List<ParticleInfo> particles = new List<ParticleInfo>();

	private class ParticleInfo {
		public Interpolator scaleInterpolator;

		public Vector2 position;
		public float rotationSpeed;
		public float rotation;
	}

	void Awake() {
		EventBus.Instance.Subscribe<VehicleInitializedEvent>(this);
		fixedDeltaTime = Time.fixedDeltaTime;

		// Takes the first postprocess found. If there is none, fx stays null, its steps are
		// skipped and OnDeadEvent searches again.
		Object[] a = FindObjectsOfType(typeof(NitroAndAccPostprocess));

		if (a.Length > 0) {
			fx = a[0] as NitroAndAccPostprocess;
		}
	}

	void OnGUI() {
		if (brokenGlassInterpolator == null) {
			return;
		}

		if (fx != null) {
			fx.enabled = true;
			// Gray level, blur (up to 0.03) and vignetting (up to 0.65) all follow one sequence
			// value, so they fade together.
			fx.grayLevel = brokenGlassInterpolator.Interpolate();
			fx.blurSpread = brokenGlassInterpolator.Interpolate() * 0.03f;
			fx.vignetting = brokenGlassInterpolator.Interpolate() * 0.65f;
		}

		GUI.color = new Color(1f, 1f, 1f, brokenGlassInterpolator.Interpolate());
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), brokenGrass);

		foreach (var p in particles) {
			float scale = p.scaleInterpolator.Interpolate();

			p.rotation += p.rotationSpeed * Time.deltaTime;

			// The rect below is centered on the origin, so this matrix places the texture's center
			// at the particle position and rotates and scales it about that center.
			GUI.matrix = Matrix4x4.TRS(new Vector3(p.position.x, p.position.y, 0), Quaternion.Euler(0, 0, p.rotation), new Vector3(scale, scale, scale));

			GUI.DrawTexture(new Rect(-0.5f * brokenParticles.width, -0.5f * brokenParticles.height, brokenParticles.width, brokenParticles.height), brokenParticles);
		}

		if (brokenGlassInterpolator.HasFinished()) {
			brokenGlassInterpolator = null;

			Time.fixedDeltaTime = fixedDeltaTime;
			Time.timeScale = 1f;
			MusicManager.Instance.SetSoundSpeed(1f);
			engineSound.SetSoundSpeed(1f);
			vehicle.Rigidbody.velocity = Vector3.zero;
			if (fx != null) {
				fx.enabled = false;
			}
		}
	}

	#region EventHandlers
	void OnVehicleInitializedEvent(object src, VehicleInitializedEvent e) {
		RusherVehicle rv = e.RusherVehicle as RusherVehicle;

		if (rv.IsHuman) {
			vehicle = rv;
			engineSound = vehicle.GetComponentInChildren<EngineSound>();

			// Only the human vehicle's DeadEvent is subscribed, so engineSound has been set
			// whenever OnDeadEvent runs.
			EventBus.Instance.Subscribe<DeadEvent>(vehicle.gameObject, this);
		}
	}

	void OnDeadEvent(object source, DeadEvent e) {
		if (brokenGlassInterpolator != null) {
			return;
		}

		brokenGlassInterpolator = new SequenceInterpolator();
		// With the defaults (duration 2, fadeOut 0.2), the sequence holds 1 for 1.8 and then runs
		// from 1 to 0 over 0.2.
		brokenGlassInterpolator.Add(new ConstantInterpolator(1f, duration - fadeOut));
		brokenGlassInterpolator.Add(new LinearInterpolator(1f, 0f, fadeOut));

		particles.Clear();
		maxParticles = Random.Range(1, maxParticles);

		for (int i = 0; i < maxParticles; ++i) {
			ParticleInfo info = new ParticleInfo();
			float x = Random.Range(-brokenParticles.width * 0.5f, Screen.width - 0.5f * brokenParticles.width);
			float y = Random.Range(-brokenParticles.height * 0.5f, Screen.height - 0.5f * brokenParticles.height);

			info.position = new Vector2(x, y);
			// Scale changes over the whole duration from a start in [minScale, 1] to an end in [1,
			// maxScale]; with the defaults, from 0.5–1 to 1–3.
			info.scaleInterpolator = new LinearInterpolator(Random.value * (1 - minScale) + minScale, Random.value * (maxScale - 1) + 1, duration);
			info.rotationSpeed = Random.Range(-1f, 1f) * maxRotationSpeed;
			info.rotation = Random.value * 360;

			particles.Add(info);
		}

		// Scaling the physics step along with time keeps physics stepping as often in real time: a
		// factor of 0.1 turns a 0.02 step into 0.002.
		Time.timeScale = slowMotionFactor;
		Time.fixedDeltaTime = fixedDeltaTime * slowMotionFactor;
		MusicManager.Instance.SetSoundSpeed(0.2f);

		if (fx == null) {
			Object[] a = FindObjectsOfType(typeof(NitroAndAccPostprocess));

			if (a.Length > 0) {
				fx = a[0] as NitroAndAccPostprocess;
			}
		}

		if (fx != null) {
			fx.enabled = true;
		}

		AudioManager.Instance.PlayCarCrash();
		engineSound.SetSoundSpeed(0.2f);
	}

	#endregion
}
