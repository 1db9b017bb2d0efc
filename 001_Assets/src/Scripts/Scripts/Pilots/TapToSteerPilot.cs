/*
 * Turns screen touches or mouse presses into driving input. Presses above a bottom band steer left
 * or right by screen half, and presses inside the band brake on the left or request nitro on the
 * right. OnGUI reads the resulting engine state and touchingNitro to tint the brake and nitro
 * icons.
 */
using UnityEngine;
using RenreTo.GUI;

public class TapToSteerPilot : IRusherVehiclePart, IRusherVehiclePilot
{
	/// <summary>
	/// Evaluated once in the static initializer; it scales pixel sizes, so a screen twice
	/// RelativeHeight makes the 250 band 500 px.
	/// </summary>
	private static readonly float SCALE_FACTOR = (float)RenreTo.GUI.GUIManager.GetScreenHeight() / (float)RenreTo.GUI.GUIManager.RelativeHeight;
	private static readonly Color SEMITRANSPARENT_WHITE = new Color(1f, 1f, 1f, 0.4f);
	
	public static readonly string NAME = "HumanPilot";
	
	
	private Player pilot;
	private IRusherVehicle ownerVehicle;
	private IRusherVehicleEngine engine;
	private IRusherVehiclePowerSteeringSystem steeringSystem;
	
	private float maneuverability;
	
	private float horizontalAxis;
	
	private Texture2D brake;
	private Texture2D nitro;
	private bool touchingNitro;
	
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
		nitro = Resources.Load("GuiFinal/Hud/NitroIcon", typeof(Texture2D)) as Texture2D;
	}
	
	public void Deinitialize()
	{
	}
	
	public void Update()
	{
		if(ownerVehicle.Rigidbody.constraints != RigidbodyConstraints.None)
		{
			return;
		}
		
		bool touchingScreen;
		if(Input.touchCount > 0 && Input.touches[0].position.y > 250f * SCALE_FACTOR)
		{
			touchingScreen = true;
		}
		else
		{
			touchingScreen = Input.GetMouseButton(0) &&
				Input.mousePosition.y > 250f * SCALE_FACTOR;
		}
		float touchOrMouseX = Input.touchCount > 0 ? Input.touches[0].position.x :
			(Input.GetMouseButton(0) ? Input.mousePosition.x : 0f);
		
		float centroid = Screen.width * 0.5f;
		
		engine.Throttle = 1f;
		touchingNitro = false;
			
		// An x of exactly 0 counts as no input.
		if(!touchingScreen && touchOrMouseX != 0f)
		{
			if(touchOrMouseX < centroid)
			{
				// Brakes
				engine.Throttle = -1f;
			}
			else
			{
				// Nitro
				touchingNitro = true;
				// The nitro request fires only on the frame the press begins, not while it is
				// held.
				if(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began ||
					Input.GetMouseButtonDown(0))
				{
					EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new NitroWillStartEvent());
				}
			}
		}
			
		int direction = touchingScreen ? (touchOrMouseX < centroid ? -1 : 1) : 0;
		
		if(direction == 0)
		{
			if(horizontalAxis != 0f)
			{
				horizontalAxis += Mathf.Clamp(
					-Mathf.Sign(horizontalAxis) * Time.deltaTime / maneuverability,
					-1f, 1f);
			}
		}
		else
		{
			// Mathf.Sign(0) is 1, so starting left from centre also counts as reversing. Reversing
			// uses a quarter of maneuverability: with 0.5, steering gains 2 per second normally
			// and 8 when reversing.
			float dividend = Mathf.Sign(direction) != Mathf.Sign(horizontalAxis) ? maneuverability * 0.25f : maneuverability;
			horizontalAxis += (direction * Time.deltaTime) / dividend;
		}
		
		horizontalAxis = Mathf.Clamp(horizontalAxis, -1f, 1f);
		steeringSystem.SteerAngle = horizontalAxis * steeringSystem.MaxSteerAngle;
		
		// An upshift is one gear per frame, but a downshift loops down to gear 0 while speed stays
		// below base, and raises a single event with the start and end gears.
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
				EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, 
					new ChangeGearEvent(previousGear, engine.CurrentGear));
		}
		
		bool isSlow =  ownerVehicle.SpeedVector.z * Constants.MS_TO_KMS < 60f;
		bool drivingStraight = Mathf.Abs(horizontalAxis) <= 0.08f;
		
		if(touchingScreen)
		{
			bool touchEnded = true;
			if(Input.touchCount > 0)
			{
				Touch t = Input.touches[0];
				touchEnded = (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			}
			// A second finger engages the handbrake only while turning above 60 after MS_TO_KMS
			// conversion.
			if(!touchEnded && !isSlow && !drivingStraight)
			{
				engine.Handbrake = Input.touchCount > 1;
			}
			else if(touchEnded || isSlow || drivingStraight || Input.touchCount == 0)
			{
				engine.Handbrake = false;
			}
		}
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
		
		float size = brake.width * 0.5f * SCALE_FACTOR;
		float top = Screen.height - size - 75 * SCALE_FACTOR;
		
		GUI.color = (engine.Handbrake || engine.Throttle < 0) ? Color.white : SEMITRANSPARENT_WHITE;
		GUI.DrawTexture(new Rect(0f, top, size, size), brake);
		
		GUI.color = touchingNitro ? Color.white : SEMITRANSPARENT_WHITE;
		GUI.DrawTexture(new Rect(Screen.width - size, top, size, size), nitro);
	}
	
	public void DrawGizmos()
	{
	}
}
