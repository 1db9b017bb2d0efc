/*
 * Shows frames per second averaged over the last 30 frames, using a ring buffer of frame times and
 * a running sum.
 */
using UnityEngine;

public class FPSC : MonoBehaviour {

	private float[] deltas;

    private float delta;

    private int index;

    private Rect labelPos;
    public Vector2 position = new Vector2(100, 20);

	private void Awake() {
	    deltas = new float[30];
	
	    for(int i = 0; i < 30; i++) {
	    	deltas[i] = 1f / 30;
		}
		
		delta = 1f;
		index = 0;

        labelPos = new Rect(position.x, position.y, 128, 32);
    }
	
	// Update is called once per frame
	private void Update () {
		delta -= deltas[index];
		delta += Time.deltaTime;
		deltas[index] = Time.deltaTime;
		
		index = (index + 1) % 30;
	}
	
	private void OnGUI() {
	    // For example, 30 frames of 0.02 s sum to 0.6 and show 50. The buffer starts at 1/30 per
	    // slot, summing to 1.
	    GUI.Label(labelPos, "FPS: " + (30.0f / delta));
	}
}
