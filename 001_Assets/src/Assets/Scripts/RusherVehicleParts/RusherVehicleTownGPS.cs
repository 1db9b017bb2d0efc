/*
 * Tracks a vehicle along one looping waypoint list, reported as path "A". While visible, it
 * advances once the next waypoint is nearer and sends a LapEvent on wrapping to the start. While
 * not visible, it simulates travel at 75% of top speed, hopping the vehicle between waypoints. On
 * becoming visible again, it respawns the vehicle through the restore-position part.
 */
using UnityEngine;

public class RusherVehicleTownGPS : IRusherVehicleGPS, IRusherVehiclePart {
	
	public static readonly string NAME = "GPS";
	
	private int currentWaypointIndex = 0;
	private float lapTime = 0;
	private IRusherVehicleRestorePosition restorePosition;
	private IRusherVehicleEngine engine;
	
	private float lowModeDistance = -1;
	private float lowModeSpeed = -1;
	
	#region IRusherVehicleGPS implementation
	
	public IRusherVehicle OwnerVehicle {
		get;
		set;
	}
	
	public PathFinder.Waypoint[] Waypoints {
		get;
		set;
	}
	
	public PathFinder.Waypoint GetCurrentWaypoint () {
		return (currentWaypointIndex >= 0 && currentWaypointIndex < Waypoints.Length) ? Waypoints[currentWaypointIndex] : null;
	}
	
	public string[] GetNextPaths() {
		return new string[0];
	}
	
	public PathFinder.Waypoint GetWaypoint(string path, int index) {
		if("A".Equals(path)) {
			return (index >= 0 && index < Waypoints.Length) ? Waypoints[index] : null;
		}
		return null;
	}
	
	public int GetLap() {
		return 0;
	}
	
	#endregion

	#region IRusherVehiclePart implementation
	
	public string Name {
		get {
			return (NAME);
		}
	}

	public void Initialize () {
		if(Waypoints == null) {
			Waypoints = new PathFinder.Waypoint[0];
		}
		
		currentWaypointIndex = 0;
		// A value of -1 keeps the lap clock stopped until the first lap completes and sets it to
		// 0.
		lapTime = -1;
		
		engine = OwnerVehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
		restorePosition = OwnerVehicle.Get<IRusherVehicleRestorePosition>(RusherVehicleRestorePosition.NAME);
		lowModeSpeed = engine.TopSpeed * 0.75f;
	}

	public void Deinitialize () {
		
	}

	public void Update () {
		// Initialize must run first, since it replaces a null Waypoints with the empty array this
		// check relies on.
		if(Waypoints.Length == 0) {
			return;
		}
		
		if(lapTime >= 0) {
			lapTime += Time.deltaTime;
		}
		
		PathFinder.Waypoint currentWaypoint = Waypoints[currentWaypointIndex];
		if(OwnerVehicle.IsVisible) {
			// On the first visible frame after simulated travel, the vehicle respawns at the
			// current waypoint and is launched forward at the simulated speed, so its motion
			// carries on.
			if(lowModeDistance >= 0) {
				lowModeDistance = -1;
				restorePosition.Respawn(currentWaypoint);
				OwnerVehicle.Rigidbody.velocity = currentWaypoint.forward * lowModeSpeed;
			}
			
			PathFinder.Waypoint nextWaypoint = currentWaypointIndex < (Waypoints.Length - 1) ? Waypoints[currentWaypointIndex + 1] :
				 Waypoints[0];
			
			Vector3 position = OwnerVehicle.Transform.position;
			Vector3 diffVectorCurrentWaypoint = currentWaypoint.position - position;
			Vector3 diffVectorNextWaypoint = nextWaypoint.position - position;
			// Squared distances keep the same order as real distances without needing a square
			// root.
			float currentWaypointDistance = diffVectorCurrentWaypoint.sqrMagnitude;
			float nextWaypointDistance = diffVectorNextWaypoint.sqrMagnitude;
			// Address next waypoint if next waypoint is closer than current waypoint to
			// the position of the player
			if(nextWaypointDistance < currentWaypointDistance) {
				currentWaypointIndex++;
				diffVectorCurrentWaypoint = diffVectorNextWaypoint;
				
				// Passing the last index completes a lap: the event carries the elapsed lapTime,
				// then timing restarts from 0.
				if(currentWaypointIndex == Waypoints.Length) {
					EventBus.Instance.Dispacth (this, new LapEvent(OwnerVehicle.Transform.gameObject, lapTime, 1));
					lapTime = 0;
					currentWaypointIndex = 0;
				}
			}
		} else {
			if(lowModeDistance < 0) {
				// The simulated distance starts from the current waypoint's distance value and
				// shrinks by lowModeSpeed per second. A top speed of 40 gives 30, so 0.6 per 0.02
				// s frame.
				lowModeDistance = currentWaypoint.distance;
			}
			
			lowModeDistance -= lowModeSpeed * Time.deltaTime;
			
			if(lowModeDistance < 0) {
				EventBus.Instance.Dispacth (this, new LapEvent(OwnerVehicle.Transform.gameObject, lapTime, 1));
				lapTime = 0;
				currentWaypointIndex = 0;
			} else {
				PathFinder.Waypoint nextWaypoint = currentWaypointIndex < (Waypoints.Length - 1) ? 
						Waypoints[currentWaypointIndex + 1] : Waypoints[0];
				// Advances once the next waypoint has a smaller distance value and the simulated
				// distance has dropped below it. The vehicle is then placed at that waypoint, or
				// at the last one when past the end.
				if(currentWaypoint.distance > nextWaypoint.distance &&
					lowModeDistance < nextWaypoint.distance) {
					currentWaypointIndex++;
					OwnerVehicle.Transform.position = (currentWaypointIndex < Waypoints.Length ?
						Waypoints[currentWaypointIndex] : Waypoints[Waypoints.Length - 1]).position;
				}
			}
		}
	}
	
	public void FixedUpdate () {
		
	}
	
	public void OnGUI () {
		
	}
	
	public void DrawGizmos () {
		
	}
	#endregion
}
