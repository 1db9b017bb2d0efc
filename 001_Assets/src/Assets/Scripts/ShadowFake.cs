/*
 * Pins this object to the position and rotation of the object in translate every frame, also in
 * edit mode through ExecuteInEditMode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShadowFake : MonoBehaviour 
{
	public GameObject translate;
	public float TXOffset;
	public float TYOffset;
	public float TZOffset;
	public float RXOffset;
	public float RYOffset;
	public float RZOffset;
	
	/// <summary>
	/// LateUpdate runs after all Update calls, so the target has finished moving this frame;
	/// translate must be assigned.
	/// </summary>
	private void LateUpdate() 
	{
		transform.position = new Vector3
		(
			translate.transform.position.x, 
			translate.transform.position.y, 
			translate.transform.position.z
		);
		
		transform.rotation = translate.transform.rotation;
	}
}
