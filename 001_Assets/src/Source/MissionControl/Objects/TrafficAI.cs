using UnityEngine;

public class TrafficAI : MonoBehaviour
{
    #region Fields

    public Transform leftFront, rightFront, leftBack, rightBack;
    public WheelCollider leftFrontCollider, rightFrontCollider, leftBackCollider, rightBackCollider;

    private Rigidbody rBody;
    private float speed;
    private bool aggressive;
    private float steeringAngle;
    private int currentWaypoint;
    private int vehicleLayer;
    private int smoothCollisionLayer;
    private CapsuleCollider smoothCollisions;
    private bool dying = false;
    private bool grounded = true;
    private float frozenTime = 0;

    #endregion


    #region Unity Methods

    void Awake()
    {
        vehicleLayer = LayerMask.NameToLayer ("Vehicles");
        smoothCollisionLayer = LayerMask.NameToLayer ("SmoothCollision");

        smoothCollisions = GetComponentInChildren<CapsuleCollider>();

        rBody = rigidbody;

        // Randomise vehicle's initial behaviour
        aggressive = UnityEngine.Random.value < 0.01f;
        // Ordinary vehicles get 40–80 km/h. The 1% aggressive ones get 80–120 km/h.
        speed = (aggressive ? 40 : 0) + 40 + UnityEngine.Random.value * 40; // km/h
        speed /= Constants.MS_TO_KMS; // m/s

        steeringAngle = 0f;

        if (leftFront == null)
        {
            leftFront = transform.Find("Wheels/BrakeDisc_LeftFront");  
        }
        if (rightFront == null)
        {
            rightFront = transform.Find("Wheels/BrakeDisc_RightFront");
        }
        if (leftBack == null)
        {
            leftBack = transform.Find("Wheels/BrakeDisc_LeftBack");
        }
        if (rightBack == null)
        {
            rightBack = transform.Find("Wheels/BrakeDisc_RightBack");
        }

        if (leftFrontCollider == null)
        {
            // If the child path is missing, Find returns null and GetComponent throws.
            leftFrontCollider = transform.Find("WheelColliders/LeftFront").GetComponent<WheelCollider>();
        }
        if (rightFrontCollider == null)
        {
            rightFrontCollider = transform.Find("WheelColliders/RightFront").GetComponent<WheelCollider>();
        }
        if (leftBackCollider == null)
        {
            leftBackCollider = transform.Find("WheelColliders/LeftBack").GetComponent<WheelCollider>();
        }
        if (rightBackCollider == null)
        {
            rightBackCollider = transform.Find("WheelColliders/RightBack").GetComponent<WheelCollider>();
        }


        // Calculate wheel base
        wheelBase = (leftFront.position - leftBack.position).magnitude;
    }

    void FixedUpdate()
    {
        // Nothing drives until CurrentRoute has been assigned.
        if (dying || currentRoute == null)
            return;

        // This steers toward the current waypoint from the car's position, not along the route
        // segment.
        var forw = currentRoute.Forward(transform.position, currentWaypoint);
        var fwd = transform.forward;

        // Remove vertical component of vectors for calculations which don't need it
        forw.y = fwd.y = 0f;

        // Angle between vehicle's forward direction and direction to the next waypoint
        // Signed so that the value represents where to turn
        var newSteeringAngle = Vector3.Angle(fwd, forw) * Mathf.Sign(Vector3.Dot(forw, transform.right));

        // The vehicle will go faster in the direction it's already facing (rotation limited by the steering speed)
        // Speed advantage is diminished during big direction changes though
        var angleDiff = newSteeringAngle - steeringAngle;
        // angleScale runs from 0 to 1 and saturates at 30° of pending turn. A 15° difference gives
        // 0.5.
        var angleScale = (Mathf.Clamp(Mathf.Abs(angleDiff), 0f, 30f) / 30f);

        // Interpolate the actual direction over time
        steeringAngle = Mathf.Lerp(steeringAngle, newSteeringAngle, Time.deltaTime * 4);

        // Only go forward if the wheels are properly on ground
        grounded = leftBackCollider.isGrounded || rightBackCollider.isGrounded;

        // Push forward
        if (rBody.velocity.sqrMagnitude < speed * speed && grounded)
        {
            // Force times mass gives an acceleration of 2 * (1.1 - angleScale), between 0.2 and
            // 2.2 m/s², whatever the mass.
            rBody.AddForce(transform.forward * rBody.mass * 2 * (1.1f - angleScale));
        }
    }

    void Update()
    {
        if (dying || currentRoute == null)
            return;

        Drive();
        RotateWheels();

        // frozenTime only resets when the waypoint index advances.
        var newWaypoint = CurrentRoute.UpdateWaypoint(transform.position, currentWaypoint);
        if (newWaypoint != currentWaypoint)
        {
            currentWaypoint = newWaypoint;
            frozenTime = 0;
        }
        else
        {
            frozenTime += Time.deltaTime;
            // Removal needs more than 3 s without progress and a speed below 1 m/s.
            if (frozenTime > 3)
            {
                // Frozen - remove from the world
                if (rBody.velocity.sqrMagnitude < 1)
                    Die(4.0f);
            }
        }

        // Now check if we're at the end of the route
        if (currentWaypoint == CurrentRoute.Waypoints.Length - 1)
        {
            // Select next route
            var routes = currentRoute.GetNextRoutes();

            // Null means the router is nearer this route's start. Empty means no other two-way
            // route exists.
            if (routes == null || routes.Length == 0)
            {
                // Reached the end of this router's set of routes, look for another router with a new set
                var nearest = TrafficController.Instance.GetNearestRouter(transform, currentRoute.Parent);

                // If we didn't find anywhere for this vehicle to go, remove it from the world
                if (nearest == null)
                {
                    // The vehicle is unregistered before it is destroyed, and one replacement is
                    // spawned to keep the count.
                    TrafficController.Instance.Remove(this);
                    Destroy(gameObject);
                    TrafficController.Instance.Spawn(1);
                    return;
                }

                // Use the nearest route on the nearest router to us
                routes = new Route[] { nearest.GetRoute(transform.position) };
            }

            // Pick a random one from the number returned or the new nearest route
            var newRoute = routes[UnityEngine.Random.Range(0, routes.Length)];

            // Point toward that route
            CurrentRoute = newRoute;
        }

        // Work out whether we're angularly stable - if not, we have hit a bump and need to be removed from the game
        if (!grounded && Vector3.Dot(transform.up, Vector3.up) <= 0)
        {
            // This fires once the car is tilted 90° or more and neither rear wheel is grounded.
            Die(7.0f);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // If this vehicle is currently dying, ignore it as it could lead to a spawn overlap issue
        if (dying)
            return;

        // If we've hit another car, we might need to take action
        if (collision.gameObject.layer == vehicleLayer)
        {
            // The dying check above stops Die running twice, which would spawn two replacements.
            Die(7.0f);
        }
    }

    /// <summary>
    /// Very high sideways friction makes the car roll. The dying flag stops Update, FixedUpdate and
    /// further collisions from acting on it.
    /// </summary>
    void Die(float dieDelay = 7.0f)
    {
        // Roll
        var ws = leftBackCollider.sidewaysFriction;
        ws.extremumValue = 20000;
        ws.asymptoteValue = 10000;
        leftBackCollider.sidewaysFriction = ws;
        leftFrontCollider.sidewaysFriction = ws;
        rightBackCollider.sidewaysFriction = ws;
        rightFrontCollider.sidewaysFriction = ws;

        // Remove the car from the traffic controller
        TrafficController.Instance.Remove(this);
        TrafficController.Instance.Spawn(1);

        // Replace collision mesh with a roadkill one
        smoothCollisions.gameObject.layer = smoothCollisionLayer;

        // Remove vehicle from the world in (default) 7 seconds
        Destroy (gameObject, dieDelay);
        dying = true;
    }

    #endregion


    #region Driving Methods

    private float wheelBase;

    void Drive()
    {
        // Move Wheels
        if (Mathf.Abs (steeringAngle) < 0.1f)
        {
            // Below 0.1° nothing turns, which also avoids dividing by a tangent near zero.
            return;
        }

        // Calculate car's instantaneous steering radius
        float tanA = Mathf.Tan (steeringAngle * Mathf.Deg2Rad);
        // Turn radius equals wheelBase / tan(angle). A wheelbase of 2.5 at 45° gives a radius of
        // 2.5.
        float r = wheelBase / tanA;

        // Rotation needs to guarantee that the car stays on target
        float rot = rBody.velocity.magnitude * Mathf.Rad2Deg / r;

        // The angular speed is v / r in degrees per second. 10 m/s on a 2.5 radius gives about
        // 229°/s.
        float rotStep = rot * Time.deltaTime;

        // Rotate car's heading based on the steering and interpolation
        transform.Rotate (0, rotStep, 0);

        // Rotate the car's velocity itself (no longer steering it) so that it turns properly
        var newVelocity = transform.InverseTransformDirection (Quaternion.Euler (0, rotStep, 0) * rBody.velocity);

        // When steering, the car tends to drift a bit so we set the x velocity component
        // to zero to stop that and make the vehicle a bit more convincing
        newVelocity.x = 0;
        // Zeroing local x removes sideways slip, so velocity follows the new heading.
        rBody.velocity = transform.TransformDirection(newVelocity);
    }

    void RotateWheels()
    {
        // Move wheels at appropriate speeds        ( 360 / 60 ) = 6
        // Wheels are spun by the rBody velocity directly; steering is done by rotating the transform()
        leftFront.Rotate (leftFrontCollider.rpm * 6 * Time.deltaTime, 0, 0, Space.Self);
        rightFront.Rotate (rightFrontCollider.rpm * 6 * Time.deltaTime, 0, 0, Space.Self);
        leftBack.Rotate (leftBackCollider.rpm * 6 * Time.deltaTime, 0, 0, Space.Self);
        rightBack.Rotate (rightBackCollider.rpm * 6 * Time.deltaTime, 0, 0, Space.Self);
    }

    #endregion

    #region Utility Methods

    void OnDrawGizmos()
    {
        if (currentRoute == null)
            return;

        Gizmos.color = Color.red;
        // currentWaypoint indexes the vehicle's own copied route.
        var wp = CurrentRoute.Waypoints[currentWaypoint];
        Gizmos.DrawLine(transform.position, wp);
        Gizmos.DrawSphere(wp, 0.4f);

        Gizmos.color = Color.green;
        foreach (var w in currentRoute.Waypoints)
            Gizmos.DrawSphere(w, 0.2f);
    }

    #endregion


    #region Route Methods

    Route currentRoute;
    /// <summary>
    /// Assigning copies the route, so Orientate's reversal and lane offsets do not change the
    /// Router's shared route. Assigning null throws in the copy constructor. Each assignment
    /// restarts at waypoint 0.
    /// </summary>
    public Route CurrentRoute
    {
        get
        {
            return currentRoute;
        }
        set
        {
            // Copy them so we can have our own waypoints etc.
            currentRoute = new Route(value);

            // Pick Left or Right lane
            currentRoute.Orientate(transform);

            // Point to start of route
            currentWaypoint = 0;
        }
    }

    #endregion
}
