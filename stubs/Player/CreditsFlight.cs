// Stands in for the credits camera's flight through the scene's trigger boxes (no physics here): every few seconds
// the camera enters the next box, as Credits expects, until Credits hands over to the credits list.
using UnityEngine;

public class CreditsFlight : MonoBehaviour {
	public float interval = 5f;

	float time;

	void Update () {
		if (GetComponent<Credits>() == null) {
			Destroy(this);
			return;
		}
		time += Time.deltaTime;
		if (time >= interval) {
			time = 0;
			gameObject.SendMessage("OnTriggerEnter", null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
