using UnityEngine;

/// <summary>
/// Steering part. It clamps the steer angle, poses the wheel models, and turns the vehicle by
/// rotating its transform around the "Center" child.
/// </summary>
public class RusherVehiclePSS : IRusherVehiclePart, IRusherVehiclePowerSteeringSystem {
	
	public static readonly string NAME = "PSS";
	
	/// <summary>
	/// This is a squared distance, so wheel visuals update only within 50 units of the camera.
	/// </summary>
	private static readonly float SQR_OPTIMIZATION_DISTANCE_1 = 2500;
	
	private IRusherVehicle ownerVehicle;
	private IRusherVehicleEngine engine;
	private float steerAngle = 0;
	private float maxSteerAngle = 30;
	private float turnRadius = float.PositiveInfinity;
	private Transform center = null;
	private Transform wheel = null;
	private float angle = 0;
	private bool enabled = true;
	
	#region IRusherVehiclePowerSteeringSystem implementation
	
	public IRusherVehicle OwnerVehicle {
		get {
			return ownerVehicle;
		}
		set {
			ownerVehicle = value;
		}
	}
	
	public string Name {
		get {
			return NAME;
		}
	}
	
	public float SteerAngle {
		get {
			return steerAngle;
		}
		set {
			// The value is clamped before the dead zone. With max 30, 45 becomes 30 and 4 becomes
			// 0.
			steerAngle = Mathf.Clamp (value, -maxSteerAngle, maxSteerAngle);
			
			// If steer angle is below five then reset to zero (we don't
			// believe in a steer angle of -0.2 degrees)
			if (Mathf.Abs (steerAngle) < 5) {
				steerAngle = 0;
			}
		}
	}
	
	public float MaxSteerAngle {
		get {
			return maxSteerAngle;
		}
		set {
			maxSteerAngle = value;
			// Lowering the limit re-clamps the current angle but does not apply the dead zone.
			steerAngle = Mathf.Clamp (steerAngle, -maxSteerAngle, maxSteerAngle);
		}
	}
	
	#endregion
	
	#region IRusherVehiclePart implementation	
	
	public void Initialize ()
	{
		// Collisions are taken only from this vehicle's own object. DeadEvent has no source
		// filter.
		EventBus.Instance.Subscribe<CollisionEvent> (ownerVehicle.Transform.gameObject, this);
		EventBus.Instance.Subscribe<DeadEvent> (this);
		
		engine = ownerVehicle.Get<IRusherVehicleEngine> (RusherVehicleEngine.NAME);
		// Update pivots around this transform, so the vehicle needs a child named "Center".
		center = ownerVehicle.Transform.Find ("Center");
	}

	public void Deinitialize ()
	{
		EventBus.Instance.Unsubscribe<CollisionEvent> (this);
		EventBus.Instance.Unsubscribe<DeadEvent> (this);
	}

	public void FixedUpdate ()
	{
	}
	
	public void Update ()
	{		
		if (!enabled) {
			return;
		}

		if(ownerVehicle.IsVisible) {
			// Optimization. Show steering only when close
			if(ownerVehicle.SqrCamDistance < SQR_OPTIMIZATION_DISTANCE_1) {
				if(steerAngle != 0) {
					ApplySteerAngle(ownerVehicle.FrontLeftWheel);
					ApplySteerAngle(ownerVehicle.FrontRightWheel);
				}
			
				RotateWheel(ownerVehicle.FrontLeftWheel);
				RotateWheel(ownerVehicle.FrontRightWheel);
				RotateWheel(ownerVehicle.RearLeftWheel);
				RotateWheel(ownerVehicle.RearRightWheel);
			}
			
			// Turn only when any wheel is on the ground
			if(steerAngle == 0 || !ownerVehicle.IsAnyWheelGrounded) {
				return;
			}
			
			// Turn radius from the steer angle (tan = opposite leg / adjacent leg), then the
			// angle walked on that curve this frame, applied around the vehicle center
			turnRadius = Mathf.Abs(0.5f * (Mathf.Abs(ownerVehicle.SpeedVector.z) + 1) / Mathf.Tan(steerAngle * Mathf.Deg2Rad));
			// Example: speed z 9, steer 30°: radius = 0.5*10/tan30 ≈ 8.66, alpha ≈ 1.04 rad/s ≈
			// 59.5°/s before deltaTime. The +1 keeps the radius above zero when stopped.
			float alpha = turnRadius < 0.001 ? 0 : Mathf.Abs(ownerVehicle.SpeedVector.z) / turnRadius;
			// The forward-speed sign mirrors the turn when reversing.
			angle = Mathf.Sign(ownerVehicle.SpeedVector.z) * Mathf.Sign(steerAngle) * Time.deltaTime * alpha * Mathf.Rad2Deg;

			ownerVehicle.Transform.RotateAround (center.position, ownerVehicle.FloorNormal, 
				engine.Handbrake ? 1.5f * angle : angle);
			
			// Add some steering sideways
			if(engine.Handbrake) {
				// The velocity turns by 0.55 of the frame angle, so the vehicle slides instead of
				// following its nose.
				ownerVehicle.Rigidbody.velocity = Quaternion.Euler(0, angle * 0.55f, 0) * ownerVehicle.Rigidbody.velocity;
			}
		}
	}
	
	public void OnGUI ()
	{
	}
	
	public void DrawGizmos ()
	{
	}
	#endregion
		
	/**********************
	 * PRIVATE METHODS
	 **********************/
	
	// Mapping from steer angle to front wheel model
	private void ApplySteerAngle(WheelInfo wheelInfo) {	
		Vector3 euler = wheelInfo.transform.localEulerAngles;
		// With the handbrake on, the wheel models point opposite to the steer angle.
		euler.y = (engine.Handbrake ? -1 : 1) * steerAngle;
		wheelInfo.transform.localEulerAngles = euler;
	}
	
	// Rolling wheel
	private void RotateWheel(WheelInfo wheelInfo) {
		// Rotate local X
		wheelInfo.Wheel.Rotate(360.0f * wheelInfo.collider.rpm / 60 * Time.deltaTime, 0, 0);
		
		// Set wheel transform position on the ground, between max and min suspension 
		var transform = wheelInfo.collider.transform;
		Vector3 newPosition = transform.position;
		if(wheelInfo.IsGrounded) {
			// Hit point plus radius gives the wheel centre. Projection keeps only the offset along
			// the suspension axis.
			Vector3 hitp = wheelInfo.Hit.point + wheelInfo.Hit.normal * wheelInfo.collider.radius;
			newPosition += Vector3.Project(hitp - newPosition, transform.up);
		} else {
			// An airborne wheel hangs at half the suspension travel.
			newPosition -= transform.up * wheelInfo.collider.suspensionDistance / 2.0f;
		}
		
		wheelInfo.Wheel.transform.position = newPosition;
	}
	
	
	#region EventBus callbacks
	
	private void OnDeadEvent(object source, DeadEvent e) {
		enabled = false;
	}
	
	private void OnCollisionEvent(object source, CollisionEvent evt) {
		// Touching something disables steering for non-human vehicles until the collision ends.
		enabled = !evt.Enter || ownerVehicle.IsHuman;
	}

	#endregion
}
