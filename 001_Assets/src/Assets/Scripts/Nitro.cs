/*
 * Nitro pickup trigger. When the player's vehicle enters and its Car is not already at full nitro,
 * it sends a NitroPickupEvent with nitroQuantity and plays the sound. It then plays its clip, and
 * with destroyAfterPlay set, Update destroys the object after the clip ends.
 */
using UnityEngine;

public class Nitro : MonoBehaviour {

	public float nitroQuantity = 1;
	public AnimationClip clip;
	public AudioClip audioClip;
	public LayerMask vehicleLayer;
	public bool destroyAfterPlay;
	
	private bool isPlaying;
	
	void Awake() {
		if(collider == null) {
			gameObject.AddComponent<BoxCollider>();
			gameObject.GetComponent<BoxCollider>().isTrigger = true;
		}
	}
	
	void OnTriggerEnter(Collider vehicle) {
		if(((1 << vehicle.gameObject.layer) & vehicleLayer.value) > 0 &&
			Constants.PLAYER_GO_NAME.Equals(vehicle.transform.root.name)){
			
			Car car = vehicle.transform.root.GetComponent<Car>();
			// A full tank returns before anything is dispatched, so the pickup stays active for a
			// later pass.
			if(car.CurrentNitroQuantity == car.MaxNitroQuantity) {
				return;
			}
			
			EventBus.Instance.Dispacth(vehicle.transform.root.gameObject, new NitroPickupEvent(nitroQuantity));
			if(audioClip != null) {
				AudioFXs.Instance.PlayOneShot(audioClip);
			}
			
			// Unlike the event and the sound above, the animation and removal steps need both a
			// clip and an Animation component.
			if(clip == null || animation == null) {
				return;
			}
			
			if(!animation.clip.name.Equals(clip)) {
				isPlaying = true;
				animation.Play(clip.name);
			}
			
			if(destroyAfterPlay) {
				collider.enabled = false;
			} else {
				Destroy(this);
			}
			return;
		}
	}
	
	void Update() {
		if(clip == null || animation == null || !destroyAfterPlay) {
			return;
		}
					
		if(isPlaying && !animation.IsPlaying(clip.name)) {
			Destroy(gameObject);
		}
	}
}
