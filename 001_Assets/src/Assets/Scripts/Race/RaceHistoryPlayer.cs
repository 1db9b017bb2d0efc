/*
 * Replays a recorded race from the challenge's ghost metadata as a see-through vehicle.
 * StartPlayer gets the recording bytes, downloading them first if they are not local. It reads the
 * first sample, spawns the challenger-side vehicle with ghost materials, and places it. Update
 * interpolates position and rotation between the current and next sample by elapsed real time and
 * advances one sample whenever time passes the next timestamp.
 */
using Fusion;
using Fusion.Concurrency;
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads and plays a recorded race.
/// </summary>
public class RaceHistoryPlayer : MonoBehaviour
{
	private AsyncChallenge challenge;

    private BinaryReader history;

	private float startupTime;

	private float currentTime;

	private Vector3 currentPosition;

	private Quaternion currentRotation;

	private float nextTime;

    private Vector3 nextPosition;

	private Quaternion nextRotation;

	private Transform vehicle;
	
    private void Update()
    {
		if (history != null && vehicle != null) {
			float time = Time.realtimeSinceStartup - startupTime;
			// Before the first recorded timestamp, currentTime is pulled down to now, so the blend
			// starts from 0 instead of jumping.
			if (time < currentTime) {
				currentTime = time;
			}
			// Advances at most one sample per frame. For example, with current 1.0, next 1.5 and
			// time 1.2, the blend is 0.4; Clamp01 caps it at 1 when frames fall behind the
			// samples.
			if (time > nextTime) {
				Next();
			}
			Move(Mathf.Clamp01((time - currentTime) / (nextTime - currentTime)));
		}
    }

    /// <summary>
    /// Starts playing the recorded race.
    /// </summary>
    public void StartPlayer(AsyncChallenge challenge)
    {
		this.challenge = challenge;
		byte[] data = this.challenge.GetMetadata<byte[]>(Constants.ASYNC_CHALLENGE_GHOST);
		if (data == null || data.Length == 0) {
			this.challenge.EnsureStreamMetadata(
				Constants.ASYNC_CHALLENGE_GHOST,
				delegate()
				{
					data = this.challenge.GetMetadata<byte[]>(Constants.ASYNC_CHALLENGE_GHOST);    // stream metadata
			    	history = new BinaryReader(new MemoryStream(data));
					Read();
			    	Next();
			    	Spawn();
			    	Move(0.0f);
				}
			);
		}
		else {
			history = new BinaryReader(new MemoryStream(data));
			Read();
			Next();
			Spawn();
			Move(0.0f);
		}
		// Set when StartPlayer returns. When the data must be downloaded first, this happens
		// before the vehicle exists, and Update does nothing until both history and vehicle are
		// set.
		startupTime = Time.realtimeSinceStartup;
    }

	private void Spawn() {
		// The prefab is loaded from Resources by the stored vehicle's ItemPath and placed at this
		// object's position and rotation.
		Vehicle vehichle = new VehicleDAO().GetVehicle(Int32.Parse(challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE)));
		vehicle = (Instantiate(Resources.Load(vehichle.ItemPath, typeof(GameObject)), transform.position, transform.rotation) as GameObject).transform;
		// Every material gets the ghost shader. The renderer named "Car" gets the hexagon texture
		// in _HexaTex; every other renderer gets this 1x1 black texture as its main texture.
		Texture2D black = new Texture2D(1, 1, TextureFormat.RGB24 , false);
		black.SetPixel(0, 0, Color.black);
		black.Apply();
		Texture2D hexa = Resources.Load("Fx/hexagons", typeof(Texture2D)) as Texture2D;
		Shader shader = Shader.Find("RUSHER-N2O-SHADERS/Transparent/Ghost");
		Renderer[] renderers = vehicle.GetComponentsInChildren<Renderer>();
        foreach (var r in renderers)
        {
			Material[] materials = r.materials;
			for (int i = 0; i < materials.Length; ++i) {
				Material material = r.materials[i];
				material.shader = shader;
				if ("Car".Equals(r.name)) {
					material.SetTexture("_HexaTex", hexa);
				}
				else {
					material.mainTexture = black;
				}
				r.materials[i] = material;
			}
        }
		// Removing the lights, shadow, wheels and the car's MeshCollider leaves a visual-only
		// body.
		Destroy(vehicle.Find("Lights").gameObject);
		Destroy(vehicle.Find("Shadow").gameObject);
		Destroy(vehicle.Find("Wheels").gameObject);
		Destroy(vehicle.Find("Car").GetComponent<MeshCollider>());
	}

	private void Read() {
		if (history != null) {
			// At the end of the stream nextTime becomes float.MaxValue while nextPosition and
			// nextRotation keep the last sample, so the ghost stays at its final pose.
			if (history.BaseStream.Position < history.BaseStream.Length) {
				nextTime = history.ReadSingle();
				nextPosition.x = history.ReadSingle();
				nextPosition.y = history.ReadSingle();
				nextPosition.z = history.ReadSingle();
				nextRotation.x = history.ReadSingle();
				nextRotation.y = history.ReadSingle();
				nextRotation.z = history.ReadSingle();
				nextRotation.w = history.ReadSingle();
			}
			else {
				nextTime = float.MaxValue;
			}
		}
    }

	/// <summary>
	/// StartPlayer calls Read and then Next, so both the current and the next sample are filled
	/// before the first Move.
	/// </summary>
	private void Next() {
        currentTime = nextTime;
        currentPosition = nextPosition;
        currentRotation = nextRotation;
		Read();
	}

	private void Move(float f) {
        vehicle.position = Vector3.Lerp(currentPosition, nextPosition, f);
        vehicle.rotation = Quaternion.Lerp(currentRotation, nextRotation, f);
	}

    /// <summary>
    /// Stops playing the recorded race.
    /// </summary>
    public void StopPlayer(Action callback)
    {
    }
}
