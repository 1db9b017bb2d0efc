/*
 * Keeps the skydome centred horizontally under the main camera every frame while keeping its own
 * height.
 */
using UnityEngine;
using Fusion;

public class Skydome : MonoBehaviour
{
	private Camera cam;
	
	private void Awake()
	{
		cam = Camera.main;
		UpdatePosition();
	}
	
	private void Update()
	{
		UpdatePosition();
	}
	
	private void UpdatePosition()
	{
		Vector3 pos = cam.transform.position;
		pos.y = transform.position.y;
		
		transform.position = pos;
	}
}
