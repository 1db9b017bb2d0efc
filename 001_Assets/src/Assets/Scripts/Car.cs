/*
 * Tracks a car's nitro tank and its short accelerator boost, and both are driven by EventBus
 * events that Awake subscribes to. Start events set the engine's speed and time multipliers,
 * LateUpdate drains or refills the quantities each frame, and the end handlers put both
 * multipliers back to 1. The engine reference is only fetched when VehicleInitializedEvent
 * arrives, so the start handlers and LateUpdate depend on that event coming first. Subclasses hook
 * in through InternalAwake and the virtual end handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(Rigidbody))]
public class Car : MonoBehaviour{
	/// <summary>
	/// Upper limit for the nitro tank. Awake starts the tank full, and it drains one unit per
	/// second while nitro is on, so the default of 10 gives ten seconds of nitro.
	/// </summary>
	[SerializeField] private float maxNitroQuantity = 10f;
	[SerializeField] private float nitroSpeedFactor = 20f;
	[SerializeField] private float nitroAccelerationFactor = 12.5f;
	[SerializeField] private float acceleratorSpeedFactor = 20f;
	[SerializeField] private float acceleratorAccelerationFactor = 2f;
	/// <summary>
	/// Length of one accelerator boost in seconds. LateUpdate counts it down by deltaTime.
	/// </summary>
	[SerializeField] private float acceleratorLenght = 0.5f;
	public string carName;

	private float averageTime;
	private float currentNitroQuantity;
	private float currentAccelerationQuantity;

	private bool nitroEnable;
	private bool driftEnable;
	private bool acceleratorEnable;
	
	private IRusherVehicle vehicle;
	private IRusherVehicleEngine engine;

	private Bounds infoBounds;

	private AnimateTiledTexture[] nitroFire;
	private AnimateTiledTexture[] gearFire;
	
	public Bounds InfoBounds{
		get{
			return infoBounds;
		}
	}

	public string Name{
		get{
			return carName;
		}
	}

	public float CurrentNitroQuantity{
		get{
			return currentNitroQuantity;
		}
	}
	
	public float CurrentAcceleratorQuantity{
		get{
			return currentAccelerationQuantity;
		}
	}
	
	public float MaxNitroQuantity{
		get{
			return maxNitroQuantity;
		}
	}
	
	public float AccelerationLenght{
		get{
			return acceleratorLenght;
		}
	}

	void Awake(){
		EventBus.Instance.Subscribe<NitroPickupEvent>(gameObject, this);
		EventBus.Instance.Subscribe<NitroWillStartEvent>(gameObject, this);
		EventBus.Instance.Subscribe<AcceleratorStartEvent>(gameObject, this);

		EventBus.Instance.Subscribe<ChangeGearEvent>(gameObject, this);

		vehicle = GetComponent<RusherVehicle>();
		EventBus.Instance.Subscribe<VehicleInitializedEvent>(this);

		EventBus.Instance.Subscribe<DriftEvent>(this);
		
		// Taken once from the first child renderer, so these world-space bounds do not follow the
		// car after Awake.
		infoBounds = this.GetComponentInChildren<Renderer>().bounds;

		currentNitroQuantity = maxNitroQuantity;

		// nitroFire holds every AnimateTiledTexture under the car. gearFire is the subset whose
		// object name lacks "Nitro", so EnableFire also toggles the gear flames.
		nitroFire = this.GetComponentsInChildren<AnimateTiledTexture>();
		gearFire = new List<AnimateTiledTexture>(nitroFire.Where(n => !n.name.Contains("Nitro"))).ToArray();
		EnableFire(false);

		InternalAwake();
	}

	void LateUpdate(){
		if(driftEnable){
			// Drifting refills the tank at half a unit per second, up to the cap. Four seconds of
			// drift adds 2.
			currentNitroQuantity = Mathf.Clamp(currentNitroQuantity + Time.deltaTime * 0.5f, 0f, maxNitroQuantity);
		}

		// Nitro takes priority, and the accelerator only counts down while nitro is off.
		if(nitroEnable){
			// Negative throttle cancels nitro but keeps what is left in the tank (false).
			if(engine.Throttle < 0){
				OnNitroDepleted(false);
			}
			else if(currentNitroQuantity > 0){
				currentNitroQuantity = Mathf.Clamp(currentNitroQuantity - Time.deltaTime, 0f, maxNitroQuantity);
			}
			else{
				// The tank has hit zero, so it is pinned at exactly 0.
				OnNitroDepleted(true);
			}
		}
		else if(acceleratorEnable){
			// Because the test is >= 0, the boost ends only once the value goes negative. With 0.5
			// s and 0.2 s frames the value goes 0.3, 0.1, -0.1, and the boost ends on the fourth
			// frame.
			if(currentAccelerationQuantity >= 0f){
				currentAccelerationQuantity -= Time.deltaTime;
			}
			else{
				OnAccelerationEnded();
			}
		}
	}

	protected virtual void OnVehicleInitializedEvent(object source, VehicleInitializedEvent evt){
		engine = vehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
	}

	protected virtual void OnChangeGearEvent(object source, ChangeGearEvent evt){
		// Only odd gear numbers (1, 3, 5…) play the gear flame animation.
		if(evt.CurrentGear % 2 == 1){
			foreach(AnimateTiledTexture fire in gearFire){
				fire.animation.Play();
			}
		}
	}

	protected virtual void OnNitroPickupEvent(object source, NitroPickupEvent evt){
		currentNitroQuantity = Mathf.Clamp(currentNitroQuantity + evt.Quantity, 0f, maxNitroQuantity);
	}

	protected virtual void OnDriftEvent(object source, DriftEvent evt){
		driftEnable = evt.IsDrifting;
	}

	protected virtual void OnNitroWillStartEvent(object source, NitroWillStartEvent evt){
		// Ignored while either boost is already running or the tank is empty, so the accelerator
		// blocks nitro.
		if(acceleratorEnable || nitroEnable || currentNitroQuantity <= 0f){
			return;
		}

		// Sends the fill fraction of the tank, so 5 of 10 units gives 0.5.
		EventBus.Instance.Dispacth(gameObject, new NitroStartEvent(currentNitroQuantity / maxNitroQuantity));
		EnableFire(true);
		nitroEnable = true;
		engine.SpeedFactorMultiplier = nitroSpeedFactor;
		engine.TimeFactorMultiplier = nitroAccelerationFactor;
	}
	
	protected virtual void OnAcceleratorStartEvent(object source, AcceleratorStartEvent evt){
		// Nitro blocks the accelerator. Starting it again while it is already running resets the
		// timer to the full length.
		if(nitroEnable){
			return;
		}

		currentAccelerationQuantity = acceleratorLenght;
		engine.SpeedFactorMultiplier = acceleratorSpeedFactor;
		engine.TimeFactorMultiplier = acceleratorAccelerationFactor;
		acceleratorEnable = true;
	}

	/// <summary>
	/// Runs at the end of Awake, after the base subscriptions and fire setup.
	/// </summary>
	protected virtual void InternalAwake(){}

	protected virtual void OnNitroDepleted(bool resetQuantity){
		EnableFire(false);
		if(resetQuantity){
			currentNitroQuantity = 0f;
		}
		// A multiplier of 1 means no boost.
		engine.SpeedFactorMultiplier = 1f;
		engine.TimeFactorMultiplier = 1f;
		nitroEnable = false;
	}
	
	protected virtual void OnAccelerationEnded(){
		currentAccelerationQuantity = 0f;
		engine.SpeedFactorMultiplier = 1f;
		engine.TimeFactorMultiplier = 1f;
		acceleratorEnable = false;
	}

	/// <summary>
	/// Hides both the animation component and its renderer. The null check covers calls made before
	/// the arrays exist.
	/// </summary>
	private void EnableFire(bool enabled){
		if(nitroFire != null){
			foreach(AnimateTiledTexture fire in nitroFire){
				fire.enabled = enabled;
				fire.renderer.enabled = enabled;
			}
		}
	}
}
