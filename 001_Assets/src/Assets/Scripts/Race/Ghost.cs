/*
 * Replays recorded motion from a binary file in persistentDataPath onto this object's Rigidbody
 * and Transform. Awake opens the file and reads the first timestamp. After Start, each Update
 * whose real elapsed time has reached the pending timestamp reads one frame of nine floats
 * (velocity, Euler angles and position, each stored z, y, x) and then the next timestamp. Stop
 * sets startTime to zero, which halts reading.
 */
using Fusion.Concurrency;
using System.IO;
using UnityEngine;

/// <summary>
/// Reproduces a recorded ghost run.
/// </summary>
public class Ghost : MonoBehaviour
{
    private Transform t;

    private Rigidbody r;

	private FileStream fileStream;

	private BinaryReader fileReader;

    private float startTime;

	private float currentTime;

    private void Awake()
    {
        t = transform;
        r = rigidbody;
		fileStream = new FileStream(Path.Combine(Application.persistentDataPath, "GH02DNK04.bin"), FileMode.Open, FileAccess.Read);
		fileReader = new BinaryReader(fileStream);
		currentTime = fileReader.ReadSingle();
    }

    private void Update()
    {
		// A startTime of zero means stopped. At most one frame is read per Update, so when several
		// timestamps have passed the replay catches up one frame per Update.
		if (startTime > 0.0f && Time.realtimeSinceStartup - startTime >= currentTime)
		{
			Debug.Log("Ghost UPDATE");
			Vector3 velocity = Vector3.zero;
			velocity.z = fileReader.ReadSingle();
			velocity.y = fileReader.ReadSingle();
			velocity.x = fileReader.ReadSingle();
			r.velocity = velocity;
			Vector3 angles = Vector3.zero;
			angles.z = fileReader.ReadSingle();
			angles.y = fileReader.ReadSingle();
			angles.x = fileReader.ReadSingle();
			t.eulerAngles = angles;
			Vector3 position = Vector3.zero;
			position.z = fileReader.ReadSingle();
			position.y = fileReader.ReadSingle();
			position.x = fileReader.ReadSingle();
			t.position = position;
			currentTime = fileReader.ReadSingle();
		}
    }

	/// <summary>
	/// Start this Ghost instance.
	/// </summary>
	public void Start()
	{
		// Start is also a Unity message, so Unity calls it once before the first Update as well as
		// when it is called explicitly; each call restarts the clock.
		startTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Stop this Ghost instance.
	/// </summary>
	public void Stop()
	{
		startTime = 0.0f;
	}
}
