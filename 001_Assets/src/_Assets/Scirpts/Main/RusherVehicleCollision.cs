using UnityEngine;

/// <summary>
/// On the vehicle's root: tells the vehicle's parts and camera when it starts and stops hitting something.
/// </summary>
[RequireComponent(typeof(RusherVehicle))]
public class RusherVehicleCollision : MonoBehaviour {
	void OnCollisionEnter(Collision collision) {
		EventBus.Instance.Dispacth(gameObject, new CollisionEvent(true));
	}

	void OnCollisionExit(Collision collision) {
		EventBus.Instance.Dispacth(gameObject, new CollisionEvent(false));
	}
}
