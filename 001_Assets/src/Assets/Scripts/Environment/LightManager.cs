using UnityEngine;

/// <summary>
/// Manages the light to auto delete it if its not needed
/// </summary>
public class LightManager : MonoBehaviour {
	public bool IsNight = false;
	public bool DestroyOnAwake = true;
	void Awake () {
		if(DestroyOnAwake){
			// Removes only the Light component; the GameObject and this script stay.
			Destroy(this.GetComponent<Light>());
		}
	}
}
