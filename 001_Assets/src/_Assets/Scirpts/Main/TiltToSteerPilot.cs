/*
 * Turns touch and device tilt into throttle, steering, gear changes, handbrake and a nitro swipe
 * for its owner vehicle. Initialize looks up the sibling engine and steering parts and subscribes
 * to gesture events, and Deinitialize removes those subscriptions. Each Update writes its results
 * onto the engine and steering parts, which must already be found.
 */
using UnityEngine;
using RenreTo.Gestures;

public class TiltToSteerPilot: IRusherVehiclePart, IRusherVehiclePilot {
	/// <summary>
	/// The owner vehicle finds this pilot under this key, and its absence together with the AI
	/// pilot's makes IsHuman false.
	/// </summary>
	public static readonly string NAME = "HumanPilot";
	
	private Player pilot;
	private IRusherVehicle ownerVehicle;
	private IRusherVehicleEngine engine;
	private IRusherVehiclePowerSteeringSystem steeringSystem;
	/// <summary>
	/// Divides the tilt value; larger values need more tilt for the same steering.
	/// </summary>
	private float maneuverability;
	private float horizontalAxis;

	
	/**
	 * Implements IRusherVehiclePart interface
	 */
	public IRusherVehicle OwnerVehicle {
		get { return ownerVehicle; }
		set { ownerVehicle = value; }
	}

	public string Name {
		get { return NAME; }
	}
	
	/**
	 * Implements IRusherVehiclePilot interface
	 */
	public Player Pilot {
		get { return pilot; }
		set { pilot = value; }
	}
	
	public float Maneuverability {
		get { return maneuverability; }
		set { maneuverability = value; }
	}

	Vector2 startPosition;
	float startTime;

	public void Initialize() {
		// Both parts must already be added to the owner vehicle, or later Update calls fail.
		engine = ownerVehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
		steeringSystem = ownerVehicle.Get<IRusherVehiclePowerSteeringSystem>(RusherVehiclePSS.NAME);
		horizontalAxis = 0f;

		GestureSystem.SharedInstance.OnTouchBegan += HandleOnTouchBegan;
		GestureSystem.SharedInstance.OnDrag += HandleOnDrag;
		GestureSystem.SharedInstance.OnTouchEnded += HandleOnTouchEnded;
	}

	public void Deinitialize() {
		// Unsubscribes only when GestureSystem.Exists() reports an instance.
		if (GestureSystem.Exists()) {
			GestureSystem.SharedInstance.OnTouchBegan -= HandleOnTouchBegan;
			GestureSystem.SharedInstance.OnDrag -= HandleOnDrag;
			GestureSystem.SharedInstance.OnTouchEnded -= HandleOnTouchEnded;
		}
	}

	public void Update() {
		// Any rigidbody constraint is treated as a frozen vehicle, so the throttle is cut and no
		// input is read.
		if (ownerVehicle.Rigidbody.constraints != RigidbodyConstraints.None) {
            engine.Throttle = 0f;
            return;
        }

		if (Input.touchCount > 0) {
			// A touch on the right half drives forward, and one on the left half gives throttle
			// -1. With no touch the vehicle accelerates by default.
			engine.Throttle = Input.touches[0].position.x > (Screen.width / 2f) ? 1 : -1;
		} else {
			engine.Throttle = 1;
		}

		// Squaring the tilt with its sign kept, and flipping by the sign of y, softens small
		// tilts. Example: x 0.25, y -0.9 and maneuverability 2 give 0.5, then 0.25 of
		// MaxSteerAngle.
		float x = 8 * Input.acceleration.x * Mathf.Abs(Input.acceleration.x) * -Mathf.Sign(Input.acceleration.y);
		horizontalAxis = Mathf.Clamp(x / maneuverability, - 1f, 1f);
		
		steeringSystem.SteerAngle = horizontalAxis * steeringSystem.MaxSteerAngle;

		if(engine.CurrentGear == 0) {
			engine.CurrentGear = 1;	
        }

		// Shifts up once per frame when forward speed reaches the current gear's top speed in the
		// same direction; otherwise it drops gears while speed is below the gear's base speed.
		if (Mathf.Sign(engine.CurrentGearTopSpeed) == Mathf.Sign(ownerVehicle.SpeedVector.z) && ownerVehicle.SpeedVector.z >= engine.CurrentGearTopSpeed) {
			
			engine.CurrentGear++;
			EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new ChangeGearEvent(engine.CurrentGear - 1, engine.CurrentGear));

		} 
		else if (Mathf.Sign(engine.CurrentGearTopSpeed) == Mathf.Sign(ownerVehicle.SpeedVector.z)) {
			bool gear = false;
			int previousGear = engine.CurrentGear;
			
			while (engine.CurrentGear > 0 && ownerVehicle.SpeedVector.z < engine.CurrentGearBaseSpeed) {
				engine.CurrentGear--;
				gear = true;
			}
			
			if (gear) {
				EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new ChangeGearEvent(previousGear, engine.CurrentGear));
			}
		}

		// Handbrake is allowed only at 60 or more after conversion by MS_TO_KMS, and only while
		// steering input is above 0.08.
		bool stopping = ownerVehicle.SpeedVector.z * Constants.MS_TO_KMS < 60;
		bool notTurning = Mathf.Abs(horizontalAxis) <= 0.08f;

		if (Input.touchCount > 0) {
			Touch touch = Input.touches[0];
			Vector3 position = touch.position;

			bool isMove = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;

			if (isMove && !stopping && !notTurning) {
				float scale = (float) RenreTo.GUI.GUIManager.GetScreenHeight() / (float) RenreTo.GUI.GUIManager.RelativeHeight;
				// The handbrake area is the right half, excluding bands of 73 scaled units at top
				// and bottom. Example: a scale of 2 gives 146-pixel bands.
				engine.Handbrake = position.x > (Screen.width / 2f) && position.y > 73 * scale && position.y < Screen.height - 73 * scale;
			} else if (!isMove || stopping || notTurning || Input.touchCount == 0) {
				// This branch runs only while a touch exists, so with no touch Handbrake keeps its
				// previous value.
				engine.Handbrake = false;
			}
		}
	}

	public void FixedUpdate() {

	}

	public void OnGUI() {

	}

	public void DrawGizmos() {

	}

	void HandleOnTouchBegan(TouchBeganEvent e) {
		startPosition = e.Touch.Position;
		startTime = Time.realtimeSinceStartup;
	}

	void HandleOnDrag(DragEvent e) {
	}
	
	void HandleOnTouchEnded(TouchEndedEvent e) {
		if (ownerVehicle.Rigidbody.constraints != RigidbodyConstraints.None) {
			return;
		}

		Vector2 normDelta = e.Touch.Position - startPosition;
		float delta = Time.realtimeSinceStartup - startTime;

		// Nitro fires for a quick (under 0.2 s), mostly vertical swipe on the right half that ends
		// more than 20 pixels below where it started.
		if (e.Touch.Position.x > (Screen.width / 2f) && delta < 0.2f && Mathf.Abs(normDelta.x) < Mathf.Abs(normDelta.y)
			&& normDelta.y < -20f) {
			EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new NitroWillStartEvent());
		}
	}
}
