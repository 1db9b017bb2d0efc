/*
 * Removes this object's Light component on Awake unless DestroyOnAwake is cleared.
 */
using UnityEngine;

public class TrashLight : MonoBehaviour {
	public bool DestroyOnAwake = true;
	private Light myLight;
	
	void Awake() {
		if(DestroyOnAwake) {
			Destroy(GetComponent<Light>());
		}
	}
}
