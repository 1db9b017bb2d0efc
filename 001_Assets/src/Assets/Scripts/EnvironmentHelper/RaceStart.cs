/*
 * Drives the race intro and outro by stretching a one-pixel texture over the screen and animating
 * its alpha. A SpawnEvent for the player's object starts StartFadeInOut. That coroutine fades in,
 * may pause the intro animation behind a story dialog, and then runs ResumeRace. ResumeRace makes
 * the camera follow the animated child, fades to black, unlocks the vehicles and HUD, and fades
 * back in. A finish event for the human vehicle starts EndFadeOut, which clears AI cars, parks the
 * player and orbits the camera in LateUpdate before EndFadeIn. The static time field is the shared
 * clock for every fade and also marks whether an intro has begun.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Fusion;

public class RaceStart : MonoBehaviour
{
	/// <summary>
	/// Fade lengths in seconds; ResumeRace also reuses startFadeInDuration for its closing fade-in
	/// after the race starts.
	/// </summary>
	public float startFadeInDuration = 0.5f;
	public float startFadeOutDuration = 0.5f;
	public float finishFadeInDuration = 0.5f;
	public float finishFadeOutDuration = 0.5f;
	public float blankDuration = 1.0f;
	/// <summary>
	/// Degrees per second that the rig orbits the player's root during the finish view.
	/// </summary>
	public float rotationSpeed = 15.0f;
	/// <summary>
	/// With distanceToCar 7 and cameraAngle 20, EndFadeOut places the rig about 6.58 along the
	/// root's right axis and 2.39 along its up axis.
	/// </summary>
	public float distanceToCar = 7.0f;
	public float cameraAngle = 20.0f;
	
	/// <summary>
	/// Drawn stretched over the whole screen in OnGUI; each fade only rewrites this pixel's alpha
	/// and calls Apply, once per frame.
	/// </summary>
	private Texture2D blank;
	private bool drawTexture;
	
	/// <summary>
	/// Static, so it is shared by every instance; -1 means no intro has started, and every fade
	/// loop advances it by Time.deltaTime.
	/// </summary>
	private static float time = -1;
	
	/// <summary>
	/// Set by EndFadeOut, after which LateUpdate orbits the rig and copies its first child's pose
	/// onto mainCam each frame.
	/// </summary>
	private bool playRotation;
	
	private IndividualRaceFinishEvent evt;
	
	private Camera mainCam;
	private CameraSwitch camSwitch;
	
	private void Awake()
	{
		Shader.WarmupAllShaders();
		
		EventBus.Instance.Subscribe<SpawnEvent>(this);
		EventBus.Instance.Subscribe<IndividualRaceFinishEvent>(this);
		
		// Opaque black, so the screen is hidden as soon as drawTexture is set.
		blank = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		blank.SetPixel(0, 0, Color.black);
		blank.Apply();
		
		Loading.Instance.enabled = false;
		
		MusicManager.Instance.Mode = MusicManager.MusicManagerStyleMode.Race;
	}
	
	void Start() {
		camSwitch = FindObjectOfType(typeof(CameraSwitch)) as CameraSwitch;
	}
	
	void LateUpdate() {		
		if(playRotation) {
			// The rig turns about world up around the root's position, and the camera takes the
			// first child's world pose after the turn.
			Transform trans = transform.GetChild(0);
			transform.RotateAround(transform.root.position, Vector3.up, rotationSpeed * Time.deltaTime);
			
			mainCam.transform.position = trans.position;
			mainCam.transform.rotation = trans.rotation;
		}
	}
	
	private void OnGUI()
	{
		if(drawTexture)
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blank);
	}
	
	private void OnDestroy()
	{
		// Only a positive clock is reset to -1, which lets a later spawn start an intro again.
		if(time > 0)
			time = -1;
		
		EventBus.Instance.Unsubscribe<IndividualRaceFinishEvent>(this);
		EventBus.Instance.Unsubscribe<SpawnEvent>(this);
	}
	
	private void OnSpawnEvent(object source, SpawnEvent evt)
	{
		// Only an instance under the player's root, and only while no intro has begun, plays the
		// intro; every other instance destroys itself.
		if(transform.root.name.Equals(Constants.PLAYER_GO_NAME) && time == -1) {
			time = 0;
			
			gameObject.SetActive(true);
			
			 gameObject.SetActive(true);
			
			drawTexture = true;
			
			// Random.Range with ints excludes the upper bound, so index falls between 0 and the
			// clip count minus 1; the loop counts down to that state, so with 3 clips an index of
			// 2 plays the third.
			int index = UnityEngine.Random.Range( 0, animation.GetClipCount() );
			
			foreach(AnimationState state in animation) {
				if(index == 0) {
					animation.Play(state.name);
					break;
				}
				index--;
			}
			
			StartCoroutine("StartFadeInOut");
		} else {
			Destroy(gameObject);
		}
	}
	
	private void OnIndividualRaceFinishEvent(object source, IndividualRaceFinishEvent evt)
	{
		// A finished non-human vehicle is cast to RusherVehicle and its object destroyed at once.
		if(evt.Vehicle.IsHuman) {
			// EndFadeOut measures its fade from zero, so the clock must restart here.
			time = 0;
			
			camSwitch.Switch(SystemInfo.CameraViews.Car);
			
			gameObject.SetActive(true);
			
			drawTexture = true;
			
			// Kept for EndFadeOut, which forwards it to an end-race view controller.
			this.evt = evt;
			
			StartCoroutine("EndFadeOut");
		} else {			
			Destroy(((RusherVehicle)evt.Vehicle).gameObject);
		}
	}
	
	private IEnumerator StartFadeInOut()
	{
		Color c = Color.black;
		
		mainCam = Camera.main;
		
		// Waits half a second and then until level loading ends before the first fade starts.
		yield return new WaitForSeconds(0.5f);
		
		while(Application.isLoadingLevel)
			yield return 0;
				
		MusicManager.Instance.Show(0.15f, 0.0f, 5.0f);
		
		GameObject gameObjectSplash = GameObject.Find("_Splash");
		if (gameObjectSplash != null)
			Destroy(gameObjectSplash);
		
		// Alpha goes from 1 to 0 as time runs to startFadeInDuration; at 0.25 of 0.5 seconds it is
		// 0.5.
		while(time < startFadeInDuration) {
			time += Time.deltaTime;
			c.a = 1 - (time / startFadeInDuration);
			blank.SetPixel(0, 0, c);
			blank.Apply();
			
			yield return 0;
		}
		
		Race currentRace = SessionManager.Instance.Get<Race>(Constants.RACE);

		// A missing Race in the session is treated like a quick race, and neither shows story
		// dialogs.
		bool isTownOrQuickRace = currentRace == null || SessionManager.Instance.Get<bool>(Constants.QUICKRACE);

		StoryDAO storyDAO = new StoryDAO();
		// If story 2 is stored but story 8 is not, the animation freezes and story 8 is shown; if
		// story 2 is missing, story 1 is shown instead. In both cases a negative page index shows
		// the controls help, whose callback starts ResumeRace.
		if (!isTownOrQuickRace && storyDAO.GetStory(2) != null && storyDAO.GetStory(8) == null)
		{
			foreach(AnimationState state in animation) {
				state.speed = 0;
			}
			
			NewStoryDialog.Show(8, (int pageindex) => {
				if (pageindex < 0)
				{
					ControlsHelp.Show(() => StartCoroutine("ResumeRace"));
				}
			});
		}		
		else if (!isTownOrQuickRace && storyDAO.GetStory(2) == null)
		{
			foreach(AnimationState state in animation) {
				state.speed = 0;
			}	
			
			NewStoryDialog.Show(1, 0.5f, (int pageindex) => {
				if (pageindex < 0) 
				{
					ControlsHelp.Show(() => StartCoroutine("ResumeRace"));
				}
			});
		}
		else
		{
			StartCoroutine("ResumeRace");
		}
	}

	private IEnumerator ResumeRace()
	{
		Color c = Color.black;
		
		StoryDAO storyDAO = new StoryDAO();
		// Repeats StartFadeInOut's story checks so that the dialog just shown is persisted and the
		// frozen animation runs at normal speed again.
		if (storyDAO.GetStory(2) != null && storyDAO.GetStory(8) == null)
		{
			Story story = new Story(8);
			storyDAO.Persist(story);

			foreach(AnimationState state in animation) {
				state.speed = 1;
			}
		}
		else if (storyDAO.GetStory(2) == null)
		{
			Story story = new Story(1);
			storyDAO.Persist(story);

			foreach(AnimationState state in animation) {
				state.speed = 1;
			}
		}
		
		Transform trans = transform.GetChild(0);
		// The chase camera is disabled while this coroutine sets mainCam's pose from the animated
		// child every frame.
		ChaseCam chaseCam = mainCam.GetComponent<ChaseCam>();
		if(chaseCam != null)
			chaseCam.enabled = false;
		
		// Follows the clip until startFadeOutDuration before its end, with the overlay fully
		// transparent; any touch, key or left mouse button jumps time to that point and skips the
		// rest.
		while(time < animation.clip.length - startFadeOutDuration) {
			time += Time.deltaTime;
			
			mainCam.transform.position = trans.position;
			mainCam.transform.rotation = trans.rotation;
			
			if((Input.touchCount > 0) || Input.anyKey || Input.GetMouseButton(0)) {
				time = animation.clip.length - startFadeOutDuration;
			}
			
			c.a = 0;
			blank.SetPixel(0, 0, c);
			blank.Apply();
			
			yield return 0;
		}
		
		if(chaseCam != null)
			chaseCam.enabled = true;
		
		while(time < animation.clip.length) {
			time += Time.deltaTime;
			// Alpha rises from 0 to 1 over the clip's last startFadeOutDuration seconds; with a
			// 5-second clip and a 0.5 fade, time 4.75 gives 0.5.
			c.a = (time - animation.clip.length + startFadeOutDuration) / startFadeOutDuration;
			blank.SetPixel(0, 0, c);
			blank.Apply();
			
			yield return 0;	
		}
		gameObject.SetActive(false);
		
		SystemInfoDAO sysInfoDao = new SystemInfoDAO();
		SystemInfo sysInfo = sysInfoDao.GetSystemInfo();
		
		CameraSwitch camSwitch = ((CameraSwitch[])FindObjectsOfType(typeof(CameraSwitch)))[0];
		// Restores the camera view saved in the stored system settings.
		camSwitch.Switch(sysInfo.CameraView);
		
		mainCam.enabled = true;
		
		if(Singleton<AchievementManager>.Instance.GetProgress(12) > 99) {
			Singleton<AchievementManager>.Instance.SetProgress(12, 100);
			Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
		}
		
		RaceInfo.Instance.StartRace();
		
		// Unfreezes and wakes each vehicle's physics and enables it. AI vehicles get their pilot
		// activated. A vehicle without a pilot, in an async challenge, records a RaceHistory when
		// the player is the challenger and replays the challenge otherwise.
		RusherVehicle[] vehicles = (RusherVehicle[])FindObjectsOfType(typeof(RusherVehicle));
		
		foreach(RusherVehicle vehicle in vehicles)
		{
			vehicle.Rigidbody.isKinematic = false;
			vehicle.Rigidbody.constraints = RigidbodyConstraints.None;
			
			vehicle.Rigidbody.WakeUp();
			vehicle.enabled = true;
			
			RusherVehicleAIPilot aiPilot = vehicle.Get<RusherVehicleAIPilot>(RusherVehicleAIPilot.NAME);
			
			if(aiPilot != null) aiPilot.Active = true;
			else {
				AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
				if(challenge != null) {
					if(challenge.IsChallenger)
						vehicle.gameObject.AddComponent<RaceHistory>().Start();
					else {
						RaceHistoryPlayer player = vehicle.gameObject.AddComponent<RaceHistoryPlayer>();
						player.StartPlayer(challenge);
					}
				}
			}
			VehicleLoader.SetupReflection(transform.root.gameObject, 128);
		}
		
		camSwitch.camera.enabled = true;
		Hud.Instance.enabled = true;
		MinimapCamera.Instance.enabled = true;
		Hud.Instance.ShowHud();
		
		Fusion.Gui.GuiManager3D.Instance.Invalidate();
		
		while(time < animation.clip.length + startFadeInDuration) {
			time += Time.deltaTime;
			// Fades back in from black over startFadeInDuration once the clip has ended.
			c.a = 1 - ((time - animation.clip.length) / startFadeInDuration);
			blank.SetPixel(0, 0, c);
			blank.Apply();
			
			yield return 0;	
		}
		drawTexture = false;
		animation.Stop();
	}
	
	private IEnumerator EndFadeOut() 
	{
		// Behind a black screen, this clears AI cars, parks the player and places the rig. It then
		// hands the event to a view controller and starts EndFadeIn.
		MinimapCamera.Instance.Destroy();
		
		Color c = Color.clear;
		
		while(time <= finishFadeOutDuration) {
			time += Time.deltaTime;
			// Alpha rises from 0 to 1 as time runs to finishFadeOutDuration.
			c.a = time / finishFadeOutDuration;
			blank.SetPixel(0, 0, c);
			blank.Apply();
			
			yield return 0;
		}
		
		DestroyAI();
		RelocatePlayer();
		
		Hud.Instance.HideHud();
		
		time = 0;
		
		// Offsets the rig distanceToCar from the root, raised cameraAngle degrees in the root's
		// right-up plane; flipping forward after LookAt leaves the rig facing away from the root.
		transform.localPosition = transform.root.right * distanceToCar * Mathf.Cos(Mathf.Deg2Rad * cameraAngle) + transform.root.up * distanceToCar * Mathf.Sin(Mathf.Deg2Rad * cameraAngle);
		transform.LookAt(transform.root.position);
		transform.forward = -transform.forward;
		
		playRotation = true;
		
		StoryDAO storyDAO = new StoryDAO();
		// Whether story 2 is stored decides which end view controller receives the finish event.
		if (storyDAO.GetStory(2) != null) {
			EndRaceViewController.Instance.OnIndividualRaceFinishEvent(this, evt);
		} else {
			EndIntroRaceViewController.Instance.OnIndividualRaceFinishEvent(this, evt);
		}
		
		StartCoroutine("EndFadeIn");
	}
	
	private IEnumerator EndFadeIn() 
	{
		Color c = Color.clear;
		
		// Keeps the screen black for blankDuration before fading back in.
		yield return new WaitForSeconds(blankDuration);
		
		// EndFadeOut reset time to 0, so alpha falls from 1 to 0 over finishFadeInDuration.
		while(time <= finishFadeInDuration) {
			time += Time.deltaTime;
			c.a = 1 - time / finishFadeInDuration;
			blank.SetPixel(0, 0, c);
			blank.Apply();
			
			yield return 0;
		}
		drawTexture = false;
	}
	
	private void RelocatePlayer() 
	{
		// Returns early if there is no player object or it has no RusherVehicle.
		GameObject player = GameObject.Find(Constants.PLAYER_GO_NAME);
		
		if(player == null) 
			return;
		
		RusherVehicle vehicle = player.GetComponent<RusherVehicle>();
		
		if(vehicle == null)
			return;
		
		player.GetComponentInChildren<EngineSound>().Pause();
		
		vehicle.enabled = false;
		// Only vertical movement and pitch and roll stay free; velocity is zeroed and the car is
		// moved to the start waypoint below.
		vehicle.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;	
		
		if(Hud.Instance != null)
			Destroy(Hud.Instance.gameObject);
		
		gameObject.SetActive(true);
		animation.Stop();
		
		player.rigidbody.velocity = Vector3.zero;
		
		PathFinder pathFinder = PathFinder.Instance;
		
		player.transform.position = pathFinder.GetStartWaypoint().position;
		player.transform.forward = pathFinder.GetStartWaypoint().forward;
	}
	
	private void DestroyAI()
	{
		List<RusherVehicle> vehicles = new List<RusherVehicle>((RusherVehicle[])FindObjectsOfType(typeof(RusherVehicle)));
		
		// Walks backwards, so removing an entry never shifts the ones still to be visited; only
		// vehicles flagged IsIA are destroyed.
		for(int i=vehicles.Count - 1; i>=0; i--)
		{
			if(vehicles[i].IsIA) {
				RusherVehicle vehicle = vehicles[i];
				vehicles.Remove(vehicle);
				Destroy(vehicle.gameObject);
			}
		}
	}
}
