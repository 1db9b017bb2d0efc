/*
 * Pickup trigger: when the player's vehicle enters, it plays its animation and sound and sends a
 * MoneyPickupEvent carrying amountMoney. With destroyAfterPlay set, Update destroys the object
 * once the animation has finished.
 */
using UnityEngine;

public class Money : MonoBehaviour {

	public AnimationClip clip;
	public AudioClip audioClip;
	public LayerMask layerVehicle;
	public int amountMoney;
	public bool destroyAfterPlay;
	
	private bool isPlaying;
	
	void Awake() {
		if(collider == null) {
			gameObject.AddComponent<BoxCollider>();
			gameObject.GetComponent<BoxCollider>().isTrigger = true;
		}
	}
	
	void OnTriggerEnter(Collider vehicle) {
		Transform parent = vehicle.transform.root;
		if(((1 << vehicle.gameObject.layer) & layerVehicle.value) > 0 && 
			parent.name.Equals(Constants.PLAYER_GO_NAME)){
			
			// Without both a clip and an Animation component nothing happens, not even the pickup
			// event.
			if(clip == null || animation == null) {
				return;
			}
			
			if(!animation.clip.name.Equals(clip)) {
				isPlaying = true;
				animation.Play(clip.name);
			}
			EventBus.Instance.Dispacth(parent.gameObject, new MoneyPickupEvent(amountMoney));
			if(audioClip != null){
				AudioFXs.Instance.PlayOneShot(audioClip);
			}
			
			// Without destroyAfterPlay, only this component is removed, at once. With it, the
			// collider is disabled to block a second pickup while Update waits for the animation
			// to end.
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
