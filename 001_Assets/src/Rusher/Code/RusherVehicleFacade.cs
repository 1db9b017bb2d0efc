/*
 * Holds inspector settings and, on Start, assembles the RusherVehicle on the same object from
 * parts. The engine and environment parts are always added. The pilot type then chooses the GPS,
 * pilot, sounds and restore-position parts, and a PSS part is added last. Layers, center of mass,
 * landing angles, wheels and spawn position are copied afterwards. Only then is vehicle.Initialize
 * called, and the facade removes itself, so it works as a one-shot builder.
 */
using UnityEngine;

[RequireComponent(typeof(RusherVehicle))]
public class RusherVehicleFacade:MonoBehaviour
{
    public enum PilotType
    {
        Human,
        HumanManual,
        AI,
        AITown,
        Remote
    };

    public LayerMask floorLayer = 0;
    public LayerMask sidewalkLayer = (LayerMask) LayerMask.NameToLayer("SideWalk");
    public float extraGravity = 0;
    public float airResistance = 1;
    public float speedFactor = 1;
    public float timeFactor = 1;
    public float breakingTime = 1;
    public float maxSteerAngle = 30;
    public Transform centerOfMass;
    public Vector3 landingAngles = new Vector3(5.2f, 5.2f, 5.2f);
    public AnimationCurve speedByGear;
    public PilotType pilotType;

    public WheelSettings wheelSettings = new WheelSettings();
    public WheelInfo frontLeftWheel = new WheelInfo();
    public WheelInfo frontRightWheel = new WheelInfo();
    public WheelInfo rearLeftWheel = new WheelInfo();
    public WheelInfo rearRightWheel = new WheelInfo();
    
    [HideInInspector]
    public PathFinder.Waypoint[] waypoints;

    public float difficulty = 1;

    public float maneuverability = 0;

    public Player player;

    public int spawnPosition;

    public AudioClip audioClipEngine;

    public AudioClip audioClipSkidSound;

    public AudioClip audioClipNitrous;

    public AudioClip audioClipImpactLow;

    public AudioClip audioClipImpactHigh;

    private RusherVehicle vehicle;

    private void Start()
    {
        vehicle = GetComponent<RusherVehicle>();
        vehicle.Rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
        var difficulty = this.difficulty;
        var engine = new RusherVehicleEngine()
            {
                SpeedByGear = speedByGear,
                SpeedFactor = speedFactor,
                Difficulty = difficulty,
                TimeFactor = timeFactor,
                BreakingTime = breakingTime
            };
        // The engine goes in first; the environment and GPS parts look it up by
        // RusherVehicleEngine.NAME during their own Initialize.
        vehicle.Add(engine);
        // The environment gets ExtraGravity from the inspector and a fixed air resistance of 0.25.
        var environment = new RusherVehicleEnvironment() { ExtraGravity = extraGravity, AirResistance = 0.25f };
        vehicle.Add(environment);

        IRusherVehicleGPS gps = null;
        // Every pilot type gets the plain GPS except AITown, which gets the town GPS fed with the
        // hidden waypoints array.
        switch (pilotType)
        {
            case PilotType.Human:
            case PilotType.HumanManual:
                gps = new RusherVehicleGPS();
                break;
            case PilotType.AITown:
                gps = new RusherVehicleTownGPS() {Waypoints = waypoints};
                break;
            case PilotType.AI:
                gps = new RusherVehicleGPS();
                break;
            case PilotType.Remote:
                gps = new RusherVehicleGPS();
                break;
        }

        // Remote vehicles get no GPS, pilot, sounds or restore-position part here, only the PSS
        // part added after this switch.
        switch (pilotType)
        {
            case PilotType.Human:
            case PilotType.HumanManual:
                vehicle.Add(gps);
                var systemInfo = new SystemInfoDAO().GetSystemInfo();
                IRusherVehiclePilot vehiclePilot = null;
                // With no joystick reported, the pilot comes from the saved ControlsMode; any
                // connected joystick selects the gamepad pilot instead.
                if (Input.GetJoystickNames().Length == 0)
                {
                    switch (systemInfo.ControlsMode)
                    {
                        case SystemInfo.ControlsModes.TiltToSteerMode:
                            vehiclePilot = new TiltToSteerPilot();
                            break;
                        case SystemInfo.ControlsModes.TiltAndIconsMode:
                            vehiclePilot = new TiltAndIconsPilot();
                            break;
                        case SystemInfo.ControlsModes.TapToSteerMode:
                            vehiclePilot = new TapToSteerPilot();
                            break;
                        case SystemInfo.ControlsModes.OnScreenControlsMode:
                            vehiclePilot = new OnScreenControlsPilot();
                            break;
                    }
                }
                else
                {
                    vehiclePilot = new GamepadPilot();
                }
                // Human pilots get maneuverability, the player, skid and nitrous clips, and the
                // human restore-position part.
                vehiclePilot.Maneuverability = maneuverability;
                vehiclePilot.Pilot = player;
                var rusherVehicleSounds = new RusherVehicleSounds();
                rusherVehicleSounds.AudioClipSkidSound = audioClipSkidSound;
                rusherVehicleSounds.AudioClipNitrous = audioClipNitrous;
                vehicle.Add(rusherVehicleSounds);
                vehicle.Add(vehiclePilot);
                vehicle.Add(new RusherVehicleRestorePosition());
                break;

            case PilotType.AI:
            case PilotType.AITown:
                vehicle.Add(gps);
                var aiPilot = new RusherVehicleAIPilot();
                aiPilot.Maneuverability = maneuverability;
                aiPilot.Pilot = player;
                // AI pilots are added inactive.
                aiPilot.Active = false;
                vehicle.Add(aiPilot);
                vehicle.Add(new RusherVehicleRestorePositionAI());
                // For AI vehicles, a child named CinematicCamera is deactivated if one exists.
                var cinematicCamera = vehicle.transform.Find("CinematicCamera");
                if(cinematicCamera != null){
                    cinematicCamera.gameObject.SetActive(false);
                }
            break;
            case PilotType.Remote:
                break;
        }
        vehicle.Add(new RusherVehiclePSS());
        // The layer masks are stored on the vehicle as their int bit values.
        vehicle.FloorLayer = (int) floorLayer;
        vehicle.SideWalkLayer = (int) sidewalkLayer;
        vehicle.CenterOfMass = centerOfMass;
        vehicle.LandingAngles = landingAngles;
        vehicle.WheelSettings = wheelSettings;
        vehicle.FrontLeftWheel = frontLeftWheel;
        vehicle.FrontRightWheel = frontRightWheel;
        vehicle.RearLeftWheel = rearLeftWheel;
        vehicle.RearRightWheel = rearRightWheel;
        vehicle.SpawnPosition = spawnPosition;
        // Initialize comes last, after every part and setting has been assigned.
        vehicle.Initialize();
        // Destroys only this component; the vehicle and its parts remain.
        Destroy(this);
    }
}
