/// <summary>
/// GPS del vehículo: waypoint actual, caminos siguientes y vueltas.
/// </summary>
public interface IRusherVehicleGPS : IRusherVehiclePart
{
	PathFinder.Waypoint GetCurrentWaypoint();
	string[] GetNextPaths();
	PathFinder.Waypoint GetWaypoint(string path, int index);
	int GetLap();
}
