/*
 * Drives a vehicle without a player: each Update picks a world-space target point, turns it into a
 * steering angle and throttle, and shifts gears from the forward speed. The target comes from the
 * first strategy that succeeds, in this order: overtaking the neighbour at the previous index of
 * the shared RusherVehicle.allGPS list, blocking the neighbour at the next index, or following the
 * path a few waypoints ahead with a lateral offset. Initialize must run after OwnerVehicle is set,
 * because it fetches the engine, steering and GPS parts. Setting Pilot loads the per-path weights
 * used to choose a branch at the end of a path.
 */
using UnityEngine;
using System.Collections.Generic;

public class RusherVehicleAIPilot: IRusherVehiclePart, IRusherVehiclePilot
{
	public static readonly string NAME = "AIPilot";
	
	/// <summary>
	/// Distances are kept squared so they can be compared with sqrMagnitude without a square root.
	/// </summary>
	private static readonly float SQR_OVERTAKE_DISTANCE = 40f * 40f;
	private static readonly float OVERTAKE_OFFSET = 9f;
	private static readonly float KEPTSEPARATE_OFFSET = 4.5f;
	/// <summary>
	/// Blocking only starts while the other vehicle is between 10 and 30 units away.
	/// </summary>
	private static readonly float SQR_BLOCK_MIN_DISTANCE = 10f * 10f;
	private static readonly float SQR_BLOCK_MAX_DISTANCE = 30f * 30f;
	
	private IRusherVehicle ownerVehicle;
	private IRusherVehicleEngine engine;
	private IRusherVehiclePowerSteeringSystem steeringSystem;
	private IRusherVehicleGPS gps;
	
	private int delta;
	private bool active;
	
	private Dictionary<string, float> drivingCriterias;
	private string currentPath;
	private string futurePath;
	/// <summary>
	/// Kept as a field so that DrawGizmos can draw the latest target.
	/// </summary>
	private Vector3 futurePosition;
	/// <summary>
	/// Lateral shift along the waypoint's right vector. It is set by TryToBlock, or randomly when a
	/// new branch is chosen.
	/// </summary>
	private float offset;
	private State state;
	
	private float competitiveness;
	private float aggressiveness;
	private float goodiness;
	
	/// <summary>
	/// Upper bound of the blocking window. A successful block lowers it to the minimum, which
	/// leaves the window empty until a reset puts back the maximum.
	/// </summary>
	private float sqrMaxBlockDistance;
	
	private float maneuverability;
	private Player pilot;
	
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
	
	
	/// <summary>Número de curvas a futuro al que el punto de dirección se adelanta del punto actual.</summary>
	
	public int Delta
	{
		get {
			return delta;
		}
		set {
			delta = value;
		}
	}
	
	
	/// <summary>Piloto asociado al vehículo.</summary>
	
	public Player Pilot {
		
		get {
			return pilot;
		}
		set {
			pilot = value;
			if(pilot != null)
			{
				LoadDrivingCriterias();
			}
		}
	}
	
	
	/// <summary>Indica si el piloto está activo.</summary>
	
	public bool Active {
		
		get {
			return active;
		}
		set {
			active = value;
		}
	}
	
	public float Competitiveness {
		
		get {
			return competitiveness;
		}
		set {
			competitiveness = value;
		}
	}
	
	public float Aggressiveness {
		
		get {
			return aggressiveness;
		}
		set {
			aggressiveness = value;
		}
	}
	
	public float Goodiness {
		
		get {
			return goodiness;
		}
		set {
			goodiness = value;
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
		// Requires OwnerVehicle to be set first; every later call uses these three parts.
		engine = ownerVehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
		steeringSystem = ownerVehicle.Get<IRusherVehiclePowerSteeringSystem>(RusherVehiclePSS.NAME);
		gps = ownerVehicle.Get<IRusherVehicleGPS>(RusherVehicleGPS.NAME);
		currentPath = futurePath = gps.GetCurrentWaypoint().path;
		// Aims two waypoints ahead of the current one.
		delta = 2;
		offset = 0f;
		state = State.None;
		
		sqrMaxBlockDistance = SQR_BLOCK_MAX_DISTANCE;
	}
	
	public void Deinitialize() {
	}
	
	public void Update()
	{
		// A vehicle that is inactive or not visible keeps its last throttle, steering and gear.
		if(!active || !ownerVehicle.IsVisible)
		{
			return;
		}
		
		Vector3 direction = CalculateDirection();
		
		// Puts the direction in the vehicle's local space so that its x sign tells left from
		// right.
		Vector3 _direction = ownerVehicle.Transform.InverseTransformDirection(direction);
		Vector3 _speedVec = ownerVehicle.SpeedVector;
		float maxSteerAngle = steeringSystem.MaxSteerAngle;
		
		// Vector3.Angle is never negative, so the side comes from the sign of x. With a 30 degree
		// limit and a target 45 degrees to the left, the result is -30.
		float angleWithDirection = Vector3.Angle(_direction, _speedVec);
		float steerAngle = Mathf.Clamp(angleWithDirection, -maxSteerAngle, maxSteerAngle) * Mathf.Sign(_direction.x);
		
		float throttle = 1f;
		if(engine.CurrentGear > 0)
		{
			// Grows with sideways speed (full once it reaches 3) and with the share of full lock
			// in use. At 0.9 the throttle drops to 1 - 0.81 = 0.19; overtaking never lifts it.
			float steering = Mathf.Clamp01(Mathf.Abs(ownerVehicle.SpeedVector.x) / 3f) * 
				Mathf.Abs(steerAngle / steeringSystem.MaxSteerAngle);
			if(state != State.Overtake && steering > 0.8f)
			{
				throttle = 1f - steering * steering;
			}
		}
		
		SetParameters(throttle, steerAngle);
	}
	
	public void FixedUpdate()
	{
	}
	
	public void OnGUI()
	{
	}
	
	public void DrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(OwnerVehicle.Transform.position, futurePosition);
		Gizmos.DrawSphere(OwnerVehicle.Transform.position - ownerVehicle.Transform.forward * SQR_BLOCK_MIN_DISTANCE, 1f);
		Gizmos.DrawSphere(OwnerVehicle.Transform.position - ownerVehicle.Transform.forward * SQR_BLOCK_MAX_DISTANCE, 2f);
	}
	
	private void LoadDrivingCriterias()
	{
		// Every path name that GetNextPaths returns must be a key here, because GetFuturePath
		// reads the weights by indexer. All weights start at 1, so branches are equally likely.
		drivingCriterias = new Dictionary<string, float>();
		
		PathFinder pathFinder = PathFinder.Instance;
		if(pathFinder == null)
		{
			drivingCriterias.Add("A", 1f);
		}
		else
		{
			foreach(string pathName in pathFinder.GetPathNames())
			{
				drivingCriterias.Add(pathName, 1f);
			}
		}
	}
	
	/// <summary>Obtiene la dirección a la que se dirige el vehículo.</summary>
	/// <returns>Vector que determina la dirección.</returns>
	
	private Vector3 CalculateDirection()
	{
		PathFinder.Waypoint currentWaypoint = gps.GetCurrentWaypoint();
		// This is the position in the shared list. It is -1 when the GPS is not in the list.
		int currentGPSIndex = RusherVehicle.allGPS.IndexOf(gps);
		
		futurePosition = Vector3.zero;
		if(TryToOvertake(currentGPSIndex, ref futurePosition))
		{
			state = State.Overtake;
		}
		else if(TryToBlock(currentGPSIndex, ref futurePosition))
		{
			state = State.Block;
		}
		else if(TryToDamage(currentGPSIndex, ref futurePosition))
		{
			state = State.Damage;
		}
		else
		{
			state = State.None;
			PathFinder.Waypoint futureWaypoint = GetFutureWaypoint(currentWaypoint, delta);
			// Path following: the waypoint delta steps ahead, shifted sideways by offset.
			futurePosition = futureWaypoint.position + futureWaypoint.right * offset;
		}
		
		return futurePosition - ownerVehicle.Transform.position;
	}
	
	private bool TryToOvertake(int gpsIndex, ref Vector3 futurePosition)
	{
		// The vehicle only overtakes when a neighbour exists, its speed is at least 10, the other
		// vehicle is within 4 units, it is at least 5% faster, and both are on the same path but
		// on different waypoints.
		if(gpsIndex <= 0 || ownerVehicle.Speed < 10)
		{
			return KeptSeparate(gpsIndex, ref futurePosition);
		}
		
		PathFinder.Waypoint currentWaypoint = gps.GetCurrentWaypoint();
		IRusherVehicleGPS ownerGPS = RusherVehicle.allGPS[gpsIndex - 1];
		Vector3 diff = ownerGPS.OwnerVehicle.Transform.position - OwnerVehicle.Transform.position;
		if(diff.sqrMagnitude > 4f * 4f || 
			ownerVehicle.Speed < ownerGPS.OwnerVehicle.Speed * 1.05f)
		{
			return KeptSeparate(gpsIndex, ref futurePosition);
		}
		
		PathFinder.Waypoint ownerWaypoint = ownerGPS.GetCurrentWaypoint();
		if(!ownerWaypoint.path.Equals(currentWaypoint.path))
		{
			// A neighbour on another path skips KeptSeparate as well.
			return false;
		}
		
		if(ownerWaypoint.index == currentWaypoint.index)
		{
			return KeptSeparate(gpsIndex, ref futurePosition);
		}
		
		
		if((OwnerVehicle.Transform.position - ownerGPS.OwnerVehicle.Transform.position).sqrMagnitude < 
			SQR_OVERTAKE_DISTANCE)
		{
			// The target is 9 units beside the other vehicle, on the opposite side of its
			// waypoint. If it sits 2 units to the right, the dot product is positive, the sign is
			// -1 and the target lies to its left.
			Vector3 vec = ownerGPS.OwnerVehicle.Transform.position - ownerWaypoint.position;
			float dot = OVERTAKE_OFFSET * Mathf.Sign(Vector3.Dot(ownerWaypoint.right, vec) * -1f);
			futurePosition = ownerGPS.OwnerVehicle.Transform.position + dot * ownerWaypoint.right;
			return true;
		}
		return KeptSeparate(gpsIndex, ref futurePosition);
	}
	
	
	private bool TryToBlock(int gpsIndex, ref Vector3 futurePosition)
	{
		// Each failure path puts back the full blocking window.
		if(gpsIndex < 0 || gpsIndex + 1 == RusherVehicle.allGPS.Count)
		{
			sqrMaxBlockDistance = SQR_BLOCK_MAX_DISTANCE;
			return false;
		}
		
		PathFinder.Waypoint currentWaypoint = gps.GetCurrentWaypoint();
		IRusherVehicleGPS ownerGPS = RusherVehicle.allGPS[gpsIndex + 1];
		if(ownerGPS.OwnerVehicle.IsIA)
		{
			sqrMaxBlockDistance = SQR_BLOCK_MAX_DISTANCE;
			return false;
		}
		
		PathFinder.Waypoint ownerWaypoint = ownerGPS.GetCurrentWaypoint();
		if(!ownerWaypoint.path.Equals(currentWaypoint.path) || 
			ownerWaypoint.index == currentWaypoint.index)
		{
			sqrMaxBlockDistance = SQR_BLOCK_MAX_DISTANCE;
			return false;
		}
		
		Vector3 diff = ownerGPS.OwnerVehicle.Transform.position - OwnerVehicle.Transform.position;
		float sqrMagnitude = diff.sqrMagnitude;
		if(sqrMagnitude > SQR_BLOCK_MIN_DISTANCE && sqrMagnitude < sqrMaxBlockDistance)
		{
			// Competitiveness acts as a probability against Random.value in [0,1]. On success,
			// offset becomes the other vehicle's signed sideways distance along the waypoint's
			// right vector.
			bool shouldBlock = (Random.value <= competitiveness);
			if(shouldBlock)
			{
				Vector3 projected = Vector3.Project(diff, currentWaypoint.right);
				offset = projected.magnitude * Mathf.Sign(Vector3.Dot(projected, currentWaypoint.right));
			}
			sqrMaxBlockDistance = SQR_BLOCK_MIN_DISTANCE;
			return true;
		}
		return false;
	}
	
	private bool TryToDamage(int gpsIndex, ref Vector3 futurePosition)
	{
		return false;
	}
	
	/// <summary>
	/// Adds +1 or -1 for each neighbour on the same waypoint, by its side in local space (Unity's
	/// Mathf.Sign gives 1 for 0). With one neighbour on each side the sum is 0 and nothing is done.
	/// With both on the right it is 2, which becomes -1, so the target moves 4.5 units left of the
	/// future waypoint.
	/// </summary>
	private bool KeptSeparate(int gpsIndex, ref Vector3 futurePosition)
	{
		float sign = 0f;
		PathFinder.Waypoint ownerWaypoint = gps.GetCurrentWaypoint();
		
		if(gpsIndex > 0)
		{
			IRusherVehicleGPS otherGPS = RusherVehicle.allGPS[gpsIndex - 1];
			PathFinder.Waypoint otherWaypoint = otherGPS.GetCurrentWaypoint();
			
			if(ownerWaypoint.Equals(otherWaypoint))
			{
				sign += Mathf.Sign(ownerVehicle.Transform.InverseTransformPoint(
					otherGPS.OwnerVehicle.Transform.position).x);
			}
		}
		
		if(gpsIndex < RusherVehicle.allGPS.Count - 1)
		{
			IRusherVehicleGPS otherGPS = RusherVehicle.allGPS[gpsIndex + 1];
			PathFinder.Waypoint otherWaypoint = otherGPS.GetCurrentWaypoint();
			
			if(ownerWaypoint.Equals(otherWaypoint))
			{
				sign += Mathf.Sign(ownerVehicle.Transform.InverseTransformPoint(
					otherGPS.OwnerVehicle.Transform.position).x);
			}
		}
		
		if(sign == 0f)
		{
			return false;
		}
		
		sign = -sign / Mathf.Abs(sign);
		
		PathFinder.Waypoint futureWaypoint = GetFutureWaypoint(ownerWaypoint, delta);
		futurePosition = futureWaypoint.position + sign * futureWaypoint.right * KEPTSEPARATE_OFFSET;
		return true;
	}
	
	/// <summary>Obtiene el hito futuro a una distancia delta del hito actual</summary>
	/// <param name="currentWaypoint">Hito actual.</param>
	/// <param name="delta">Número de hitos de separación entre el actual y el futuro.</param>
	/// <returns>El hito futuro.</returns>
	
	private PathFinder.Waypoint GetFutureWaypoint(PathFinder.Waypoint currentWaypoint, int delta)
	{
		// When too few waypoints remain, the lookahead spills onto the next path. With endCount 1
		// and delta 2, it takes index 1 of the chosen branch.
		if(currentWaypoint.endCount >= delta)
		{
			return gps.GetWaypoint(currentWaypoint.path, currentWaypoint.index + delta);
		}
		else
		{
			sqrMaxBlockDistance = SQR_BLOCK_MAX_DISTANCE;
			// On entering a new path, both names are reset so that a fresh branch is drawn.
			if(!currentPath.Equals(currentWaypoint.path))
			{
				currentPath = futurePath = currentWaypoint.path;
			}
			string previousPath = futurePath;
			string nextPath = GetFuturePath(currentWaypoint.path);
			PathFinder.Waypoint futureWaypoint = gps.GetWaypoint(nextPath, delta - currentWaypoint.endCount);
			// The random offset within half the street width is redrawn only when the chosen
			// branch changes, not every frame.
			if(!nextPath.Equals(previousPath))
			{
				float halfStreetWidth = futureWaypoint.streetWidth * 0.5f;
				offset = Random.Range(-halfStreetWidth, halfStreetWidth);
			}
			return futureWaypoint;
		}
	}
	
	private string GetFuturePath(string currentPath)
	{
		// Once a branch differs from the current path it is kept, so the choice stays the same
		// across frames.
		if(!futurePath.Equals(currentPath))
		{
			return futurePath;
		}
		
		string[] nextPaths = gps.GetNextPaths();
		float sum = 0f;
		foreach(string path in nextPaths)
		{
			sum += drivingCriterias[path];
		}
		
		// Weighted draw: with weights 1 and 1 the sum is 2. A value of 0.7 gives 1.4, which drops
		// to 0.4 and then to -0.6, so the second path wins. If nextPaths is empty, futurePath is
		// left unchanged.
		float selectedCriteria = Random.value * sum;
		foreach(string path in nextPaths)
		{
			selectedCriteria -= drivingCriterias[path];
			if(selectedCriteria <= 0f)
			{
				futurePath = path;
				break;
			}
		}
		return futurePath;
	}
	
	private void SetParameters(float throttle, float angle)
	{
		engine.Throttle = throttle;
		steeringSystem.SteerAngle = angle;
		
		// Shifts up from gear 0 or once forward speed reaches the gear's top speed, and down at or
		// below its base speed. Each shift dispatches the old and new gear.
		if(engine.CurrentGear == 0 || ownerVehicle.SpeedVector.z >= engine.CurrentGearTopSpeed)
		{
			engine.CurrentGear++;
			EventBus.Instance.Dispacth(this, new ChangeGearEvent(engine.CurrentGear - 1, engine.CurrentGear));
		}
		else
		{
			if(ownerVehicle.SpeedVector.z <= engine.CurrentGearBaseSpeed)
			{
				engine.CurrentGear--;
				EventBus.Instance.Dispacth(this, new ChangeGearEvent(engine.CurrentGear + 1, engine.CurrentGear));
			}
		}
	}
	
	/// <summary>
	/// Set on each CalculateDirection call. Overtake stops Update from lifting the throttle in
	/// tight turns.
	/// </summary>
	private enum State
	{
		None,
		Overtake,
		Block,
		Damage
	}
}
