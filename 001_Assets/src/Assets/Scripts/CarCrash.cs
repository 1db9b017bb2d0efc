/*
 * Detects a crash from a sudden change in speed between physics steps. An AI car is just restarted
 * on its waypoints. For the player, waypoint following stops, the screen fades to black over half
 * of fadeTime, the car restarts at full black, and then the screen fades back in.
 */
using UnityEngine;
using RenreTo;

[RequireComponent(typeof(FollowWaypoints))]
public class CarCrash : MonoBehaviour
{
	public float crashAcc = 20f;
	public float fadeTime = 2f;

	private FollowWaypoints followWaypoints;
	private Texture2D fadeTexture;

	private float lastSpeed;
	private bool crash;
	private LinearInterpolator fadeOutInterpolator;
	private LinearInterpolator fadeInInterpolator;

	private float alpha;
	private bool isAI;

	// Use this for initialization
	private void Awake()
	{
		followWaypoints = GetComponent<FollowWaypoints>();

		// A 1×1 black texture stretched over the whole screen. OnGUI sets its opacity through
		// GUI.color alpha.
		fadeTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		fadeTexture.SetPixel(0, 0, Color.black);
		fadeTexture.Apply();

		// A car counts as AI when it has a CarInputsAI component.
		isAI = GetComponent<CarInputsAI>() != null;
	}

	// Update is called once per frame
	private void Update()
	{
		if(!crash || isAI){
			return;
		}

		// The fade-out drives alpha until it is nulled, and after that the fade-in does.
		alpha = (fadeOutInterpolator != null) ? fadeOutInterpolator.Interpolate() : fadeInInterpolator.Interpolate();

		if(fadeOutInterpolator != null && fadeOutInterpolator.HasFinished()){
			fadeOutInterpolator = null;
			followWaypoints.Restart();
			followWaypoints.StartCar();
		}

		if(fadeInInterpolator.HasFinished()){
			fadeInInterpolator = null;
			crash = false;
		}
	}

	void OnGUI(){
		if(!crash || isAI){
			return;
		}
		Color color = GUI.color;
		color.a = alpha;
		GUI.color = color;

		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
	}

	private void FixedUpdate()
	{
		if(crash){
			return;
		}

		Vector3 v = rigidbody.velocity;
		float speed = v.magnitude;
		float speedDiff = speed - lastSpeed;
		// Speed dropping from 30 to 15 in a 0.02 s step gives a difference of 15 and an
		// acceleration of 750. Both limits must be passed for a crash to count.
		float acceleration = (speed - lastSpeed) / Time.deltaTime;
		lastSpeed = speed;
		crash = Mathf.Abs(acceleration) >= crashAcc && Mathf.Abs(speedDiff) > 10f;
		Debug.Log(Mathf.Abs(acceleration) + " " + crashAcc + " " + Mathf.Abs(speedDiff));

		if(crash){
			if(isAI){
				followWaypoints.Restart();
				crash = false;
				return;
			}
			followWaypoints.Stop();
			// Each half gets fadeTime / 2, so the default of 2 s gives 1 s to black and 1 s back.
			fadeOutInterpolator = new LinearInterpolator(0f, 1f, fadeTime / 2f);
			fadeInInterpolator = new LinearInterpolator(1f, 0f, fadeTime / 2f);
		}
	}
}
