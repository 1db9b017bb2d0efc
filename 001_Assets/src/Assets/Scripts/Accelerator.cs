/*
 * Trigger zone that sends an AcceleratorStartEvent to the root of any vehicle-layer collider that
 * enters it, and plays a sound only for the player.
 */
using UnityEngine;

public class Accelerator : MonoBehaviour {

	public LayerMask vehicleLayer;
	public AudioClip audioClipAccelerator;
		
	private void Awake() {
		if(collider == null) {
			gameObject.AddComponent<BoxCollider>();
			gameObject.GetComponent<BoxCollider>().isTrigger = true;
		}
	}
	
	private void OnTriggerEnter(Collider vehicle) {
		// Layer test: an object on layer 8 gives bit 256, which must also be set in vehicleLayer.
		if(((1 << vehicle.gameObject.layer) & vehicleLayer.value) > 0) {
		
			if(Constants.PLAYER_GO_NAME.Equals(vehicle.transform.root.name)) {
				AudioFXs.Instance.PlayOneShot(audioClipAccelerator);
			}
			
			// Dispatch accelerator event to the vehicle
			EventBus.Instance.Dispacth (vehicle.transform.root.gameObject, new AcceleratorStartEvent());
		}
	}
}
