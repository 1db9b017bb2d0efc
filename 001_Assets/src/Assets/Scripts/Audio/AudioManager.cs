/*
 * Holds inspector-assigned clips for menu buttons and race events and forwards each one to the
 * AudioFXs singleton. Most play on its one-shot source; the wrong-way warning uses the looping
 * source and is stopped with StopWrongWay. Its own singleton is found in the scene or created on
 * demand, survives scene loads through DontDestroyOnLoad, and clears its static reference when
 * destroyed.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	private static AudioManager instance = null;
	
	public AudioClip mainButton;
	public AudioClip backButton;
	public AudioClip secondaryButton;
	public AudioClip carUpgrades;
	public AudioClip tracksSroll;
	public AudioClip pauseMenuButton;

	public AudioClip wrongWay;
	public AudioClip carCrash;
	public AudioClip carImpact;
	public AudioClip buildingsImpact;
	
	public static AudioManager Instance
    {
		get
		{
			if (instance == null)
            {
				AudioManager[] list = FindObjectsOfType(typeof(AudioManager)) as AudioManager[];
				if (list != null && list.Length > 0)
                {
					instance = list[0];
				}

				if (instance == null)
                {
					GameObject obj = new GameObject("_AudioManager");
					instance = obj.AddComponent<AudioManager>();
				}
			}
			return instance;
		}
	}
	
	void Awake()
    {
		// Keeps the clip references alive across scene changes. Nothing here removes a second
		// AudioManager that a later scene brings in.
		DontDestroyOnLoad(this);
	}
	

	void OnDestroy()
	{
		instance = null;
	}

	#region General clips
	public void PlayMainButton()
    {
        AudioFXs.Instance.PlayOneShot(mainButton);
    }

    public void PlayBackButton()
    {
        AudioFXs.Instance.PlayOneShot(backButton);
    }

	public void PlaySecondaryButton()
    {
        AudioFXs.Instance.PlayOneShot(secondaryButton);
	}

	public void PlayCarUpgrades()
    {
        AudioFXs.Instance.PlayOneShot(carUpgrades);
	}

	public void PlayTracksSroll()
    {
        AudioFXs.Instance.PlayOneShot(tracksSroll);
	}

	public void PlayPauseMenuButton()
    {
        AudioFXs.Instance.PlayOneShot(pauseMenuButton);
	}
    #endregion

    #region Gameplay clips
    public void PlayWrongWay()
    {
        // The loop source holds one clip at a time, so this replaces any other loop that is
        // playing, and StopWrongWay stops whichever loop is current.
        AudioFXs.Instance.PlayLoop(wrongWay);
    }

    public void StopWrongWay()
    {
        AudioFXs.Instance.StopLoop();
    }

	public void PlayCarCrash()
    {
        AudioFXs.Instance.PlayOneShot(carCrash);
	}
	
	/// <summary>
	/// The Low and High variants play the same clip; no intensity difference is applied here.
	/// </summary>
	public void CarImpactLow()
    {
        AudioFXs.Instance.PlayOneShot(carImpact);
	}

	public void CarImpactHigh()
    {
        AudioFXs.Instance.PlayOneShot(carImpact);
	}

	public void BuildingsImpactLow()
    {
        AudioFXs.Instance.PlayOneShot(buildingsImpact);
	}
	
	public void BuildingsImpactHigh()
    {
        AudioFXs.Instance.PlayOneShot(buildingsImpact);
	}
    #endregion
}
