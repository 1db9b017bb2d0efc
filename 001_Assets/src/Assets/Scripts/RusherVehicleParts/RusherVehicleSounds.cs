/*
 * Adds two AudioSources to the owner vehicle, one for skid and one for nitro, both at the stored
 * sound volume. Update starts the skid clip while a wheel is grounded and the vehicle brakes
 * against its motion, holds the handbrake or launches at full throttle. It stops the clip
 * otherwise. A NitroStartEvent on the vehicle starts the nitro clip.
 */
using UnityEngine;

public class RusherVehicleSounds : IRusherVehiclePart, IRusherVehicleSounds {
	
	public static readonly string NAME = "RUSHER_VEHICLE_SOUND";
	
	private AudioClip audioClipSkidSound;
	private AudioClip audioClipNitrous;
	private IRusherVehicle ownerVehicle;
	private IRusherVehicleEngine engine;
	private AudioSource audioSourceSkid;
	private AudioSource audioSourceNitrous;
	
	#region IRusherVehicleSounds implementation
	
	public IRusherVehicle OwnerVehicle {
		get {
			return ownerVehicle;
		}
		set {
			ownerVehicle = value;			
		}
	}
	
	public string Name {
		get {
			return NAME;
		}
	}
	
	public AudioClip AudioClipSkidSound {
		get {
			return audioClipSkidSound;
		}
		set {
			audioClipSkidSound = value;
		}
	}
	
	public AudioClip AudioClipNitrous {
		get {
			return audioClipNitrous;
		}
		set {
			audioClipNitrous = value;
		}
	}
	#endregion
	
	#region IRusherVehiclePart implementation
	
	public void Initialize ()
	{		
		SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
		SystemInfo systemInfo = systemInfoDAO.GetSystemInfo();
		
		EventBus.Instance.Subscribe<NitroStartEvent> (OwnerVehicle.Transform.gameObject, this);
		engine = OwnerVehicle.Get<IRusherVehicleEngine> (RusherVehicleEngine.NAME);
		
		// Sound vehicle skid
		audioSourceSkid = OwnerVehicle.Transform.gameObject.AddComponent<AudioSource>();
		audioSourceSkid.volume = systemInfo.SoundVolume;
		audioSourceSkid.clip = null;
		
		// Sound vehicle nitrous
		audioSourceNitrous = OwnerVehicle.Transform.gameObject.AddComponent<AudioSource>();
		audioSourceNitrous.volume = systemInfo.SoundVolume;
		audioSourceNitrous.clip = null;
	}

	public void Deinitialize ()
	{
		EventBus.Instance.Unsubscribe<NitroStartEvent> (this);
	}

	public void FixedUpdate ()
	{
	}

	public void DrawGizmos ()
	{
	}
	
	public void StopSound() {
		// Muting by volume leaves both sources and their clips in place, so PlaySound can bring
		// them back by rereading the stored volume.
		audioSourceSkid.volume = 0f;
		audioSourceNitrous.volume = 0f;
	}

	public void PlaySound() {
		// Obtengo el volumen de sonido de la base de datos y lo establezco en los audioSource
		SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
		SystemInfo systemInfo = systemInfoDAO.GetSystemInfo();
		
		audioSourceSkid.volume = systemInfo.SoundVolume;
		audioSourceNitrous.volume = systemInfo.SoundVolume;
	}

	public void Update ()
	{
		// The skid logic runs only with a wheel grounded; while airborne, a skid that is already
		// playing keeps going. Throttle -1 at forward speed 5 differs in sign and skids, and so
		// does full throttle above 1.3 forward while still under 60 km/h after conversion.
		if (OwnerVehicle.IsAnyWheelGrounded){
			// Sideways skid
			if((engine.Throttle != 0 && (Mathf.Sign(engine.Throttle) != Mathf.Sign (OwnerVehicle.SpeedVector.z))) 
				|| engine.Handbrake 
				|| ((engine.Throttle == 1 && ownerVehicle.SpeedVector.z > 1.3f && OwnerVehicle.Speed * Constants.MS_TO_KMS < 60))){
				// A null clip marks the skid as not playing, so Play is called once per skid and
				// not every frame.
				if(audioSourceSkid.clip == null){
					audioSourceSkid.clip = AudioClipSkidSound;
					audioSourceSkid.Play();
				}
			}
			else if (audioSourceSkid.clip != null){
				audioSourceSkid.Stop();
				audioSourceSkid.clip = null;
			}
		}
	}
	
	public void OnGUI ()
	{	
	}
	#endregion
	
	#region EventBus callbacks
	
	private void OnNitroStartEvent(object source, NitroStartEvent e) {
	
		// Don't play sound effect when there is little nitro
		if (e.NitroPercentage < 0.25f) {
			return;
		}
		
		// Reassigning the clip while it plays does nothing visible. Play is skipped in that case,
		// so the sound is not restarted.
		audioSourceNitrous.clip = AudioClipNitrous;
		if(!audioSourceNitrous.isPlaying) {
			audioSourceNitrous.Play();
		}
	}
	
	#endregion
}
