/*
 * Drives a vehicle by device tilt, with on-screen accelerator, brake and nitro icons whose
 * rectangles are fixed in Initialize. Nitro start and stop events arrive through EventBus
 * subscriptions that Deinitialize removes. While nitro runs they hold the accelerator down. OnGUI
 * draws the icons and sends the nitro request when its button is clicked.
 */
using UnityEngine;
using RenreTo.GUI;

public class TiltAndIconsPilot : IRusherVehiclePart, IRusherVehiclePilot
{
	public static readonly string NAME = "HumanPilot";
	private static readonly float SCALE_FACTOR = (float)RenreTo.GUI.GUIManager.GetScreenHeight() / (float)RenreTo.GUI.GUIManager.RelativeHeight;
	private static readonly Color SEMITRANSPARENT_WHITE = new Color(1f, 1f, 1f, 0.4f);
	
	private Player pilot;
	private IRusherVehicle ownerVehicle;
	private IRusherVehicleEngine engine;
	private IRusherVehiclePowerSteeringSystem steeringSystem;
	
	private float maneuverability;
	
	private float horizontalAxis;
	
	private Texture2D brake;
	private Texture2D acc;
	private Texture2D nitro;
	private Rect brakeRect;
	private Rect accRect;
	private Rect nitroRect;
	private bool touchingAcc;
	private bool touchingBrake;
	private bool nitroActive;
	
	#region Properties
	
	public IRusherVehicle OwnerVehicle
	{
		get {
			return ownerVehicle;
		}
		set {
			ownerVehicle = value;
		}
	}
	
	/// <summary>Nombre de la componente.</summary>
	
	public string Name
	{
		get {
			return NAME;
		}
	}
	
	public Player Pilot {
		
		get {
			return pilot;
		}
		set {
			pilot = value;
		}
	}
	
	public float Maneuverability {
		
		get {
			return maneuverability;
		}
		set {
			maneuverability = value;
		}
	}
	
	#endregion Properties
	
	
	public void Initialize()
	{
		engine = ownerVehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
		steeringSystem = ownerVehicle.Get<IRusherVehiclePowerSteeringSystem>(RusherVehiclePSS.NAME);
		
		horizontalAxis = 0f;
		
		brake = Resources.Load("GuiFinal/Hud/BrakeIcon", typeof(Texture2D)) as Texture2D;
		acc = Resources.Load("GuiFinal/Hud/AccIcon", typeof(Texture2D)) as Texture2D;
		nitro = Resources.Load("GuiFinal/Hud/NitroIcon", typeof(Texture2D)) as Texture2D;
		
		float size = brake.width * 0.5f * SCALE_FACTOR;
		float top = Screen.height - size - 75 * SCALE_FACTOR;
		brakeRect = new Rect(0f, top, size, size);
		accRect = new Rect(Screen.width - size, top, size, size);
		// The nitro icon sits directly above the accelerator, both in the bottom-right corner.
		nitroRect = new Rect(Screen.width - size, top - size, size, size);
		
		EventBus.Instance.Subscribe<NitroStartEvent>(ownerVehicle.Transform.gameObject, this);
		EventBus.Instance.Subscribe<NitroStopEvent>(ownerVehicle.Transform.gameObject, this);
	}
	
	public void Deinitialize()
	{
		EventBus.Instance.Unsubscribe<NitroStartEvent>(this);
		EventBus.Instance.Unsubscribe<NitroStopEvent>(this);
	}
	
	public void Update()
	{
		if(ownerVehicle.Rigidbody.constraints != RigidbodyConstraints.None)
		{
			engine.Throttle = 0f;
			return;
		}
		
		// Accelerator wins over brake; nitro counts as holding the accelerator.
		touchingAcc = IsTouching(accRect) || nitroActive;
		touchingBrake = IsTouching(brakeRect);
		engine.Throttle = touchingAcc ? 1 : (touchingBrake ? -1 : 0);
		
		// Squaring keeps the sign but softens small tilts, and the sign of y flips with device
		// orientation. For x = 0.25 with y negative, accX is 0.5, and dividing by maneuverability
		// 1 gives half lock.
		float accX = 8f * Input.acceleration.x * Mathf.Abs(Input.acceleration.x) * 
			-Mathf.Sign(Input.acceleration.y);
		horizontalAxis = Mathf.Clamp(accX / maneuverability, -1f, 1f);
		steeringSystem.SteerAngle = horizontalAxis * steeringSystem.MaxSteerAngle;
		
		// Neutral is lifted to first gear each frame, even if the downshift loop below reached 0.
		if(engine.CurrentGear == 0)
		{
			engine.CurrentGear = 1;
		}
		
		bool backwards = Mathf.Sign(engine.CurrentGearTopSpeed) == Mathf.Sign(ownerVehicle.SpeedVector.z);
		if(backwards && ownerVehicle.SpeedVector.z >= engine.CurrentGearTopSpeed)
		{
			engine.CurrentGear++;
			EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, 
				new ChangeGearEvent(engine.CurrentGear - 1, engine.CurrentGear));
		}
		else if(backwards)
		{
			int previousGear = engine.CurrentGear;
			while(engine.CurrentGear > 0 && 
				ownerVehicle.SpeedVector.z < engine.CurrentGearBaseSpeed)
			{
				engine.CurrentGear--;
			}
			if(engine.CurrentGear != previousGear)
			{
				EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, 
					new ChangeGearEvent(previousGear, engine.CurrentGear));
			}
		}
		
		bool isSlow =  ownerVehicle.SpeedVector.z * Constants.MS_TO_KMS < 60f;
		bool drivingStraight = Mathf.Abs(horizontalAxis) <= 0.08f;
		// The handbrake needs both icons pressed while turning above 60.
		engine.Handbrake = touchingAcc && touchingBrake && !isSlow && !drivingStraight;
	}
	
	public void FixedUpdate()
	{
	}
	
	public void OnGUI()
	{
		if(ownerVehicle.Rigidbody.constraints != RigidbodyConstraints.None || Time.timeScale != 1f)
		{
			return;
		}
		
		GUI.color = touchingBrake ? Color.white : SEMITRANSPARENT_WHITE;
		GUI.DrawTexture(brakeRect, brake);
		
		GUI.color = touchingAcc ? Color.white : SEMITRANSPARENT_WHITE;
		GUI.DrawTexture(accRect, acc);
		
		// The tint uses the first touch or the mouse, with y flipped to GUI coordinates whose
		// origin is top-left.
		Vector2 touchPos = Input.touchCount > 0 ? new Vector2(Input.touches[0].position.x,
			Screen.height - Input.touches[0].position.y) :
			(Input.GetMouseButton(0) ? new Vector2(Input.mousePosition.x, 
			Screen.height - Input.mousePosition.y) : Vector2.zero);
		GUI.color = nitroRect.Contains(touchPos) ? Color.white : SEMITRANSPARENT_WHITE;
		if(GUI.Button(nitroRect, nitro, GUIStyle.none))
		{
			EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new NitroWillStartEvent());
		}
	}
	
	public void DrawGizmos()
	{
	}
	
	private void OnNitroStartEvent(object source, NitroStartEvent e)
	{
		nitroActive = true;
	}
	
	private void OnNitroStopEvent(object source, NitroStopEvent e)
	{
		nitroActive = false;
	}
	
	private bool IsTouching(Rect rect)
	{
		// Only live touches count, converted to GUI coordinates; mouse input is ignored here.
		foreach(Touch t in Input.touches)
		{
			if(t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
			{
				if(rect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
				{
					return true;
				}
			}
		}
		
		return false;
	}
}
