using UnityEngine;

/// <summary>
/// The weather effects (rain, snow...) of a scene: they follow the target, the player's vehicle.
/// </summary>
public class Weather : SingletonBehaviour<Weather> {
	public Transform Target { get; set; }

	void LateUpdate () {
		if(Target != null){
			transform.position = Target.position;
		}
	}
}
