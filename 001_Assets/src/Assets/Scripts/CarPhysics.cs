/*
 * An arcade car model built on WheelColliders. Start copies the shared wheel settings into each
 * collider, averages the wheel radius, collects the drive wheels and records the front and rear
 * wheel centres. Each physics step then damps sideways sliding, computes a signed speed, sets
 * friction, shifts gears automatically against the gear table, pushes through the drive wheels,
 * turns the body directly for steering, adds downforce and sets the tail lights. Input components
 * such as CarInputsAI write into inputs and speedNormalization, and this class reads them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CarPhysics : MonoBehaviour
{

	/// <summary>
	/// Scales each gear's top speed difference when the drive strength is worked out.
	/// </summary>
	private readonly float KPH_TO_MPH = 0.6213712f;

	/// <summary>
	/// Set by the input components. gear is also changed here by the automatic shifting.
	/// </summary>
	[Serializable]
	public class Inputs
	{
		public float throttle;
		public float steerAngle;
		public bool handBrake;
		public int gear;
	}

	[Serializable]
	public class WheelFriction{
		public float extremumSlip = 0.2f;
		public float extremumValue = 0.85f;
		public float asymptoteSlip = 1.0f;
		public float asymptoteValue = 0.7f;
		public float stiffness = 1f;
	}

	[Serializable]
	public class WheelSettings{
		public WheelFriction forwardFriction;
		public WheelFriction sidewaysFriction;
		public float mass = 15;
		public float suspensionDistance = 0.1f;
		public float suspensionSpring = 6789f;
		public float suspensionDamper = 50f;
	}

	/// <summary>
	/// topSpeed is compared directly with Speed. time is treated as cumulative, so a gear's time
	/// span is its time minus the previous gear's.
	/// </summary>
	[Serializable]
	public class GearInfo
	{
		public float topSpeed;
		public float time;
	}

	public Inputs inputs;
	public WheelSettings wheelSettings;

	public Wheel[] frontWheels;
	public Wheel[] rearWheels;

	public Transform centerOfMass;
	
	/// <summary>
	/// The product of speedNormalization and speedFactor scales both the drive strength and the
	/// speeds at which gears shift.
	/// </summary>
	public float speedNormalization = 1f;
	public float speedFactor = 1f;
	public float timeFactor = 1f;
	public float turnFactor = 1f;

	public float aerodinamic = 1f;
	public float brakeDeceleration = 16.666f;
	/// <summary>
	/// Share of sideways velocity kept each physics step, so 0.99 removes 1% per step.
	/// </summary>
	public float stability = 0.99f;
	/// <summary>
	/// FixedUpdate indexes this table with inputs.gear, so it needs at least the entry for the gear
	/// in use.
	/// </summary>
	public GearInfo[] gears = new GearInfo[0];

	public AnimationCurve maxSteerAngle;
	public ParticleSystem[] tailpipe;
	public GameObject tailLights;

	private Vector3 frontCenterPoint = Vector3.zero;
	private Vector3 rearCenterPoint = Vector3.zero;

	private List<Wheel> driveWheels = new List<Wheel>();
	private float speed;
	private float wheelRadius;
	private FollowWaypoints followWaypoints;
	/// <summary>
	/// Lets the tailpipe fire only once for each new gear.
	/// </summary>
	private int lastGear = -1;

	public float Speed {
		get {
			return speed;
		}
	}

	private void OnDrawGizmos() {
		Gizmos.color = Color.green;
		Vector3 velocity = transform.root.rigidbody.velocity;
		Gizmos.DrawLine(transform.position, transform.position + velocity);
	}

	// Use this for initialization
	private void Start()
	{
		followWaypoints = GetComponent<FollowWaypoints>();
		if(centerOfMass != null){
			rigidbody.centerOfMass = centerOfMass.localPosition;
		}

		// The average radius over all wheels. It stays 0 when there are no wheels.
		wheelRadius = 0f;
		List<Wheel> wheels = new List<Wheel>();
		wheels.AddRange(frontWheels);
		wheels.AddRange(rearWheels);

		foreach(Wheel wheel in wheels){
			wheelRadius += wheel.Radius;
			WheelCollider wheelCollider = wheel.wheelCollider;
			if(wheelCollider != null){
				wheelCollider.mass = wheelSettings.mass;
				wheelCollider.suspensionDistance = wheelSettings.suspensionDistance;

				// JointSpring and WheelFrictionCurve are structs, so each is read, edited and
				// assigned back.
				JointSpring suspensionSpring = wheelCollider.suspensionSpring;
				suspensionSpring.spring = wheelSettings.suspensionSpring;
				suspensionSpring.damper = wheelSettings.suspensionDamper;
				wheelCollider.suspensionSpring = suspensionSpring;

				WheelFrictionCurve forwardFriction = wheelCollider.forwardFriction;
				forwardFriction.extremumSlip = wheelSettings.forwardFriction.extremumSlip;
				forwardFriction.extremumValue = wheelSettings.forwardFriction.extremumValue;
				forwardFriction.asymptoteSlip = wheelSettings.forwardFriction.asymptoteSlip;
				forwardFriction.asymptoteValue = wheelSettings.forwardFriction.asymptoteValue;
				forwardFriction.stiffness = wheelSettings.forwardFriction.stiffness;
				wheelCollider.forwardFriction = forwardFriction;

				WheelFrictionCurve sidewaysFriction = wheelCollider.sidewaysFriction;
				sidewaysFriction.extremumSlip = wheelSettings.sidewaysFriction.extremumSlip;
				sidewaysFriction.extremumValue = wheelSettings.sidewaysFriction.extremumValue;
				sidewaysFriction.asymptoteSlip = wheelSettings.sidewaysFriction.asymptoteSlip;
				sidewaysFriction.asymptoteValue = wheelSettings.sidewaysFriction.asymptoteValue;
				sidewaysFriction.stiffness = wheelSettings.sidewaysFriction.stiffness;
				wheelCollider.sidewaysFriction = sidewaysFriction;
			}

			if(wheel.driveWheel){
				driveWheels.Add(wheel);
			}
		}

		if(wheels.Count > 0){
			wheelRadius /= wheels.Count;
		}

		if(frontWheels.Length > 0){
			foreach(Wheel frontWheel in frontWheels){
				frontCenterPoint += frontWheel.transform.position;
			}
			frontCenterPoint /= frontWheels.Length;
			// Stored as an offset from the car's position at Start. A handbrake turn uses it as
			// the pivot.
			frontCenterPoint -= transform.position;
		}

		if(rearWheels.Length > 0){
			foreach(Wheel rearWheel in rearWheels){
				rearCenterPoint += rearWheel.transform.position;
			}
			rearCenterPoint /= rearWheels.Length;
			rearCenterPoint -= transform.position;
		}
	}

	private void FixedUpdate()
	{
		if(rigidbody == null || rigidbody.isKinematic){
			return;
		}

		Vector3 speedVector = rigidbody.velocity;
		Vector3 localVelocity = transform.InverseTransformDirection(speedVector);
		// Damps the sideways part of the velocity before the velocity is used.
		localVelocity.x *= stability;
		rigidbody.velocity = transform.TransformDirection(localVelocity);

		// Negative while the car moves backward relative to its facing.
		speed = Mathf.Sign(localVelocity.z) * speedVector.magnitude * Constants.MS_TO_KMS;

		AdjustFriction(speedVector, speed);

		// Pressing throttle while in gear 0 or below selects first gear.
		if (inputs.throttle > 0f && inputs.gear <= 0)
		{
			inputs.gear = 1;
		}

		GearInfo selectedGear = gears[inputs.gear];
		// An all-zero previous gear for gears 0 and 1, so first gear is measured from a
		// standstill.
		GearInfo previousGear = new GearInfo();
		if (inputs.gear > 1)
		{
			previousGear = gears[inputs.gear - 1];
		}

		float driveForce = 0f;

		float finalSpeedNormalization = speedNormalization * speedFactor;

		if (inputs.throttle > 0f || inputs.gear == 0)
		{
			// Gear 2 with tops 120/60 and times 6/3 gives 60 × 0.6213712 ≈ 37.28 over 3, so drive
			// ≈ 12.43 at full throttle with factors of 1. The force is mass × 12.43.
			float finalTopSpeed = Mathf.Abs((selectedGear.topSpeed - previousGear.topSpeed) * KPH_TO_MPH);
			float finalTime = selectedGear.time - previousGear.time;
			float drive = (finalTopSpeed * inputs.throttle * finalSpeedNormalization) / (finalTime * timeFactor);
			driveForce = rigidbody.mass * drive;
		}
		else if (inputs.throttle < 0f)
		{
			// Braking force grows with speed normalization. ApplyDriveForce scales it by
			// |throttle|.
			driveForce = rigidbody.mass * brakeDeceleration * finalSpeedNormalization;
		}

		if (inputs.gear > 0)
		{
			// With tops 60/120 in gear 2, a speed of 50 shifts down to 1 and still applies this
			// step's force. A speed of 130 shifts up to gear 3 if it exists and applies no force
			// that step.
			if (speed < selectedGear.topSpeed * finalSpeedNormalization)
			{
				if (speed < previousGear.topSpeed * finalSpeedNormalization)
				{
					FireTailpipeParticles();
					inputs.gear--;
				}
				ApplyDriveForce(driveForce);
			}
			else if (inputs.gear < gears.Length - 1)
			{
				inputs.gear++;
			}
		}
		else if (speed > selectedGear.topSpeed)
		{
			ApplyDriveForce(driveForce);
		}

		ApplySteer();

		// Downforce grows with mass and |speed|.
		rigidbody.AddForce(-transform.up * rigidbody.mass * Mathf.Abs(speed) * aerodinamic);

		ApplyTailLights();
	}

	private void ApplyDriveForce(float driveForce){
		// The force is split evenly across the drive wheels and scaled by |throttle|.
		float driveForcePerWheel = driveForce * Mathf.Abs(inputs.throttle) / driveWheels.Count;
		foreach(Wheel wheel in driveWheels){
			wheel.ApplyDriveForce(driveForcePerWheel);
		}
	}

	private void AdjustFriction(Vector3 speedVector, float speed){
		bool allGrounded = true;
		foreach(Wheel wheel in driveWheels){
			allGrounded = allGrounded && wheel.IsGrounded;
		}

		// Angular drag follows the sideways slide speed while every drive wheel is grounded, and
		// is 25 otherwise.
		rigidbody.angularDrag = Mathf.Abs(allGrounded ? transform.InverseTransformDirection(speedVector).x : 25);
		
		// The angle is folded into 0–90 so reversing counts like driving forward. Stiffness = (100
		// - angle) / 90, so 0° gives about 1.11 and 90° gives about 0.11.
		float angle = Vector3.Angle(transform.forward, speedVector);
		if(angle > 90){
			angle = 180 - angle;
		}
		float sidewaysFriction = (100 - angle) / 90f;
		// With no throttle below 10, horizontal velocity is cut by 10% per step. Below 0.5 it is
		// zeroed, and only vertical motion is kept.
		if (inputs.throttle == 0 && Mathf.Abs(speed) < 10)
		{
			rigidbody.velocity = Vector3.Scale(rigidbody.velocity, Mathf.Abs(speed) < 0.5 ? new Vector3(0, 1, 0) : new Vector3(0.9f, 1, 0.9f));
		}

		foreach(Wheel wheel in frontWheels){
			WheelFrictionCurve wfc = wheel.wheelCollider.sidewaysFriction;
			wfc.stiffness = sidewaysFriction;
			wheel.wheelCollider.sidewaysFriction = wfc;
		}

		foreach(Wheel wheel in rearWheels){
			WheelFrictionCurve wfc = wheel.wheelCollider.sidewaysFriction;
			wfc.stiffness = sidewaysFriction;
			wheel.wheelCollider.sidewaysFriction = wfc;
		}
	}

	private void ApplySteer(){
		if(inputs.steerAngle == 0 || !AnyWheelGrounded()){
			return;
		}

		// The curve maps |speed| to the largest steering angle in degrees.
		float finalSteerAngle = maxSteerAngle.Evaluate(Mathf.Abs(speed));
		float steerAngle = inputs.steerAngle * finalSteerAngle;

		if(followWaypoints != null){
			float directionAngle = Mathf.Clamp(Mathf.Sign(transform.InverseTransformDirection(followWaypoints.Direction).x) * Vector3.Angle(followWaypoints.Direction, transform.forward), -finalSteerAngle, finalSteerAngle);
			// Steering against the waypoint direction is trimmed to 95%.
			steerAngle *= Mathf.Sign(steerAngle) == Mathf.Sign(directionAngle) ? 1f : 0.95f;
		}

		// tan(90 - a) is cot a, so the turn rate is |speed| × tan a / turnFactor in degrees per
		// second. 10° at speed 100 gives ≈ 17.63, or ≈ 0.35° in a 0.02 s step.
		float tan = Mathf.Tan((90 - steerAngle) * Mathf.Deg2Rad) * turnFactor;
		float r = Mathf.Abs(speed) / tan;
		float steerAmount = Mathf.Sign(speed) * r * (inputs.handBrake ? 2 : 1) * Time.deltaTime;
		// In reverse the turn is limited to 1° per step.
		if(Mathf.Sign(speed) < 0){
			steerAmount = Mathf.Clamp(steerAmount, -1f, 1f);
		}
		// The handbrake doubles the turn and pivots it around the front wheel centre.
		transform.RotateAround((inputs.handBrake ? frontCenterPoint + transform.position : transform.position), transform.up, steerAmount);

		foreach(Wheel wheel in frontWheels){
			// The visual front-wheel angle is limited to ±45°.
			wheel.SteerAngle = Mathf.Clamp(steerAngle, -45f, 45f);
		}
	}

	private bool AnyDriveWheelGrounded(){
		foreach(Wheel wheel in driveWheels){
			if(wheel.IsGrounded){
				return true;
			}
		}
		return false;
	}

	private bool AnyWheelGrounded(){
		foreach(Wheel wheel in frontWheels){
			if(wheel.IsGrounded){
				return true;
			}
		}
		foreach(Wheel wheel in rearWheels){
			if(wheel.IsGrounded){
				return true;
			}
		}
		return false;
	}

	private void FireTailpipeParticles(){
		// tailpipe plays once per gear it shifts down into.
		if(tailpipe != null && lastGear != inputs.gear){
			lastGear = inputs.gear;
			foreach(ParticleSystem exhaust in tailpipe){
				exhaust.Play();
			}
		}
	}

	private void ApplyTailLights(){
		if(tailLights != null){
			// Mathf.Sign(0) is 1, so only negative throttle brightens the lights.
			float intensity = Mathf.Sign(inputs.throttle) < 0 ? 1f : 0.098f;
			tailLights.renderer.material.SetColor("_TintColor", new Color(intensity, intensity, intensity, 1f));
		}
	}
}
