/*
 * Tracks the vehicle's progress along PathFinder waypoints, counts laps and dispatches a LapEvent
 * on the EventBus for each lap. While the vehicle is visible, it advances when the next waypoint
 * is nearer than the current one and searches for the nearest waypoint when the vehicle strays too
 * far. While it is not visible, progress is simulated by spending a distance budget at a fraction
 * of the engine's TopSpeed and hopping the transform between waypoints. When the vehicle shows
 * again, it is respawned at its waypoint with a forward velocity. If PathFinder.Instance is
 * missing at Initialize, Update returns at once and the path queries return empty or null.
 */
using UnityEngine;

public class RusherVehicleGPS : IRusherVehicleGPS
{
	/// <summary>
	/// Nombre del componente en un vehículo
	/// </summary>
	public static readonly string NAME = "GPS";

	public static readonly float HALF_STREET_WIDTH = 16f;

	/// <summary>
	/// Square of HALF_STREET_WIDTH (16·16), so squared distances can be compared without square
	/// roots.
	/// </summary>
	public static readonly float SQR_HALF_STREET_WIDTH = 256;

	private PathFinder pathFinder;

	/// <summary>
	/// El propietario de estrategia comportamiento(IRusherVehiclePart) que implementa la lógica del manejo del vehículo físico.
	/// </summary>
	private IRusherVehicle ownerVehicle;
	private IRusherVehicleRestorePosition restorePosition;
	private IRusherVehicleEngine engine;

	private PathFinder.Waypoint currentWaypoint;

	//*****************************************************************
	private int lap;

    /// <summary>
    /// A negative value means the timer is stopped; StartLapTimer sets it to 0 and Update then adds
    /// deltaTime each frame.
    /// </summary>
    private float lapTime;

	private bool iAmHuman;

    /// <summary>
    /// -1 means off-screen mode is inactive; otherwise it holds the remaining simulated distance,
    /// compared with waypoint distance values.
    /// </summary>
    private float lowModeDistance = -1;
    #region IRusherVehicleGPS Members
    public IRusherVehicle OwnerVehicle
	{
		get
		{
			return ownerVehicle;
		}

		set
		{
			ownerVehicle = value;
		}
	}

	public string Name
	{
		get
		{
			return NAME;
		}
	}

	public void Initialize()
	{
		pathFinder = PathFinder.Instance;
		if (pathFinder == null)
		{
			return;
		}

		engine = ownerVehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
		currentWaypoint = pathFinder.GetStartWaypoint();
		lap = 0;
		lapTime = -1;

		iAmHuman = ownerVehicle.IsHuman;

		IRusherVehiclePilot pilot = ownerVehicle.Get<IRusherVehiclePilot>(RusherVehicleAIPilot.NAME);

		if (pilot == null)
		{
			pilot = ownerVehicle.Get<IRusherVehiclePilot>(TiltToSteerPilot.NAME);

			if (pilot == null)
			{
				pilot = ownerVehicle.Get<IRusherVehiclePilot>(TapToSteerPilot.NAME);
			}
		}
		restorePosition = ownerVehicle.Get<IRusherVehicleRestorePosition>(RusherVehicleRestorePosition.NAME);

	}

	public void Deinitialize()
	{
	}

	public void Update()
	{
		if (pathFinder == null)
		{
			return;
		}
		if (lapTime >= 0)
		{
			lapTime += Time.deltaTime;
		}

		if (ownerVehicle.IsVisible)
		{
			// When the vehicle returns on screen, it respawns at the current waypoint and moves
			// along its forward at 90% of top speed if behind the player, or 75% otherwise.
			if(lowModeDistance >= 0){
                lowModeDistance = -1;
                restorePosition.Respawn(currentWaypoint);
                var relativeFactor = RaceInfo.Instance.IsBehindPlayer(ownerVehicle) ? 0.9f : 0.75f;
				ownerVehicle.Rigidbody.velocity = (currentWaypoint.forward * engine.TopSpeed * relativeFactor);
			}

			var nextWaypoint = GetNextWaypoint();
			Vector3 p1 = this.ownerVehicle.Transform.position;
			Vector3 d1 = currentWaypoint.position - p1;

			Vector3 d2 = nextWaypoint.position - p1;
			float sd1 = d1.sqrMagnitude;
			float sd2 = d2.sqrMagnitude;

			// The current waypoint advances when the next one is nearer by squared distance.
			if (sd2 < sd1)
			{
				var currentWaypoint = this.currentWaypoint;
				this.currentWaypoint = nextWaypoint;
				d1 = d2;

				// A lap counts when the waypoint left behind precedes the start waypoint and the
				// one reached is the start or after it.
				if (pathFinder.isPrevious(currentWaypoint, pathFinder.GetStartWaypoint()) && pathFinder.isNextOrEqual(nextWaypoint, pathFinder.GetStartWaypoint()))
				{
					lap++;
					EventBus.Instance.Dispacth(this, new LapEvent(ownerVehicle.Transform.gameObject, lapTime, lap));
					lapTime = 0;
				}
			}
			// InverseTransformDirection only rotates, so this equals d1's squared length. The
			// limit is the larger of (streetWidth/2)² and 256; e.g. width 40 gives 400, so a
			// search starts beyond 20 units.
			float distance = ownerVehicle.Transform.InverseTransformDirection(d1).sqrMagnitude;
			if (distance > Mathf.Max(currentWaypoint.streetWidth * currentWaypoint.streetWidth * 0.25f, SQR_HALF_STREET_WIDTH))
			{
				Recalculate();
			}
		}
		else
		{
            
            if (lowModeDistance < 0)
            {
                // Off-screen mode starts its budget from the current waypoint's distance value.
                lowModeDistance = currentWaypoint.distance;
            }
            var d = engine.TopSpeed * (RaceInfo.Instance.IsBehindPlayer(ownerVehicle) ? 0.9f : 0.75f);
            lowModeDistance -= d * Time.deltaTime;
            // When the budget runs out, the vehicle wraps to the start waypoint with a fresh
            // budget and a lap is counted.
            if (lowModeDistance < 0)
            {
                currentWaypoint = pathFinder.GetStartWaypoint();
                lowModeDistance = currentWaypoint.distance;
                lap++;
                EventBus.Instance.Dispacth(this, new LapEvent(ownerVehicle.Transform.gameObject, lapTime, lap));
                lapTime = 0;
            }
            else
            {
                var nextWaypoint = GetNextWaypoint();
                // The vehicle is moved only when the next waypoint's distance value is lower than
                // the current one's and the budget has dropped below it.
                if (currentWaypoint.distance > nextWaypoint.distance && lowModeDistance < nextWaypoint.distance)
                {
                    currentWaypoint = nextWaypoint;
                    this.ownerVehicle.Transform.position = currentWaypoint.position;
                }
            }
		}
	}

	public void FixedUpdate()
	{
	}

	public void OnGUI()
	{
	}

	public void DrawGizmos()
	{
	    Gizmos.color = Color.green;
	    if (ownerVehicle.IsVisible)
	    {
	        if (this.currentWaypoint != null)
	        {
	            Gizmos.DrawWireSphere(this.currentWaypoint.position, 0.4f);
	        }
	    }
	    else if (this.currentWaypoint != null)
	    {
	        Gizmos.DrawSphere(this.currentWaypoint.position, 2f);
	    }
	}

	#endregion

	public PathFinder.Waypoint GetCurrentWaypoint()
	{
		return currentWaypoint;
	}

	public string[] GetNextPaths()
	{
		if (pathFinder == null)
		{
			return new string[0];
		}
		return pathFinder.GetNextPaths(currentWaypoint.path);
	}

	public PathFinder.Waypoint GetWaypoint(string path, int index)
	{
		if (pathFinder == null)
		{
			return null;
		}
		return pathFinder.GetWaypoint(path, index);
	}

	public int GetLap()
	{
		return lap;
	}

    public void StartLapTimer()
	{
		lapTime = 0;
	}

	#region Private members

	private PathFinder.Waypoint GetNextWaypoint()
	{

		if (pathFinder == null)
		{
			return null;
		}

		// With endCount above zero, the next index on the same path is used; otherwise index 0 of
		// the path's default next path.
		return currentWaypoint.endCount > 0 ? 
				pathFinder.GetWaypoint(currentWaypoint.path, currentWaypoint.index + 1) :
				pathFinder.GetWaypoint(pathFinder.GetDefaultPath(currentWaypoint.path), 0);
	}

	private void Recalculate()
	{
		var nextPaths = new string[0];

		var start = 0;

		// At a path end (endCount 0), the following paths are scanned from index 0; otherwise the
		// paths following the first back path are scanned, starting at the current index.
		if (currentWaypoint.endCount == 0)
		{
			nextPaths = pathFinder.GetNextPaths(currentWaypoint.path);
		}
		else
		{
			var previoustPath = pathFinder.GetBackPaths(currentWaypoint.path);

			nextPaths = pathFinder.GetNextPaths(previoustPath[0]);
			start = currentWaypoint.index;
		}

		PathFinder.Waypoint nearestWaypoint = null;

		float nearestDistance = float.PositiveInfinity;

		for (int i = 0; i < nextPaths.Length; i++)
		{
			float currentDistance = float.PositiveInfinity;
			string currentPath = nextPaths[i];

			for (int j = start, max = pathFinder.GetPathLength(currentPath); j < max; j++)
			{
				var currentWaypoint = pathFinder.GetWaypoint(currentPath, j);
				float sqrMagnitude = (currentWaypoint.position - ownerVehicle.Transform.position).sqrMagnitude;

				// Each path is walked only until distance starts growing again, so the first local
				// minimum per path is the candidate.
				if (sqrMagnitude > currentDistance)
				{
					break;
				}

				if (sqrMagnitude < nearestDistance)
				{
					nearestDistance = sqrMagnitude;
					nearestWaypoint = currentWaypoint;
				}
				currentDistance = sqrMagnitude;
			}
		}

		// With no candidate found, the current waypoint is kept.
		if (nearestWaypoint != null)
		{
			currentWaypoint = nearestWaypoint;
		}
	}
	#endregion Private members

	#region EventHandlers

    private void OnDeadEvent(object source, DeadEvent e)
	{
	}

	#endregion EventHandlers
}
