/*
 * Drives an AI car by pointing it along a Bezier curve and writing steering and throttle into
 * CarPhysics.inputs every frame. It also scales the car's speed normalization by an oscillating
 * factor.
 */
using UnityEngine;
using RenreTo;

[RequireComponent(typeof(FollowWaypoints))]
public class CarInputsAI : MonoBehaviour
{
	public int p1, p2, p3;
	public float delta = 0.05f;
	public float brakeFactor = 5f;
	public float speedFactor = 0.9f;

	private Bezier curve;
	private CarPhysics car;
	private float speedNormalization = 1f;
	private SineInterpolator interpolator;

	// Use this for initialization
	private void Awake()
	{
		car = GetComponent<CarPhysics>();
		// The base value is kept here so that scaling in SetCarInputs does not compound from frame
		// to frame.
		speedNormalization = car.speedNormalization;
		interpolator = new SineInterpolator(0, Mathf.PI * 2f, 0.25f, 0.75f, 20f);
	}
	
	// Update is called once per frame
	private void Update()
	{
		UpdateCurve();
		SetCarInputs();

		// Set after SetCarInputs, so the inputs always use the previous frame's factor.
		speedFactor = interpolator.Interpolate();
	}

	private void OnDrawGizmos() {
	}

	private void UpdateCurve(){
	}

	private void SetCarInputs(){
		// The chord from the curve start to parameter delta gives the heading to follow.
		Vector3 direction = curve.Evaluate(delta) - curve.Evaluate(0);
		Vector3 localDir = transform.InverseTransformDirection(direction);
		float steerAngle = Vector3.Angle(transform.forward, direction);
		// 30° counts as full lock, and the sign comes from which side of the car the target lies.
		// A 15° bend to the left gives -0.5.
		car.inputs.steerAngle = Mathf.Clamp(steerAngle / 30f * Mathf.Sign(localDir.x), -1f, 1f);
		// Throttle falls linearly with the angle and reaches 0 at 90°, so 45° gives 0.5. A zero
		// result is raised to 0.2 so the car keeps creeping forward.
		car.inputs.throttle = Mathf.Clamp(1f - Mathf.Clamp01(steerAngle / 90f), 0f, 1f);
		if(car.inputs.throttle == 0f){
			car.inputs.throttle = 0.2f;
		}
		car.speedNormalization = speedNormalization * speedFactor;
	}
}
