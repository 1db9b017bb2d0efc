/*
 * Each frame, checks whether the vehicle is stuck, faces against the path, or moves slowly while
 * tipped over, and teleports it beside its current GPS waypoint when it is. The timer resets
 * whenever the GPS waypoint changes. Initialize must run first, because it fetches the GPS part
 * and the PathFinder.
 */
using UnityEngine;

public class RusherVehicleRestorePosition : IRusherVehiclePart, IRusherVehicleRestorePosition {

	public static readonly string NAME = "RestorePosition";
	public static readonly float RESET_TIME = 4.0f;
	
	private IRusherVehicle ownerVehicle;
	private IRusherVehicleGPS rusherVehicleGPS;
	
	private PathFinder pathFinder = null;
	private PathFinder.Waypoint oldWaypoint = null;
	private float waypointTime = 0;
	private Vector3 lastPosition = Vector3.zero;
	
	#region IRusherVehicleRestorePosition implementation
	
	public string Name {
		get {
			return NAME;
		}
	}
	
	public IRusherVehicle OwnerVehicle {
		get {
			return ownerVehicle;
		}
		set {
			ownerVehicle = value;
		}
	}
	#endregion
	
	#region IRusherVehiclePart implementation
	
	public void Initialize ()
	{
		rusherVehicleGPS = ownerVehicle.Get<IRusherVehicleGPS>(RusherVehicleGPS.NAME);
		lastPosition = ownerVehicle.Transform.position;
		pathFinder = PathFinder.Instance;
	}

	public void Deinitialize ()
	{
	}

	public void FixedUpdate ()
	{
	}

	public void DrawGizmos ()
	{
	}

	public void Update ()
	{
		if(pathFinder == null) {
			return;
		}
		
		bool contrary = false;
		if(oldWaypoint != null) {
			// At a waypoint whose endCount is 0, the previous waypoint's forward serves as the
			// path direction. Contrary means facing against that direction, or reversing while
			// facing along it.
			Vector3 waypointForward = oldWaypoint.endCount > 0 ? oldWaypoint.forward :
				pathFinder.GetWaypoint(oldWaypoint.path, oldWaypoint.index - 1).forward;
			contrary = (Vector3.Dot(waypointForward, ownerVehicle.Transform.forward) < 0) ||
					(ownerVehicle.SpeedVector.z < 0 &&
					Vector3.Dot(waypointForward, -ownerVehicle.Transform.forward) < 0);
		}
		
		// The timer grows while contrary, or while the vehicle moved less than 0.5 units since
		// last frame (squared 0.25) yet is dynamic, unconstrained and reports a forward speed
		// above 0.1. Otherwise it drops to 0.
		waypointTime = contrary || ((lastPosition - ownerVehicle.Transform.position).sqrMagnitude < 0.25f && 
			!ownerVehicle.Rigidbody.isKinematic && ownerVehicle.Rigidbody.constraints == RigidbodyConstraints.None &&
			Mathf.Abs(ownerVehicle.SpeedVector.z) > 0.1f) ? waypointTime += Time.deltaTime : 0;
		
		PathFinder.Waypoint waypoint = rusherVehicleGPS.GetCurrentWaypoint();
		// A dot product of world up and vehicle up below 0.25 means the vehicle is tilted more
		// than about 75 degrees.
		if(waypointTime >= RESET_TIME || (Mathf.Abs(ownerVehicle.SpeedVector.z) > 0.1f &&
			(Mathf.Abs(ownerVehicle.SpeedVector.z) < 2.777f &&  Vector3.Dot(Vector3.up, ownerVehicle.Transform.up) < 0.25f))) {
			Respawn(waypoint);
		}
		
		// If oldWaypoint is different from the current waypoint, reset chrono
		if(oldWaypoint != waypoint) {
			waypointTime = 0;
		}
		
		lastPosition = ownerVehicle.Transform.position;
		oldWaypoint = waypoint;
	}

	public void OnGUI ()
	{
	}
	
	#endregion
	
	public void Respawn(PathFinder.Waypoint currentWaypoint) {
		// Spreads respawns over six slots: ±2 units sideways by index parity, and -7, 0 or +7
		// units along the path by index/2. SpawnPosition 3 gives index 5, so 2 units right and 7
		// ahead.
		int index = (ownerVehicle.SpawnPosition + 2) % 6;
		Vector3 pos = currentWaypoint.position + currentWaypoint.right * ((index % 2) * 2 - 1) * 2 + 
							currentWaypoint.forward * ((index / 2) - 1) * 7;
		ownerVehicle.Transform.position = pos;
		ownerVehicle.Transform.forward = currentWaypoint.forward;
		
		if(!ownerVehicle.Rigidbody.isKinematic) {
			ownerVehicle.Rigidbody.velocity = Vector3.zero;
		}
		
		waypointTime = 0;
		
		// Notify listener of position restored event
		OnPositionRestored();
	}
		
	protected virtual void OnPositionRestored() {
		
	}
}
