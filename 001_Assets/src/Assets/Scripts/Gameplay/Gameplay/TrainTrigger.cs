/*
 * Plays the train animation when a layer-11 collider enters this trigger.
 */
using UnityEngine;

public class TrainTrigger : MonoBehaviour {

	public GameObject train;
    void OnTriggerEnter(Collider other) {
        if(other.gameObject.layer == 11){
        	train.animation.Play();	
        }
    }
	
}
