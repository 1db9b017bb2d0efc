/*
 * Runs one physics-driven vehicle built from named parts, each implementing IRusherVehiclePart.
 * Parts are registered with Add before Initialize is called. Initialize sets up every part, then
 * picks the engine and pilot, which are found by name through Get. Each frame Update refreshes
 * speed, wheel contact and visibility, then drives the parts' Update. FixedUpdate forwards to the
 * parts' FixedUpdate a limited number of times per frame, and only while the rigidbody is not
 * kinematic. A static GPS list shared by every vehicle is rebuilt when empty and kept sorted by
 * waypoint distance.
 */
using UnityEngine;
using RenreTo;
using RenreTo.GUI;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class RusherVehicle: MonoBehaviour, IRusherVehicle {
	/// <summary>
	/// Snapshot of parts.Values that is rebuilt after every Add or Remove, so the per-frame loops
	/// iterate an array and not the dictionary.
	/// </summary>
	private IRusherVehiclePart[] partArray;
	private IRusherVehicleEngine engine;
	private IRusherVehiclePilot pilot;

	private Skidmarks skidmarks;
	private EngineSound engineSound;
	private GameObject[] lights;
	private Renderer[] renderers;
	private Camera mainCam;
	private Projector shadow;
	
	private Rigidbody vehicleRigidbody;
	private Transform vehicleTransform;
	private Transform camTransform;
	/// <summary>
	/// The shared setup that ApplyWheelSetup copies onto each wheel's collider; replacing it
	/// reapplies all four wheels.
	/// </summary>
	private WheelSettings wheelSettings = new WheelSettings();
	private WheelInfo frontLeftWheel = new WheelInfo();
	private WheelInfo frontRightWheel = new WheelInfo();
	private WheelInfo rearLeftWheel = new WheelInfo();
	private WheelInfo rearRightWheel = new WheelInfo();
	private Transform centerOfMass;
	private Vector3 speedVector;
	private Vector3 floorNormal;
	/// <summary>
	/// Only stored and exposed here; nothing in this class reads it.
	/// </summary>
	private Vector3 landingAngles;
	private float speed;
	private float sqrCamDistance;
	
	/// <summary>
	/// Keyed by part Name, so a vehicle holds at most one part per name.
	/// </summary>
	private Dictionary<string, IRusherVehiclePart> parts = new Dictionary<string, IRusherVehiclePart>();

	private int floorLayer;
	private int sidewalkLayer;
	
	private int rearLeftSkidIndex;
	private int rearRightSkidIndex;
	private int frontLeftSkidIndex;
	private int frontRightSkidIndex;
	private int spawnPosition;

	/// <summary>
	/// Counts FixedUpdate calls since the last Update; UpdateParts resets it to 0.
	/// </summary>
	private int fixCount;

	private bool anyWheelGrounded;
	private bool anyDriveWheelGrounded;
	private bool allWheelsGrounded;
	private bool hidden;

	/// <summary>
	/// Static, so one list serves every vehicle in the scene and survives individual vehicles;
	/// OnDestroy removes this vehicle's GPS part from it.
	/// </summary>
	public static List<IRusherVehicleGPS> allGPS = new List<IRusherVehicleGPS>();

	/**
	 * IRusherVehicle implementation
	 */
	public WheelSettings WheelSettings {
		get { return wheelSettings; }
		set {
			wheelSettings = value;
			ApplyWheelSetups();
		}
	}
	
	public WheelInfo FrontLeftWheel {
		get { return frontLeftWheel; }
		set {
			frontLeftWheel = value;
			ApplyWheelSetup(frontLeftWheel);
		}
	}

	public WheelInfo FrontRightWheel {
		get { return frontRightWheel; }
		set {
			frontRightWheel = value;
			ApplyWheelSetup(frontRightWheel);
		}
	}

	public WheelInfo RearLeftWheel {
		get { return rearLeftWheel; }
		set {
			rearLeftWheel = value;
			ApplyWheelSetup(rearLeftWheel);
		}
	}
	
	public WheelInfo RearRightWheel {
		get { return rearRightWheel; }
		set {
			rearRightWheel = value;
			ApplyWheelSetup(rearRightWheel);
		}
	}
	
	public Rigidbody Rigidbody {
		get { return vehicleRigidbody; }
	}

	public Transform Transform {
		get { return vehicleTransform; }
	}
	
	public Transform CenterOfMass {
		get { return centerOfMass; }
		set { centerOfMass = value; }
	}
	
	public Vector3 SpeedVector {
		get { return speedVector; }
	}

	public Vector3 LandingAngles {
		get { return landingAngles; }
		set { landingAngles = value; }
	}

	public Vector3 FloorNormal {
		get { return floorNormal; }
	}

	public float Speed {
		get { return speed; }
	}
	
	/// <summary>
	/// Returns speed as a fraction of TopSpeed only while MaxSpeed equals TopSpeed; otherwise it
	/// returns a fixed 2. Example: Speed 30 and TopSpeed 60 give 0.5.
	/// </summary>
	public float SpeedFactor {
		get {
			if (engine.MaxSpeed == engine.TopSpeed) {
				return Speed / engine.TopSpeed;
			} else {
				return 2;
			}
		}
	}

	public float SqrCamDistance {
		get { return sqrCamDistance; }
	}

	public int FloorLayer {
		get { return floorLayer; }
		set { floorLayer = value; }
	}
	
	public int SideWalkLayer {
		get { return sidewalkLayer; }
		set { sidewalkLayer = value; }

	}
	
	public int SpawnPosition {
		get { return spawnPosition; }
		set { spawnPosition = value; }
	}
	
	public bool IsAnyWheelGrounded {
		get {
			return anyWheelGrounded;
		}
	}
		
	public bool IsAnyDriveWheelGrounded {
		get {
			return anyDriveWheelGrounded;
		}
	}
		
	public bool AllWheelsGrounded {
		get {
			return allWheelsGrounded;
		}
	}

	/// <summary>
	/// Null until first read; IsHuman and IsIA cache whether an AI pilot part is present, so adding
	/// or removing that part later does not change the answer.
	/// </summary>
	private bool? human;
	
	public bool IsHuman {
		get {
			if (!human.HasValue) {
				human = this.Get<IRusherVehiclePilot>(RusherVehicleAIPilot.NAME) == null;
			}
			return human.Value;
		}
	}
	
	public bool IsIA {
		get {
			if (!human.HasValue) {
				human = this.Get<IRusherVehiclePilot>(RusherVehicleAIPilot.NAME) == null;
			}
			return !human.Value;
		}
	}
	
	private bool visible = true;

	public bool IsVisible {
		get { return visible; }
	}
	
	private CullingArea area;

	public CullingArea Area {
		get { return area; }
		set { area = value; }
	}

	public bool AreaIsActive {
		// Requires both an assigned area and loaded content; Update uses this to decide visibility
		// during a race.
		get { return area != null && area.AreaContent != null; }
	}

	private Race race;


	/// <summary>
	/// Dictionary.Add throws ArgumentException if a part with the same Name is already registered.
	/// The part's owner is set before it is stored, so it can reach the vehicle when Initialize
	/// runs.
	/// </summary>
	public void Add(IRusherVehiclePart vehiclePart) {
		vehiclePart.OwnerVehicle = this;
		parts.Add(vehiclePart.Name, vehiclePart);
		
		partArray = new List<IRusherVehiclePart>(parts.Values).ToArray();
	}
	
	public bool Remove(string partName) {
		bool removed = parts.Remove(partName);
		partArray = new List<IRusherVehiclePart>(parts.Values).ToArray();
		return removed;
	}

	public bool Remove(IRusherVehiclePart part) {
		bool removed = parts.Remove(part.Name);
		partArray = new List<IRusherVehiclePart>(parts.Values).ToArray();
		return removed;
	}

	public T Get<T>(string partName) where T: IRusherVehiclePart {
		if (parts.ContainsKey(partName)) {
			// The cast throws InvalidCastException if the part under this name is not a T.
			return (T) parts[partName];
		}

		// A missing name yields default(T), which is null for interface types; callers such as
		// IsHuman and Initialize rely on that null.
		return default(T);
	}
	

	public void Initialize() {
		// Parts are initialized before the engine and pilot lookups, and they may themselves look
		// up sibling parts, so every part must already be added.
		foreach (IRusherVehiclePart part in parts.Values) {
			part.Initialize();
		}
		
		race = SessionManager.Instance.Get<Race>(Constants.RACE);

		engine = this.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
		// The touch pilot is preferred; the AI pilot is used only when no part is registered under
		// TiltToSteerPilot.NAME.
		pilot = this.Get<IRusherVehiclePilot>(TiltToSteerPilot.NAME);
		if (pilot == null) {
			pilot = this.Get<IRusherVehiclePilot>(RusherVehicleAIPilot.NAME);
		}

		// Until Initialize sets engine, Update returns early, so wheel info, visibility and part
		// updates do not run.
		enabled = true;
		renderers = GetComponentsInChildren<Renderer>();
		// Requires a child named Shadow with a Projector; Hide, Show and Update all use it.
		shadow = transform.Find("Shadow").GetComponent<Projector>();
		mainCam = Camera.main;

		// Engine sound and lights are set up only for a human-driven vehicle, so for AI vehicles
		// engineSound and lights stay null and their update paths skip.
		if (IsHuman) {

			engineSound = transform.Find("EngineSound").GetComponent<EngineSound>();
			engineSound.Play();

			Transform tmpLights = transform.Find("Lights");
			lights = new GameObject[tmpLights.childCount];

			Material mat = null;
			for (int i = 0; i < tmpLights.childCount; i++) {
				lights[i] = tmpLights.GetChild(i).gameObject;

				if ("StopLight".Equals(lights[i].tag) && mat == null) {
					// Only the first StopLight child gets its own copy of the material. Later
					// writes through sharedMaterial on that light then change only the copy.
					mat = new Material(lights[i].renderer.sharedMaterial);
					lights[i].renderer.material = mat;
				}
			}
		}

		EventBus.Instance.Dispacth(gameObject, new VehicleInitializedEvent(this));
	}

	public void Hide() {
		hidden = true;
		if (renderers != null) {
			foreach (Renderer renderer in renderers) {
				renderer.enabled = false;
			}
		}

		shadow.enabled = false;
	}

	public void Show() {
		hidden = false;
		if (renderers != null) {
			foreach (Renderer renderer in renderers) {
				// Renderers tagged InvisibleCameraSwitch stay disabled when the vehicle is shown
				// again.
				if (!renderer.tag.Equals("InvisibleCameraSwitch")) {
					renderer.enabled = true;
				}
			}
		}

		shadow.enabled = true;
	}

	void Awake() {
		vehicleTransform = transform;
		// Caches the Unity component shortcuts once, because the frame loops use them constantly.
		vehicleRigidbody = rigidbody;
		camTransform = Camera.main.transform;
		
		Skidmarks[] skidmarks = FindObjectsOfType(typeof(Skidmarks)) as Skidmarks[];
		if (skidmarks.Length > 0) {
			this.skidmarks = skidmarks[0];
		}
		
		// -1 tells Skidmarks.AddSkidmark to start a new strip rather than continue a previous one.
		rearLeftSkidIndex = -1;
		rearRightSkidIndex = -1;
		frontLeftSkidIndex = -1;
		frontRightSkidIndex = -1;

		// Applies only a centerOfMass that is set before Awake runs; assigning CenterOfMass later
		// does not update the rigidbody.
		if (centerOfMass != null) {
			vehicleRigidbody.centerOfMass = centerOfMass.localPosition;
		}
	}
	
	void UpdateLight() {		
		if (lights == null || lights.Length == 0) {
			return;
		}
		foreach (GameObject light in lights) {
			// A negative throttle (reversing or braking) makes the lights' _Factor 8 instead of 2.
			if (engine.Throttle < 0) {
				light.renderer.sharedMaterial.SetFloat("_Factor", 8);
			} else {
				light.renderer.sharedMaterial.SetFloat("_Factor", 2);
            }
        }
	}

	void Update() {	
		if (engine == null) { 
			return; 
		}
    
    	if (engineSound != null) {
			engineSound.rpm = engine.GetRPM(engineSound.idleRpm, engineSound.maxRpm);
    	}

		sqrCamDistance = (vehicleTransform.position - camTransform.position).sqrMagnitude;

		// Outside a race the vehicle is always visible. During a race it must be in an active area
		// and within 1.1 times the squared far clip distance. Example: farClipPlane 100 gives a
		// limit of 11000, which is about 104.9 units.
		bool visible = race == null || (AreaIsActive && sqrCamDistance < mainCam.farClipPlane * mainCam.farClipPlane * 1.1f);
		if (this.visible != visible) {
			this.visible = visible;
			if (this.visible) {
				Show();
				Rigidbody.isKinematic = false;
			} else {
				Hide();
				// Velocity is cleared before the body is made kinematic, so the vehicle does not
				// keep moving when it becomes visible again.
				if (!Rigidbody.isKinematic) {
					Rigidbody.velocity = Vector3.zero;
					Rigidbody.isKinematic = true;
				}
			}
		}

		// Wheel info and GPS order are refreshed only while visible, so grounding flags keep their
		// last values while the vehicle is hidden.
		if (visible) {
			UpdateInfo();

			// The GPS list is sorted only every fifth frame and only by the human vehicle.
			if (IsHuman && Time.frameCount % 5 == 0) {
				UpdateGpsList();
			}
		}
		UpdateParts();

		// The shadow is shown only when the vehicle is not hidden and at least one wheel touches a
		// floor or sidewalk.
		shadow.enabled = !hidden && anyWheelGrounded;
	}

	void LateUpdate() {
		if (engine != null && IsHuman) {
			UpdateLight();
		}
	}

	void FixedUpdate() {
		// A kinematic (hidden) vehicle skips all part physics.
		if (!vehicleRigidbody.isKinematic) {
			FixedUpdateParts();
		}
    }
	
	void OnGUI() {
		if (partArray != null && partArray.Length > 0) {
			for (int i = 0; i < partArray.Length; i++) {
	        	partArray[i].OnGUI();
			}
		}
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position + 2 * Vector3.up, transform.position + transform.forward + 2 * Vector3.up);
		
		foreach (IRusherVehiclePart part in parts.Values) {
			part.DrawGizmos();
		}
	}
	
	/***
	 * Private methods
	 */
	private void ApplyWheelSetups() {
		ApplyWheelSetup(frontLeftWheel);
		ApplyWheelSetup(frontRightWheel);
		ApplyWheelSetup(rearLeftWheel);
		ApplyWheelSetup(rearRightWheel);
	}
	
	private void ApplyWheelSetup(WheelInfo wheel) {
		// Any missing piece makes the call a silent no-op, so the property setters can run before
		// colliders are assigned.
		if (wheelSettings == null || wheel == null || wheel.collider == null || wheel.transform == null) {
			return;
		}
		
		wheel.collider.mass = wheelSettings.mass;
		wheel.collider.suspensionDistance = wheelSettings.suspensionDistance;
		
		// JointSpring is a struct, so it is copied, edited and written back; otherwise the
		// collider would not change.
		JointSpring spring = wheel.collider.suspensionSpring;
		spring.spring = wheelSettings.suspensionSpring;
		spring.damper = wheelSettings.suspensionDamper;
		wheel.collider.suspensionSpring = spring;

		WheelFrictionCurve friction;
		friction = new WheelFrictionCurve();
		friction.extremumSlip = 1f;
		friction.extremumValue = 50f;
		friction.asymptoteSlip = 2f;
		friction.asymptoteValue = 25f;
		friction.stiffness = 1f;

		wheel.collider.forwardFriction = friction;

		// The sideways curve reuses the forward slip points but with zero force values, so the
		// collider itself gives no lateral grip.
		friction.extremumValue = 0;
		friction.asymptoteValue = 0;

		wheel.collider.sidewaysFriction = friction;
	}
	
	void UpdateInfo() {
		speed = rigidbody.velocity.magnitude;
		speedVector = transform.InverseTransformDirection(rigidbody.velocity);
		
		int floorHits = 0;
		WheelHit wheelHit;
		floorNormal = Vector3.zero;

		// A contact on any layer other than floorLayer or sidewalkLayer leaves IsGrounded false,
		// but its normal and the hit are still counted below.
		bool isGrounded = frontLeftWheel.collider.GetGroundHit(out wheelHit);
		frontLeftWheel.IsGrounded = isGrounded;
		if (isGrounded) {
			frontLeftWheel.Hit = wheelHit;
			
			int layer = frontLeftWheel.Hit.collider.gameObject.layer;
			frontLeftWheel.IsGrounded = layer == floorLayer || layer == sidewalkLayer;
			floorNormal += frontLeftWheel.Hit.normal;
			floorHits++;
		}

		isGrounded = frontRightWheel.collider.GetGroundHit(out wheelHit);
		frontRightWheel.IsGrounded = isGrounded;
		if (isGrounded) {
			frontRightWheel.Hit = wheelHit;

			int layer = frontRightWheel.Hit.collider.gameObject.layer;
			frontRightWheel.IsGrounded = layer == floorLayer || layer == sidewalkLayer;
			floorNormal += frontRightWheel.Hit.normal;
			floorHits++;
		}

		isGrounded = rearLeftWheel.collider.GetGroundHit(out wheelHit);
		rearLeftWheel.IsGrounded = isGrounded;
		if (isGrounded) {
			rearLeftWheel.Hit = wheelHit;

			int layer = rearLeftWheel.Hit.collider.gameObject.layer;
			rearLeftWheel.IsGrounded = layer == floorLayer || layer == sidewalkLayer;
			floorNormal += rearLeftWheel.Hit.normal;
			floorHits++;
		}

		isGrounded = rearRightWheel.collider.GetGroundHit(out wheelHit);
		rearRightWheel.IsGrounded = isGrounded;
		if (isGrounded) {
			rearRightWheel.Hit = wheelHit;

			int layer = rearRightWheel.Hit.collider.gameObject.layer;
			rearRightWheel.IsGrounded = layer == floorLayer || layer == sidewalkLayer;
			floorNormal += rearRightWheel.Hit.normal;
			floorHits++;
		}
		
		if (floorHits > 0) {
			// Averages the normals of every wheel that reported a hit, without normalizing.
			// Example: (0,1,0) and (0,0.8,0.6) give (0,0.9,0.3). With no hits the normal stays
			// zero.
			floorNormal /= floorHits;
		}

		// Only the rear wheels count as drive wheels.
		anyDriveWheelGrounded = rearLeftWheel.IsGrounded || rearRightWheel.IsGrounded;
		anyWheelGrounded = frontLeftWheel.IsGrounded || frontRightWheel.IsGrounded || anyDriveWheelGrounded;
		allWheelsGrounded = frontLeftWheel.IsGrounded && frontRightWheel.IsGrounded && rearLeftWheel.IsGrounded && rearRightWheel.IsGrounded;
	}

	void UpdateParts() {
		fixCount = 0;
		for (int i = 0; i < partArray.Length; i++) {
			partArray[i].Update();
		}
	}
	
	void FixedUpdateParts() {
		// Limits the parts' physics to three FixedUpdate steps between two Update calls; any
		// further steps in that frame are skipped.
		fixCount++;
		if (fixCount > 3) {
			return;
		}

		if (partArray == null) {
			return;
		}

		for (int i = 0; i < partArray.Length; i++) {
			partArray[i].FixedUpdate();
		}
	}
	
	void DrawSkidmarks() {
		// Marks start above 4 units of sideways slip, and intensity grows from there. Example: a
		// slip of 8 gives (8 - 4) / 8 = 0.5. The returned index continues the strip on the next
		// call.
		if (rearLeftWheel.IsGrounded && Mathf.Abs(rearLeftWheel.Hit.sidewaysSlip) > 4) {
			rearLeftSkidIndex = skidmarks.AddSkidmark(
                            rearLeftWheel.transform,
                            rearLeftWheel.Hit.point,
                            rearLeftWheel.Hit.normal,
                            (Mathf.Abs(rearLeftWheel.Hit.sidewaysSlip) - 4)/8,
                            rearLeftSkidIndex);
		} else {
			rearLeftSkidIndex = -1;
		}

		if (rearRightWheel.IsGrounded && Mathf.Abs(rearRightWheel.Hit.sidewaysSlip) > 4) {
			rearRightSkidIndex = skidmarks.AddSkidmark(
                            rearRightWheel.transform,
                            rearRightWheel.Hit.point,
                            rearRightWheel.Hit.normal,
                            (Mathf.Abs(rearRightWheel.Hit.sidewaysSlip) - 4)/8,
                            rearRightSkidIndex);
		} else {
			rearRightSkidIndex = -1;
		}
		
		if (frontLeftWheel.IsGrounded && Mathf.Abs(frontLeftWheel.Hit.sidewaysSlip) > 4) {
			frontLeftSkidIndex = skidmarks.AddSkidmark(
                            frontLeftWheel.transform,
                            frontLeftWheel.Hit.point,
                            frontLeftWheel.Hit.normal,
                            (Mathf.Abs(frontLeftWheel.Hit.sidewaysSlip) - 4)/8,
                            frontLeftSkidIndex);
		} else {
			frontLeftSkidIndex = -1;
		}
		
		if (frontRightWheel.IsGrounded && Mathf.Abs(frontRightWheel.Hit.sidewaysSlip) > 4) {
			frontRightSkidIndex = skidmarks.AddSkidmark(
                            frontRightWheel.transform,
                            frontRightWheel.Hit.point,
                            frontRightWheel.Hit.normal,
                            (Mathf.Abs(frontRightWheel.Hit.sidewaysSlip) - 4)/8,
                            frontRightSkidIndex);
		} else {
			frontRightSkidIndex = -1;
		}
	}

	void UpdateGpsList() {
		if (allGPS.Count == 0) {
			GenerateGpsList();
		}

		// Sorts in ascending order of each GPS's current waypoint distance.
		allGPS.Sort((a, b) => {
			PathFinder.Waypoint suba = a.GetCurrentWaypoint();
			PathFinder.Waypoint subb = b.GetCurrentWaypoint();

			return suba.distance.CompareTo(subb.distance);

		});
	}

	void GenerateGpsList() {
		allGPS.Clear();
		// Adds the result of Get for every RusherVehicle in the scene, including the one calling
		// it.
		RusherVehicle[] allCars = FindObjectsOfType(typeof(RusherVehicle)) as RusherVehicle[];
		foreach(RusherVehicle car in allCars) {
			allGPS.Add(car.Get<IRusherVehicleGPS>(RusherVehicleGPS.NAME));
		}
	}

	void OnDestroy() {
		if (allGPS.Contains(this.Get<IRusherVehicleGPS>(RusherVehicleGPS.NAME))) {
			allGPS.Remove(this.Get<IRusherVehicleGPS>(RusherVehicleGPS.NAME));
		}

		// Every part is deinitialized, which lets parts such as the touch pilot unsubscribe from
		// shared events.
		foreach (IRusherVehiclePart part in parts.Values) {
			part.Deinitialize();
		}
	}
}
