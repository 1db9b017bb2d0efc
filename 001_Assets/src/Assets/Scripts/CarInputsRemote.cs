/*
 * Receives throttle, steering and pose values through its OnReceive methods and writes them
 * straight into CarPhysics inputs, the transform or the rigidbody, with no smoothing. car is only
 * fetched in Start.
 */
using UnityEngine;

[RequireComponent(typeof(CarPhysics))]
public class CarInputsRemote : MonoBehaviour
{
	private CarPhysics car;

	// Use this for initialization
	private void Start()
	{
		car = GetComponent<CarPhysics>();
	}

	#region PlayMaker network inputs

	private void OnReceiveThrottle(float throttle){
		car.inputs.throttle = throttle;
	}

	private void OnReceiveSteerAngle(float steerAngle){
		car.inputs.steerAngle = steerAngle;
	}

	private void OnReceivePosition(Vector3 position){
		transform.position = position;
	}

	private void OnReceiveRotation(Quaternion rotation){
		transform.rotation = rotation;
	}

	private void OnReceiveVelocity(Vector3 velocity){
		transform.rigidbody.velocity = velocity;
	}
	#endregion
}
