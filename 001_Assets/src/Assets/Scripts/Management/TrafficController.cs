/*
 * Spawns AI traffic cars onto waypoint routes and keeps track of them. On first use it turns every
 * active scene object named "Waypoints" that has a parent into a Router. Spawn places each new car
 * at the start of a randomly chosen route and retries when the route is one-way or already
 * occupied. Each car's route is stored on its TrafficAI component; Remove and DestroyAll drop cars
 * from the tracked list. GetNearestRouter picks the closest router ahead of a given transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[InstantiableSingleton]
public class TrafficController : SingletonBehaviour<TrafficController>
{
	[SerializeField]
	private float streetWidth = 23.0f;
    /// <summary>
    /// Guards Initialize so that Awake and every Spawn call share one router set and one traffic
    /// list.
    /// </summary>
    private bool initialized;
    private List<Vehicle> vehicles;
    private List<TrafficAI> traffic;
	
    public float StreetWidth
    {
		get => streetWidth;
	    set => streetWidth = value;
    }

	public Router[] Routers { get; private set; }

    void Awake()
    {
        Initialize();
    }

	void OnDestroy()
	{
		instance = null;
		DestroyAll();
	}

    public void Spawn(int vehicleCount)
    {
        Initialize();
        for(var i = 0; i < vehicleCount; i++)
        {
            // Random.Range with integers excludes the upper bound, so this loads one of AI1 to
            // AI7.
            var prefab = Resources.Load("Vehicles/AI/AI" + Random.Range(1, 8), typeof(GameObject)) as GameObject;
            var go = Instantiate(prefab) as GameObject;
            if(Routers.Length > 0)
            {
                int count = 0;
                Router router = Routers[Random.Range(0, Routers.Length)];
                Route route = router.Routes[Random.Range(0, router.Routes.Length)];

                // A route is accepted only if it is two-way and no tracked car is already on it.
                // Each failed check rerolls both router and route. Once count reaches 10 the loop
                // ends, and the car is destroyed even if the tenth reroll would have fit.
                while (count < 10 && (!route.TwoWay || this.traffic.Where(a => a.CurrentRoute != null && a.CurrentRoute.Equals(route)).Count() > 0))
                {
                    count++;
                    router = Routers[Random.Range(0, Routers.Length)];
                    route = router.Routes[Random.Range(0, router.Routes.Length)];
                }
                if (router == null || route == null || count == 10)
                {
                    Destroy(go);
                }
                else
                {
                    var ai = go.GetComponent<TrafficAI>();
                    traffic.Add(ai);
                    ai.CurrentRoute = route;
                    Vector3 forward = route.Forward(0);
                    Vector3 right = route.Right(0);
                    // On two-way routes the car is shifted to the right of the route's first point
                    // by a quarter of the street width; with the default width of 23, that is 5.75
                    // units, half of the right half.
                    go.transform.position = route.First + right * (route.TwoWay ? SingletonBehaviour<TrafficController>.Instance.StreetWidth * 0.25f : 0.0f);
                    go.transform.rotation = Quaternion.LookRotation(forward);
                }
            }
        }
	}

	public void DestroyAll()
	{
		// Destroys each tracked car's GameObject and empties the list. Cars that Spawn destroyed
		// for lack of a route were never added.
		foreach(var aux in traffic)
			Destroy(aux.gameObject);
		traffic.Clear();
	}

    public bool Remove(TrafficAI ai)
    {
        return traffic.Remove(ai);
    }

    void LoadSkin(GameObject vehicle)
    {

    }

    public Router GetNearestRouter(Transform transform, Router currentRouter = null)
    {
        Router candidate = null;
        var distance = Mathf.Infinity;
        foreach(var router in Routers)
        {
            if (router.Equals(currentRouter))
                continue;

            // Compares squared distances, so the 90000 limit is a 300-unit radius. A router
            // qualifies only if it is within that radius, within 45 degrees of the transform's
            // forward direction, and not currentRouter. Returns null when none qualifies.
            var distanceSquared = (router.transform.position - transform.position).sqrMagnitude;
            var angle = Vector3.Angle(transform.forward, (router.transform.position - transform.position));
            if(distanceSquared < distance && distanceSquared < 90000f && angle <= 45f)
            {
                candidate = router;
                distance = distanceSquared;
            }
        }
        return candidate;
    }

    private void Initialize()
    {
        if(!initialized)
        {
            initialized = true;
            traffic = new List<TrafficAI>();
            InstallRouters();
            LoadVehicles();
        }
    }

    private void InstallRouters()
    {
        // Parentless "Waypoints" objects are skipped. Every call adds a new Router component to
        // each match, so this must run only once, which Initialize ensures.
        var gameObjects = GameObject.FindObjectsOfType<GameObject>().Where(go => "Waypoints".Equals(go.name) && go.transform.parent != null).ToArray();
        var routers = new List<Router>();
        foreach(var go in gameObjects)
        {
            routers.Add(go.AddComponent<Router>());
        }
        Routers = routers.ToArray();
    }

    private void LoadVehicles()
    {
        vehicles = new VehicleDAO().GetVehicles();
    }
}
