// Puts a crashed or stuck vehicle back on the route.
public interface IRusherVehicleRestorePosition : IRusherVehiclePart {
	void Respawn(PathFinder.Waypoint currentWaypoint);
}
