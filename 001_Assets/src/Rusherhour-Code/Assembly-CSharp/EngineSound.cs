/*
 * Synthesizes engine sound for the human player's vehicle by looping one audio source per sound
 * chunk. Each frame it sets every source's volume and pitch from a smoothed rpm and a derived load
 * value. The component waits for the parent's VehicleInitializedEvent before creating its sources
 * and removes itself on non-human vehicles. After that it follows PauseEvent to pause and resume.
 */
using System;
using UnityEngine;

public class EngineSound : MonoBehaviour {
	public float rpm;
	public float loadScale;
	public float rpmSmooth;
	public float loadSmooth;
	
	public AnimationCurve load;
	
	public SoundChunk[] chunks;

	private SystemInfo systemInfo;

	private AudioSource[] audioSources;
	private float _rpm;
	private float _load;
	private float _loadSpeed;

	// Using defaults
	public float maxRpm = 7000f;
	public float idleRpm = 1000f;
	public float generalVolume = 1f;

	private float soundSpeed = 1f;

	private void Awake ()
	{
		// Needs a parent transform, because the subscription is keyed to the parent's game object.
		EventBus.Instance.Subscribe<VehicleInitializedEvent>(transform.parent.gameObject, this);
	}
	
	void Update () {
		UpdateParemeters();
		UpdateChunks();
	}

	void OnDestroy ()
	{
		EventBus.Instance.Unsubscribe<VehicleInitializedEvent>(this);
		EventBus.Instance.Unsubscribe<PauseEvent>(this);
	}

	[Serializable]
	public class SoundChunk
	{
		public AnimationCurve volume;
		public AudioClip audioClip;
		public int reference;
	}

	void OnVehicleInitializedEvent(object source, VehicleInitializedEvent evt)
	{
		// Only creates the audio sources if it doesn't exist yet
		if (audioSources != null)
		{
			return;
		}

		if (evt.RusherVehicle.IsHuman)
		{
			EventBus.Instance.Subscribe<PauseEvent>(this);
			audioSources = new AudioSource[chunks.Length];
			
			// Get system information
			systemInfo = new SystemInfoDAO().GetSystemInfo();

			for (int i=0; i<chunks.Length; i++)
			{
				audioSources[i] = gameObject.AddComponent<AudioSource>();
				audioSources[i].clip = chunks[i].audioClip;
				audioSources[i].volume = chunks[i].volume.Evaluate(_rpm) * generalVolume * systemInfo.SoundVolume;
				audioSources[i].playOnAwake = false;
				audioSources[i].loop = true;
			}
			
			Play();
		}
		else
		{
			// If it's not human we can destroy this component
			Destroy(this);
		}
	}
	
	void OnPauseEvent(object source, PauseEvent evt)
	{
		if (evt.PausedGame)
		{
			Pause();
		}
		else
		{
			Play();
		}
	}
	
	public void Play ()
	{
		if (audioSources == null)
		{
			return;
		}
		
		foreach(AudioSource audioSource in audioSources)
		{
			audioSource.Play();
		}
	}
	
	public void Pause ()
	{
		if (audioSources == null)
		{
			return;
		}
		
		foreach(AudioSource audioSource in audioSources)
		{
			audioSource.Pause();
		}
	}
	
	public void SetSoundSpeed (float speed)
	{
		soundSpeed = speed;
	}

	private void UpdateParemeters ()
	{
		float _oldRpm = _rpm;
		// Lerp clamps its factor to 0..1. With rpmSmooth 0.1 at 0.02 s per frame the factor is
		// 0.2, so _rpm closes a fifth of the gap to rpm each frame.
		_rpm = Mathf.Lerp(_rpm, rpm, 100 * rpmSmooth * Time.deltaTime);
		float _rpmSpeed = _rpm - _oldRpm;
		float _loadSpeed1 = _rpmSpeed * loadScale;
		float _loadSpeed2 = - _loadSpeed * loadSmooth;
		// _loadSpeed rises with rpm change, decays by loadSmooth each frame and is held in
		// -0.5..0.5, so _load stays between 0 and 1 for the load curve.
		_loadSpeed = Mathf.Clamp(_loadSpeed + _loadSpeed1 + _loadSpeed2, -0.5f, 0.5f);
		_load = 0.5f + _loadSpeed;
	}

	private void UpdateChunks ()
	{
		if (audioSources == null)
		{
			return;
		}

		for (int i=0; i<chunks.Length; i++)
		{
			audioSources[i].volume = chunks[i].volume.Evaluate(_rpm) * load.Evaluate(_load) * generalVolume * systemInfo.SoundVolume;
			// Pitch reaches 1 when _rpm equals the chunk's reference, for example 3500 rpm on a
			// 3500 reference, and is then scaled by soundSpeed.
			audioSources[i].pitch = _rpm * soundSpeed / chunks[i].reference;
		}
	}
}
