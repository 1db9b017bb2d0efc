/*
 * Turns gamepad input into commands for the owning vehicle's engine and power steering on each
 * Update: throttle, steering, automatic gear changes, nitro requests and handbrake. OwnerVehicle
 * must be set and Initialize called first, because Initialize fetches the engine and steering
 * parts by name. Gear changes and nitro requests are sent through EventBus to the vehicle's
 * GameObject.
 */
using UnityEngine;

public class GamepadPilot : IRusherVehiclePart, IRusherVehiclePilot {
    public static readonly string NAME = "HumanPilot";

    private Player pilot;
    private IRusherVehicle ownerVehicle;
    private IRusherVehicleEngine engine;
    private IRusherVehiclePowerSteeringSystem steeringSystem;
    private float maneuverability;
    private float horizontalAxis;
    private Vector2 startPosition;
    private float startTime;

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

    public void Initialize() {
        engine = ownerVehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
        steeringSystem = ownerVehicle.Get<IRusherVehiclePowerSteeringSystem>(RusherVehiclePSS.NAME);
        horizontalAxis = 0;
    }

    public void Deinitialize() {
    }

    public void Update() {
        // Si el vehículo está congelado no se actualiza el estado
        if (ownerVehicle.Rigidbody.constraints != RigidbodyConstraints.None) {
            // Any Rigidbody constraint counts as frozen: throttle is cut and no other input is
            // read.
            engine.Throttle = 0;
            return;
        }

        /////////////////////// ENGINE
        if (Input.GetButton("Fire6")) {
            // Fire6 and Fire5 give full forward and full reverse and override the stick.
            engine.Throttle = 1;
        }
        else if (Input.GetButton("Fire5")) {
            engine.Throttle = -1;
        }
        else {
            engine.Throttle = Input.GetAxis("VerticalStickL");
        }

        /////////////////////// STEERING SYSTEM
        float x = Mathf.Clamp(Input.GetAxis("HorizontalStickL") + Input.GetAxis("HorizontalDPad"), -1f, 1f);

        // Stick and D-pad add up, and the clamp keeps the sum within full lock: 0.7 + 1 gives 1.
        horizontalAxis = x;
        steeringSystem.SteerAngle = horizontalAxis * steeringSystem.MaxSteerAngle;

        /////////////////////// GEARBOX
        // Gearbox
        if (engine.CurrentGear == 0)
            engine.CurrentGear = 1;

        // Shifting is considered only when the current gear's top speed and the forward speed
        // share a sign. Mathf.Sign treats 0 as positive.
        bool isPositiveGear = Mathf.Sign(engine.CurrentGearTopSpeed) == Mathf.Sign(ownerVehicle.SpeedVector.z);

        if (isPositiveGear && ownerVehicle.SpeedVector.z >= engine.CurrentGearTopSpeed) {
            ++engine.CurrentGear;
            EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new ChangeGearEvent(engine.CurrentGear - 1, engine.CurrentGear));
        }
        else if (isPositiveGear) {
            // A downshift may drop several gears in one frame, down to 0, and sends one event:
            // going from gear 3 to gear 1 sends (3, 1). Gear 0 is raised back to 1 on the next
            // frame.
            int previousGear = engine.CurrentGear;
            while (engine.CurrentGear > 0 && ownerVehicle.SpeedVector.z < engine.CurrentGearBaseSpeed)
                --engine.CurrentGear;

            if (engine.CurrentGear != previousGear)
                EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new ChangeGearEvent(previousGear, engine.CurrentGear));
        }

        /////////////////////// HANDBRAKE
        // Handbrake and boot
        bool isMovingSlowly = ownerVehicle.SpeedVector.z * Constants.MS_TO_KMS < 60f;
        // backwardsTired means steering within ±0.08. Below, N sends one nitro request per press,
        // while Fire4 sends one on every frame it is held.
        bool backwardsTired = Mathf.Abs(horizontalAxis) <= 0.08f;

        // Boot
        if (Input.GetKeyDown(KeyCode.N) || Input.GetButton("Fire4"))
            EventBus.Instance.Dispacth(ownerVehicle.Transform.gameObject, new NitroWillStartEvent());

        // Handbrake control
        if ((Input.GetKey(KeyCode.Space) || Input.GetButton("Fire2")) && !isMovingSlowly && !backwardsTired) {
            // The handbrake stays on only while the button is down, the speed converted by
            // MS_TO_KMS is 60 or more, and steering exceeds 0.08. It is released when the button
            // comes up or as soon as the car is slow or straight.
            engine.Handbrake = true;
        }
        else if (Input.GetKeyUp(KeyCode.Space) || Input.GetButtonUp("Fire2") || ((isMovingSlowly || backwardsTired) && engine.Handbrake))
            engine.Handbrake = false;
    }

    public void FixedUpdate() {
    }

    public void OnGUI() {
    }

    public void DrawGizmos() {
    }
}
