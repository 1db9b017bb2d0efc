/*
 * Plays sound effects through two AudioSource components added to one GameObject: one plays clips
 * once and the other loops. Callers reach it through a singleton that is found in the scene or
 * created on demand. Awake sets both sources' volume from the stored system settings, and
 * OnDestroy clears the static reference so the next Instance access finds or builds a fresh
 * object.
 */
using UnityEngine;

public class AudioFXs : MonoBehaviour
{
	private static AudioFXs instance = null;

	private AudioSource OneShotAudioSource;

	private AudioSource LoopAudioSource;
	
	/// <summary>
	/// Backing value for Volume, kept in 0..1 by the setter; for example, 1.4 becomes 1.
	/// </summary>
	private float volume;

	public float Volume
    {
		get { return volume; }
		set
		{
			if (OneShotAudioSource != null)
			{
				volume = Mathf.Clamp01(value);
                OneShotAudioSource.volume = volume;
			}
			if (LoopAudioSource != null)
			{
				volume = Mathf.Clamp01(value);
                LoopAudioSource.volume = volume;
			}
		}
	}
	
	public static AudioFXs Instance
    {
		get
		{
			// Looks for an existing AudioFXs in the scene first, and only if none is found creates
			// a "_Audio" GameObject; AddComponent runs Awake, which builds both sources.
			if (instance == null)
            {
				AudioFXs[] list = FindObjectsOfType(typeof(AudioFXs)) as AudioFXs[];
				if (list != null && list.Length > 0)
                {
					instance = list[0];
				}

				if (instance == null)
                {
					GameObject obj = new GameObject("_Audio");
					instance = obj.AddComponent<AudioFXs>();
				}
			}
			return instance;
		}
	}
	
	void Awake()
    {
        this.OneShotAudioSource = gameObject.AddComponent<AudioSource>();
        this.LoopAudioSource = gameObject.AddComponent<AudioSource>();

        var systemInfoDAO = new SystemInfoDAO();
        SystemInfo info = systemInfoDAO.GetSystemInfo();

        OneShotAudioSource.volume = info.SoundVolume;
        LoopAudioSource.volume = info.SoundVolume;

        // Only the loop source repeats. PlayOneShot swaps the one-shot source's clip and restarts
        // it, so a new one-shot cuts off the previous one.
        LoopAudioSource.loop = true;
    }

	public void SetSFXVolume(float vol)
    {
		// Sets both sources directly, without clamping and without updating the Volume backing
		// field.
		OneShotAudioSource.volume = vol;
		LoopAudioSource.volume = vol;
	}

	public void PlayOneShot(AudioClip audioClip)
    {
        OneShotAudioSource.clip = audioClip;
        OneShotAudioSource.Play();
	}

    public void PlayLoop(AudioClip audioClip)
    {
		LoopAudioSource.clip = audioClip;
		LoopAudioSource.Play();
	}

	public void StopLoop()
    {
        if (LoopAudioSource.isPlaying)
			LoopAudioSource.Stop();
	}

    void OnDestroy()
	{
		instance = null;
	}
}
