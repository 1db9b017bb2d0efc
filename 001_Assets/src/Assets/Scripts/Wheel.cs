/*
 * Wraps a WheelCollider together with its visible wheel. LateUpdate refreshes the grounded flag
 * and the last ground hit while it places and spins the mesh, and it skips this when no mesh is
 * set. CarPhysics reads IsGrounded and calls ApplyDriveForce in its physics step, so the physics
 * step sees the state from the most recent rendered frame.
 */
using UnityEngine;

public class Wheel : MonoBehaviour
{
	public Transform wheel;
	public WheelCollider wheelCollider;
	public bool driveWheel, steerWheel;

	private float steerAngle;
	private bool grounded;
	private WheelHit hit;

	public float SteerAngle {
		set {
			steerAngle = value;
		}
		get {
			return steerAngle;
		}
	}

	public float RPM {
		get {
			return wheelCollider.rpm;
		}
	}

	public bool IsGrounded {
		get {
			return grounded;
		}
		set {
			grounded = value;
		}
	}

	public float Radius {
		get {
			return wheelCollider.radius;
		}
	}

	public float MaxDriveForce {
		get {
			// Reads the last stored hit. When the wheel is airborne it gives 0 here and 1 for
			// sideways slip.
			return grounded ? hit.force : 0f;
		}
	}

	public float SidewaySlip {
		get {
			return grounded ? hit.sidewaysSlip : 1f;
		}
	}

	private void LateUpdate(){
		if(wheel != null){
			UpdateGraphics();
		}
	}

	private void FixedUpdate(){
		UpdatePhysics();
	}

	private void OnDrawGizmos() {
		if(wheelCollider != null && grounded){
			Gizmos.color = Color.red;
			Vector3 direction = transform.root.rigidbody.GetPointVelocity(hit.point);
			direction = Vector3.Project(direction, transform.right);
			Gizmos.DrawLine(transform.position, transform.position + direction);
			Gizmos.DrawSphere(hit.point, 0.1f);
			Gizmos.color = Color.cyan;
			Vector3 sphere = wheelCollider.transform.position;
			sphere.y = hit.point.y + 0.01f;
			Gizmos.DrawSphere(sphere + wheelCollider.transform.TransformDirection(wheelCollider.transform.up) * wheelCollider.radius, 0.05f);
		}
	}

	public void ApplyDriveForce(float driveForce){
		if(!grounded){
			return;
		}
		Transform car = transform.root;
		float dynamicFriction = (grounded && hit.collider.material != null) ? hit.collider.material.dynamicFriction : 1;
		// Crossing the ground normal with the car's left side gives the forward direction along
		// the surface. The force is scaled by the surface's dynamic friction (1 if no material is
		// set) and applied at the wheel.
		car.rigidbody.AddForceAtPosition(Vector3.Cross(hit.normal, -car.right).normalized * (driveForce) * dynamicFriction, transform.position);
	}

	private void UpdatePhysics(){
	}

	private void UpdateGraphics(){
		if(wheelCollider.GetGroundHit(out hit)){
			// A collider centre 0.5 above the hit with a 0.4 radius gives an offset of 0.1, so the
			// mesh drops 0.1 along the collider's up.
			float offsetDistance = Mathf.Abs(wheelCollider.transform.position.y - hit.point.y) - wheelCollider.radius;
			wheel.transform.position = wheelCollider.transform.position - wheelCollider.transform.up * offsetDistance;
			grounded = true;
		}
		else{
			wheel.transform.position = wheelCollider.transform.position;
			grounded = false;
		}

		Vector3 angle = transform.localEulerAngles;
		
		// Steering is shown by setting the local yaw of this transform.
		angle.y = steerAngle;

		transform.localEulerAngles = angle;

		// rpm × 6 converts revolutions per minute into degrees per second, since 360 / 60 = 6.
		wheel.Rotate(wheelCollider.rpm * 6 * Time.deltaTime,0,0);
	}
}
