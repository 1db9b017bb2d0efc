/*
 * Records this object's position and rotation into two in-memory buffers while a background task
 * appends the filled buffer to a binary file in persistentDataPath. Update writes each sample and
 * hands a buffer to Save whenever no save is running. Save runs off the main thread, then returns
 * to it to clear the saving flag. After Stop, saves keep chaining until the buffer being filled is
 * empty; then the file is flushed and closed and the stop callback is invoked.
 */
using Fusion;
using Fusion.Concurrency;
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Records a race for further reproduction.
/// </summary>
public class RaceHistory : MonoBehaviour
{
    /// <summary>
    /// Double buffering: writers[currentWriter] takes new samples on the main thread while
    /// streams[savingWriter] is written out by Save, so the two never share a buffer while saving
    /// is true.
    /// </summary>
    private const int STREAM_COUNT = 2;

    private Transform t;

    private Rigidbody r;

    private FileStream fileStream;

    private BinaryWriter fileWriter;

    private MemoryStream[] streams;

    private BinaryWriter[] writers;

	private int currentWriter;

	private int savingWriter;

	private float startTime;

	private float lastTime;

	private bool saving;

    private Action stopCallback;

    private void Awake()
    {
		Debug.Log("RaceHistory");
        t = transform;
        r = rigidbody;
		fileStream = new FileStream(Path.Combine(Application.persistentDataPath, "GH01UNK07.bin"), FileMode.Create);
		fileWriter = new BinaryWriter(fileStream);
		streams = new MemoryStream[STREAM_COUNT];
		writers = new BinaryWriter[STREAM_COUNT];
		for (int i = 0; i < STREAM_COUNT; ++i) {
			streams[i] = new MemoryStream();
			writers[i] = new BinaryWriter(streams[i]);
		}
    }

    private void Update()
    {
		// Record current state
		float time = Time.realtimeSinceStartup;
		// A sample needs a running clock, at least 1/30 s since the last sample, and an odd frame
		// count. At 60 fps that gives about 30 samples a second; at 30 fps only every other frame
		// qualifies, giving about 15.
		if (startTime > 0.0f && time - lastTime >= (1.0f / 30.0f) && (Time.frameCount & 1) == 1)
		{
			// The buffers are swapped before writing, so this sample goes into the fresh buffer
			// and the filled one goes to Save.
			if (!saving) {
				saving = true;
				savingWriter = currentWriter;
				currentWriter = (currentWriter + 1) % STREAM_COUNT;
				UnityThreading.Schedule(()=> Save());
			}
			Debug.Log("RaceHistory UPDATE " + Time.frameCount);
			var writer = writers[currentWriter];
			float elapsed = time - startTime;
			Debug.Log("TIME: " + elapsed);
			// Each sample is eight 4-byte floats, 32 bytes: the elapsed time, position x, y, z,
			// then rotation x, y, z, w. This is the order RaceHistoryPlayer.Read expects.
			writer.Write(elapsed);
			Vector3 position = t.position;
			writer.Write(position.x);
			writer.Write(position.y);
			writer.Write(position.z);
			Quaternion rotation = t.rotation;
			writer.Write(rotation.x);
			writer.Write(rotation.y);
			writer.Write(rotation.z);
			writer.Write(rotation.w);
			lastTime = time;
		}
    }

	/// <summary>
	/// Start this RaceHistory instance.
	/// </summary>
	public void Start()
	{
		startTime = Time.realtimeSinceStartup;
		// Start is also a Unity message, so Unity calls it once automatically; each call restarts
		// sampling from now.
		lastTime = startTime;
	}

	/// <summary>
	/// Stops this RaceHistory instance and invokes callback when all recorded data has been persisted.
	/// </summary>
	/// <param name="callback">Callback to invoke after saving.</param>
	public void Stop(Action callback)
	{
		// A zero startTime both stops sampling and tells Save's main-thread callback to finish up.
		// If a save is already running, that callback picks up the remaining buffer instead of
		// this method scheduling one.
		startTime = lastTime = 0.0f;
		stopCallback = callback;
		if (saving) return;
		saving = true;
		savingWriter = currentWriter;
		currentWriter = 0;
		UnityThreading.Schedule(()=> Save());
	}

	private void Save() {
		Debug.Log("RaceHistory SAVE: " + streams[savingWriter].Length);
		if (streams[savingWriter].Length > 0L) {
        	fileWriter.Write(streams[savingWriter].ToArray());
			streams[savingWriter].SetLength(0L);
		} else {
			UnityThreading.Wait(.3f);
		}
		UnityThreading.RunInMainThread(
			delegate() {
				saving = false;
				if (startTime == 0.0f && stopCallback != null) {
					// After Stop, one more save is chained if the other buffer holds samples; for
					// example, Stop during a save of buffer 0 while buffer 1 has data writes
					// buffer 1 next. Only after that is the file flushed, closed and the callback
					// invoked.
					if (savingWriter != currentWriter && streams[currentWriter].Length > 0L) {
						savingWriter = currentWriter;
						currentWriter = 0;
						saving = true;
						UnityThreading.Schedule(()=> Save());
						return;
					}
					fileWriter.Flush();
					fileWriter.Close();
					stopCallback();
				}
			}
		);
	}
}
