using UnityEngine;

/// <summary>
/// Implementación del sonido del motor.
/// </summary>
public class RusherVehicleEngineSound : IRusherVehicleEngineSound
{
	/// <summary>
	/// Nombre del componente que implementa el sonido del motor.
	/// </summary>
	public static readonly string NAME = "RUSHER_VEHICLE_ENGINE_SOUND";

	/// <summary>
	/// Información sobre cada estado del motor del vehículo
	/// </summary>
	[System.Serializable]
	public class SoundConfig
	{
		/// <summary>
		/// Información del audio para este estado.
		/// </summary>
		public AudioClip audioClip;

		/// <summary>
		/// Tiempo máximo del pitch para pasar a próximo estado.
		/// </summary>
		public float maxPitch = 1;

		/// <summary>
		/// Tiempo mínimo del pitch para salir de ese estado.
		/// </summary>
		public float minPitch = 1;
	}

	private IRusherVehicle ownerVehicle;

    private IRusherVehicleEngine engine;

    /// <summary>
    /// El audio del motor.
    /// </summary>
    private AudioSource audioSourceEngine;
    /// <summary>
    /// El audio del sonido del derrape.
    /// </summary>
    private AudioSource audioSourceBreak;
    /// <summary>
    /// El resumen de cada estado del sonido. En este caso del motor.
    /// </summary>
    public SoundConfig[] EngineState
    {
        get;
        set;
    }
    /// <summary>
    /// El índice del sonido del estado del motor.
    /// </summary>
    private int engineSound;

    /// <summary>
    /// El índice del sonido del estado del sonido del derrape.
    /// </summary>
    private int skiddSound = 1;
	#region IRusherVehicleEngineSound Members
	public IRusherVehicle OwnerVehicle
	{
		get
		{
			return ownerVehicle;
		}

		set
		{
			ownerVehicle = value;
		}
	}

	public string Name
	{
		get
		{
			return NAME;
		}
	}

	public void Initialize()
	{
		// Gear-change events are tied to this vehicle's GameObject. Deinitialize must unsubscribe
		// them.
		EventBus.Instance.Subscribe<ChangeGearEvent>(OwnerVehicle.Transform.gameObject, this);
        engine = OwnerVehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
        audioSourceEngine = OwnerVehicle.Transform.gameObject.AddComponent<AudioSource>();
        audioSourceEngine.loop = true;

        // The engine clip stays empty until the first ChangeGearEvent, so the engine is silent
        // until then.
        audioSourceEngine.clip = null;

        audioSourceBreak = OwnerVehicle.Transform.gameObject.AddComponent<AudioSource>();
        audioSourceBreak.clip = null;

        SystemInfoDAO systemInfoDAO = new SystemInfoDAO();

        SystemInfo data = systemInfoDAO.GetSystemInfo();
        // The volume is read once here. Later changes to the settings do not reach these sources.
        audioSourceEngine.volume = data.SoundVolume;
        audioSourceBreak.volume = data.SoundVolume;
	}

	public void Deinitialize()
	{
		EventBus.Instance.Unsubscribe<ChangeGearEvent>(this);
	}

	public void FixedUpdate()
	{
	}
	public void OnGUI()
	{
	}

	public void DrawGizmos()
	{
	}

	public void Update()
	{
			// The pitch maps a speed ratio onto the minPitch..maxPitch range. Under positive
			// throttle the ratio is to the current gear's top speed, otherwise to MaxSpeed. Above
			// those speeds the pitch goes past maxPitch.
			audioSourceEngine.pitch = ((OwnerVehicle.Speed / (engine.Throttle > 0 ? engine.CurrentGearTopSpeed : engine.MaxSpeed)) * (EngineState[engineSound].maxPitch - EngineState[engineSound].minPitch)) + EngineState[engineSound].minPitch;

			// The skid clip needs EngineState to hold at least two entries. It plays while the
			// throttle opposes the motion, the handbrake is held, or the car accelerates below 60
			// km/h.
			if ((engine.Throttle != 0 && (Mathf.Sign(engine.Throttle) != Mathf.Sign(OwnerVehicle.SpeedVector.z))) || engine.Handbrake || (engine.Throttle > 0 && OwnerVehicle.Speed * Constants.MS_TO_KMS < 60))
			{
				audioSourceBreak.clip = (EngineState[skiddSound].audioClip);
				if (!audioSourceBreak.isPlaying)
				{
					audioSourceBreak.Play();
				}
			}
			else if (audioSourceBreak.isPlaying)
			{
				audioSourceBreak.Stop();
			}
	}

	#endregion IRusherVehicleEngineSound Members

	#region EventHandlers
	private void OnChangeGearEvent(object source, ChangeGearEvent e)
	{
		// The clip is swapped only when it differs, so repeated gear changes do not restart
		// playback. An empty EngineState is skipped.
		if(EngineState.Length > 0 && audioSourceEngine.clip != EngineState[engineSound].audioClip){
			audioSourceEngine.clip = (EngineState[engineSound].audioClip);
			if (!audioSourceEngine.isPlaying)
			{
				audioSourceEngine.Play();
			}
		}
	}
	#endregion EventHandlers
}
