/*
 * Drives the owning vehicle from on-screen touch controls. It accelerates on its own, reverses
 * while the brake button is held, steers from a wheel that appears where a finger lands on the
 * left half, and requests nitro when a finger lifts from the nitro button. Initialize fetches the
 * engine and steering parts, loads and lays out the HUD textures and subscribes to GestureSystem
 * touches, which Deinitialize removes. The touch handlers record the steering finger and the wheel
 * center that Update and OnGUI read.
 */
using UnityEngine;
using RenreTo.GUI;
  using RenreTo.Gestures;

public class OnScreenControlsPilot : IRusherVehiclePart, IRusherVehiclePilot {
    public static readonly string NAME = "HumanPilot";

    private Player pilot;
    private IRusherVehicle ownerVehicle;
    private IRusherVehicleEngine engine;
    private IRusherVehiclePowerSteeringSystem steeringSystem;
    private float maneuverability;

    private Texture2D steeringWheel;
    private Texture2D brake;
    private Texture2D nitro;

    private Rect steeringWheelRect;
    private Rect brakeRect;
    private Rect nitroRect;

    /// <summary>
    /// Evaluated once, when the class is first used: screen height divided by
    /// GUIManager.RelativeHeight, e.g. 2 when the screen is twice that height.
    /// </summary>
    private static readonly float SCALE_FACTOR = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;
    private static readonly Color SEMITRANSPARENT_WHITE = new Color(1f, 1f, 1f, 0.4f);
    /// <summary>
    /// Screen.dpi is 0 when Unity cannot tell the density, so 102 is used instead.
    /// </summary>
    private static readonly float DPI = Screen.dpi == 0 ? 102 : Screen.dpi;

    bool touchingBrake;
    bool touchingSteeringWheel;

    Vector2 steeringWheelCenter;
    float steeringWheelAngle;
  	int steeringWheelFingerId;

    #region GETTERS_SETTERS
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
    #endregion

    public void Initialize() {
        engine = ownerVehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
        steeringSystem = ownerVehicle.Get<IRusherVehiclePowerSteeringSystem>(RusherVehiclePSS.NAME);

            steeringWheel = Resources.Load("GuiFinal/Hud/TurnIcon", typeof(Texture2D)) as Texture2D;
            brake = Resources.Load("GuiFinal/Hud/BrakeIcon", typeof(Texture2D)) as Texture2D;
            nitro = Resources.Load("GuiFinal/Hud/NitroIcon", typeof(Texture2D)) as Texture2D;

            // Each button is half its texture width, scaled. The brake sits at the right edge, 75
            // scaled pixels above the bottom, and nitro sits directly above it.
            float w = brake.width * 0.5f * SCALE_FACTOR;
            float y = Screen.height - w - 75 * SCALE_FACTOR;
            float steeringWheelSize = steeringWheel.width * 0.5f * SCALE_FACTOR;

            steeringWheelRect = new Rect(0, 0, steeringWheelSize, steeringWheelSize);
            brakeRect = new Rect(Screen.width - w, y , w, w);
            nitroRect = new Rect(Screen.width - w, y - w, w, w);

            GestureSystem.SharedInstance.OnTouchBegan += HandleOnTouchBegan;
            GestureSystem.SharedInstance.OnTouchEnded += HandleOnTouchEnded;
    }

    public void Deinitialize() {
        GestureSystem.SharedInstance.OnTouchBegan -= HandleOnTouchBegan;
        GestureSystem.SharedInstance.OnTouchEnded -= HandleOnTouchEnded;
    }

    public void Update() {
        // Si el vehículo está congelado no se actualiza el estado
        if (ownerVehicle.Rigidbody.constraints != RigidbodyConstraints.None) {
            engine.Throttle = 0;
            return;
        }

        /////////////////////// ENGINE
        touchingBrake = IsTouching(brakeRect);
        // With no touch on the brake, throttle is full forward, so the car accelerates on its own.
        engine.Throttle = touchingBrake ? -1 : 1;

        if(engine.Throttle == 0) {
        	engine.Throttle = Input.GetAxis("Vertical");
        }

        /////////////////////// STEERING SYSTEM
        // Steering controlled through UX wheel
        float x = Input.GetAxis("Horizontal");

        // A nonzero keyboard axis wins. Otherwise the steering finger's horizontal distance from
        // where it landed sets the amount, reaching full lock at 0.9 inch: at 102 DPI, 46 pixels
        // gives about 0.5.
        if(x == 0 && touchingSteeringWheel) {
            x = Mathf.Clamp((GetTouchPositionX(steeringWheelFingerId) - steeringWheelCenter.x) / (DPI * 0.9f), -1f, 1f);

            // Offsets under 0.1 are zeroed, so small drift leaves the wheels straight.
            if(Mathf.Abs(x) < 0.1f)
              x = 0;
        }

        // The drawn wheel turns up to 45 degrees either way, while the wheels use the steering
        // system's own maximum angle.
        steeringWheelAngle = 45 * x;
        steeringSystem.SteerAngle = steeringSystem.MaxSteerAngle * x;

        /////////////////////// GEARBOX
        // Gearbox
        if (engine.CurrentGear == 0)
            engine.CurrentGear = 1;

        // Same automatic gearbox as GamepadPilot: upshift one gear when forward speed reaches the
        // top speed, otherwise downshift while below the base speed, sending one ChangeGearEvent
        // per change.
        bool isPositiveGear = Mathf.Sign(engine.CurrentGearTopSpeed) == Mathf.Sign(ownerVehicle.SpeedVector.z);

        if (isPositiveGear && ownerVehicle.SpeedVector.z >= engine.CurrentGearTopSpeed) {
            ++engine.CurrentGear;
            EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new ChangeGearEvent(engine.CurrentGear - 1, engine.CurrentGear));
        }
        else if (isPositiveGear) {
            int previousGear = engine.CurrentGear;
            while (engine.CurrentGear > 0 && ownerVehicle.SpeedVector.z < engine.CurrentGearBaseSpeed)
                --engine.CurrentGear;

            if (engine.CurrentGear != previousGear)
                EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new ChangeGearEvent(previousGear, engine.CurrentGear));
        }

        /////////////////////// HANDBRAKE
        // Handbrake and boot
        bool isMovingSlowly = ownerVehicle.SpeedVector.z * Constants.MS_TO_KMS < 60f;
        bool backwardsTired = Mathf.Abs(x) <= 0.08f;

        // Boot
        if (Input.GetKeyDown(KeyCode.N))
            EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new NitroWillStartEvent());

        // Handbrake control
        if (!isMovingSlowly && !backwardsTired) {
            // When the car is fast (60 or more after MS_TO_KMS) and steering beyond ±0.08, Space
            // forces the handbrake; otherwise it engages by itself near full lock, above 0.95.
            // Slow or straight driving releases it.
            if (Input.GetKey(KeyCode.Space)) {
                engine.Handbrake = true;
            }
            else {
                engine.Handbrake = Mathf.Abs(x) > 0.95f;
            }
        }
        else if (Input.GetKeyUp(KeyCode.Space) || engine.Handbrake)
            engine.Handbrake = false;
    }

    public void FixedUpdate() {}

    public void OnGUI()
    {
        // The controls are hidden while the vehicle is frozen or time is scaled, as during the
        // slow motion that DeadViewController sets.
        if(ownerVehicle.Rigidbody.constraints != RigidbodyConstraints.None || Time.timeScale != 1) return;

        if(touchingSteeringWheel) {
        // The saved matrix is restored after drawing, so the wheel's rotation doesn't carry over
        // to the buttons.
        Matrix4x4 mtrx = GUI.matrix;

        GUI.color = Color.white;
        float size = steeringWheel.width * SCALE_FACTOR;
        // Drawn at the point where the steering finger landed, rotated by the current wheel angle.
        GUI.matrix = Matrix4x4.TRS(steeringWheelCenter, Quaternion.Euler(0f, 0f, steeringWheelAngle), Vector3.one);

        GUI.DrawTexture(new Rect(-size*0.5f, -size*0.5f, size, size), steeringWheel);

        GUI.matrix = mtrx;
        }

        ////
        GUI.color = touchingBrake ? Color.white : SEMITRANSPARENT_WHITE;
        GUI.DrawTexture(brakeRect, brake);

        ////
        bool touchingNitro = IsTouching(nitroRect);
        GUI.color = touchingNitro ? Color.white : SEMITRANSPARENT_WHITE;
        GUI.DrawTexture(nitroRect, nitro);

        // Nitro fires on release: when a touch ended or was canceled inside the button while no
        // touch still rests on it.
        if(!touchingNitro && IsTouchEnded(nitroRect))
            EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new NitroWillStartEvent());
    }

    public void DrawGizmos() {
    }

    bool IsTouching(Rect rect) {
        foreach(Touch touch in Input.touches) {
            if(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
                // Touch positions count y from the bottom of the screen and GUI rects count it
                // from the top, so y is flipped before the test.
                if(rect.Contains(new Vector2(touch.position.x, Screen.height - touch.position.y)))
                    return true;
            }
        }
        return false;
    }

    bool IsTouchEnded(Rect rect) {
        foreach(Touch touch in Input.touches) {
            if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                if(rect.Contains(new Vector2(touch.position.x, Screen.height - touch.position.y)))
                    return true;
            }
        }
        return false;
    }

    float GetTouchPositionX(int fingerId) {
        foreach(Touch touch in Input.touches) {
            if(touch.fingerId == fingerId)
                return touch.position.x;
        }

        // If the steering finger is no longer in Input.touches, the center is returned, so the
        // offset and the steering become 0.
        return touchingSteeringWheel ? steeringWheelCenter.x : 0;
    }

    void HandleOnTouchBegan (TouchBeganEvent e)
    {
        // Only one steering finger is tracked at a time, and touches on the right half are left
        // for the buttons.
        if(touchingSteeringWheel || e.Touch.Position.x > Screen.width * 0.5f)
            return;

        touchingSteeringWheel = true;
        steeringWheelCenter = e.Touch.Position;
        steeringWheelFingerId = e.Touch.FingerId;
    }

    void HandleOnTouchEnded (TouchEndedEvent e)
    {
        if(e.Touch.FingerId != steeringWheelFingerId)
            return;

        touchingSteeringWheel = false;
        steeringWheelFingerId = -1;
    }
}
