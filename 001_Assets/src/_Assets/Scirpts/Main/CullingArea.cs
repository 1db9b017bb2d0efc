using UnityEngine;

/// <summary>
/// A box of the track (size, around its position) whose content (geometry, props) is shown while active.
/// A race vehicle inside the box belongs to the area: it is simulated only while the area's content is active.
/// </summary>
public class CullingArea : MonoBehaviour {
	public Vector3 size = new Vector3(200, 100, 200);
	public GameObject content;

	public GameObject AreaContent {
		get { return content != null && content.activeInHierarchy ? content : null; }
	}

	void Update() {
		Vector3 half = size * 0.5f;
		foreach (RusherVehicle vehicle in FindObjectsOfType(typeof(RusherVehicle)) as RusherVehicle[]) {
			Vector3 d = vehicle.transform.position - transform.position;
			if (Mathf.Abs(d.x) <= half.x && Mathf.Abs(d.y) <= half.y && Mathf.Abs(d.z) <= half.z) {
				vehicle.Area = this;
			}
		}
	}
}
