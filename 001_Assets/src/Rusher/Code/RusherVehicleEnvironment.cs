/*
 * Applies per-physics-step corrections to the owner vehicle's rigidbody: angular drag and spin
 * limits, air resistance while over the engine's MaxSpeed or coasting, extra gravity in the air,
 * and sideways grip damping. Initialize subscribes to collision and dead events on the EventBus
 * and fetches the engine part by RusherVehicleEngine.NAME. FixedUpdate reads the engine's
 * MaxSpeed, Throttle and Handbrake on every step, so the engine must already be on the vehicle
 * when Initialize runs. The two event handlers set the enabled flag that gates all of FixedUpdate.
 */
using UnityEngine;

/// <summary>
/// Implementación de interacción con el ambiente del vehículo.
/// </summary>
public class RusherVehicleEnvironment : IRusherVehicleEnvironment
{
	/// <summary>
	/// Nombre del componente en un vehículo
	/// </summary>
	public static readonly string NAME = "Environment";

	/// <summary>
	/// El propietario de estrategia comportamiento(IRusherVehiclePart) que implementa la lógica del manejo del vehículo físico.
	/// </summary>
	private IRusherVehicle ownerVehicle;

    /// <summary>
    /// Multiplier on 9.81 m/s² of extra downward acceleration, applied only while at least one
    /// wheel is off the ground; zero or negative turns it off.
    /// </summary>
    private float extraGravity;
	private Vector3 landingAngles;
	private Quaternion landingRotation, originalRotation;
	private IRusherVehicleEngine engine;
    
	//**********************************************************
	private float drag;

    private float airResistance = 1;

    /// <summary>
    /// Cleared for good by a dead event and toggled by collisions; while false, FixedUpdate does
    /// nothing.
    /// </summary>
    private bool enabled = true;
	#region IRusherVehicleEnvironment Members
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

    public float ExtraGravity
    {
        get
        {
            return extraGravity;
        }
        set
        {
            extraGravity = value;
        }
    }

    public float AirResistance
    {
        get
        {
            return airResistance;
        }
        set
        {
            airResistance = value;
        }
    }

	public Vector3 LandingAngles
	{
		get
		{
			return landingAngles;
		}

		set
		{
			landingAngles = value;
		}
	}

	public void Initialize()
	{
        EventBus.Instance.Subscribe<CollisionEvent>(ownerVehicle.Transform.gameObject, this);
        EventBus.Instance.Subscribe<DeadEvent>(this);
        this.engine = ownerVehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
	}

	public void Deinitialize()
	{
		EventBus.Instance.Unsubscribe<CollisionEvent>(this);
		EventBus.Instance.Unsubscribe<DeadEvent>(this);
	}

	public void Update()
	{
	}

	public void FixedUpdate()
	{
        if (!enabled)
        {
            return;
        }

        if (ownerVehicle.IsVisible)
        {
            #region Angular drag
            // Airborne and rising gets a heavy angular drag of 30 to damp tumbling; grounded or
            // falling keeps 0.05.
            if (ownerVehicle.AllWheelsGrounded) ownerVehicle.Rigidbody.angularDrag = 0.05f;
			else ownerVehicle.Rigidbody.angularDrag = ownerVehicle.SpeedVector.y > 0 ? 30f : 0.05f;
			#endregion

			#region Angular speed limit
			// While any wheel touches, yaw spin is zeroed and pitch rate is clamped to ±0.5 rad/s
			// every step.
			if(ownerVehicle.IsAnyWheelGrounded){
				Vector3 angularVelocity = ownerVehicle.Rigidbody.angularVelocity;
				angularVelocity.x = Mathf.Clamp(angularVelocity.x, -0.5f, 0.5f);
				angularVelocity.y = 0;
				ownerVehicle.Rigidbody.angularVelocity = angularVelocity;
			}
			#endregion

            // The tilt angle
            bool isTilt = Vector3.Dot(Vector3.up, ownerVehicle.Transform.up) < 0.25f;
			// Tilted means the vehicle's up axis is more than about 75.5° from world up (dot below
			// 0.25).
			if (!isTilt)
			{
				// Air resistance
                if (ownerVehicle.Speed > engine.MaxSpeed || engine.Throttle == 0)
				{
					Vector3 rigidbodyVelocity = this.ownerVehicle.Rigidbody.velocity;
					rigidbodyVelocity.y = 0;
                    // Opposes horizontal velocity with a coefficient of at least 100; e.g. mass
                    // 1000, speed 50, airResistance 0.25 gives 1000·50·0.25·0.01 = 125, halved
                    // when no wheel is grounded.
                    ownerVehicle.Rigidbody.AddForce(-rigidbodyVelocity * Mathf.Max(100, ownerVehicle.Speed * airResistance * ownerVehicle.Rigidbody.mass * 0.01f) * (ownerVehicle.IsAnyWheelGrounded ? 1f : 0.5f));
				}

				if(!ownerVehicle.AllWheelsGrounded && extraGravity > 0)
				{
                    ownerVehicle.Rigidbody.AddForce(-Vector3.up * ownerVehicle.Rigidbody.mass * 9.81f * extraGravity);
				}
			}
			else
			{
				// When tilted, velocity loses a deltaTime fraction each step, e.g. 2% per step at
				// 0.02 s.
				ownerVehicle.Rigidbody.velocity = ownerVehicle.Rigidbody.velocity - ownerVehicle.Rigidbody.velocity * Time.deltaTime;
			}

            if (ownerVehicle.IsAnyWheelGrounded)
			{
				if (engine.Handbrake)
				{
					drag = 0.995f;
				}
				else
				{
					// After the handbrake is released, drag falls from 0.995 by 0.4 per second
					// down to 0.
					drag = Mathf.Max(0f, drag - Time.fixedDeltaTime * 0.4f);
				}
                Vector3 localVelocity = ownerVehicle.Transform.InverseTransformDirection(ownerVehicle.Rigidbody.velocity);
                // Lateral local speed is scaled by a factor lerped from 0.999 (handbrake) or the
                // decaying drag toward 0.85 as speed nears MaxSpeed; e.g. half of max speed with
                // drag 0 gives about 0.424.
                localVelocity.x *= Mathf.Lerp(engine.Handbrake ? 0.999f : drag, 0.85f, Mathf.Clamp01(ownerVehicle.Speed / engine.MaxSpeed) - 0.001f);
                ownerVehicle.Rigidbody.velocity = ownerVehicle.Transform.TransformDirection(localVelocity);
			}
			else
			{
			}
		}
	}

	public void OnGUI()
	{
	}

	public void DrawGizmos()
	{
	}

	#endregion IRusherVehicleEnvironment Members

	#region EventHandlers
	private void OnDeadEvent(object source, DeadEvent e)
	{
        enabled = false;
	}

    private void OnCollisionEvent(object source, CollisionEvent evt)
    {
        // A collision enter disables non-human vehicles until the matching exit; human vehicles
        // stay enabled.
        enabled = !evt.Enter || ownerVehicle.IsHuman;
    }
	#endregion EventHandlers
}
