/*
 * Drives the heads-up display for the human player's car: speed, race position, laps, nitro level,
 * a time label and sliding notifications. It uses one of two layouts chosen by the stored camera
 * view. Awake caches child meshes, reads settings, subscribes to vehicle-initialized and drift
 * events, then hides the HUD. Once the human vehicle is announced, Update refreshes the readouts
 * every frame, and money, nitro and lap events arrive through the event bus. Pause and camera taps
 * hide or rebuild the HUD, and ShowHud decides which elements appear from race type, measure unit
 * and camera settings.
 */
using Fusion.Gui;
using RenreTo;
using System;
using UnityEngine;

public class Hud : MonoBehaviour {

	private static readonly int BUTTON_INSET = 4;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static Hud Instance { get; private set; }
	
	public GameObject hud;
	public GameObject hudData;
	
	public Button pauseButton;
	public Button cameraButton;
	public Label timeLabel;
	public Label notificationLabel;
	public Label positionLabel;
	public Label lapsLabel;
	public Label speedValueLabel;
	public Label nitroBarFull;	

	private AnimationClip timeAnimation;
	/// <summary>
	/// While true, ShowNotification ignores new text. Update clears it when the notification
	/// animation finishes.
	/// </summary>
	private bool mandatoryNotification;

	private RenreTo.GUI.Image wrongway;

	/// <summary>
	/// Null until the human vehicle is announced; Update does nothing before then.
	/// </summary>
	private IRusherVehicle physics;
	private PlayerCar playerCar;
	private GameObject vehicle;
	private CameraSwitch camSwitch;
	private SystemInfo.CameraViews currentCamera;
	private Race race;

	private Transform nitroBarTransform;
	private Transform nitroBarAlphaTransform;
	
	private TextMesh positionTextMesh;
	private TextMesh lapsTextMesh;
	private TextMesh speedTextMesh;
	private TextMesh speedUnitTextMesh;

	/// <summary>
	/// Localized per-position texts appended after the number and indexed by position - 1, so there
	/// must be at least as many entries as cars.
	/// </summary>
	private string[] positions;
	/// <summary>
	/// Set in ShowHud from the measure unit; until then speed readouts show zero.
	/// </summary>
	private float speedFactor;
	private bool nitroEnable;
	private bool driftEnable;
	
	private bool canShowPause;

	private RusherVehicleSounds vehicleEngineSound;
	

	public string TimeText {
		get { return timeLabel.Text; }
		set { if(timeLabel != null) timeLabel.Text = value; }
	}

	public AnimationClip TimeAnimation {
		get { return timeAnimation; }
		set {
			timeAnimation = value;
			if(timeLabel != null) {
				// The animation is driven on the label's first child, not on the label itself.
				timeLabel.transform.GetChild(0).animation.clip = value;
				if(value != null) {
					timeLabel.transform.GetChild(0).animation.Play(value.name);
				}
				if(value == null) {
					timeLabel.Visible = true;
				}
			}
		}
	}

	public Color TimeColor { 
		get { return Color.white; }
		set {}
	}

	public void SetTimeVisible(RenreTo.GUI.Visibility visibility) {
		timeLabel.Visible = visibility == RenreTo.GUI.Visibility.VISIBLE;
	}

	private void Awake() {

		try {
			Instance = this;
			// Hud3D becomes a root object, so later moves of this transform no longer carry it.
			transform.FindChild("Hud3D").parent = null;
			enabled = false;
			EventBus.Instance.Subscribe<VehicleInitializedEvent>(this);
			EventBus.Instance.Subscribe<DriftEvent>(this);
		
			positions = Localize.Instance.LocalizeKey("@{Hud.Notification.SimpleRace.Lap.Positions}").Split(new char[] { ',' });
		
			SystemInfoDAO systemDAO = new SystemInfoDAO();
			SystemInfo systemInfo = systemDAO.GetSystemInfo();
			currentCamera = systemInfo.CameraView;		
		
			StoryDAO storyDAO = new StoryDAO();
			// Pause is offered only when story 2 exists and the session holds no async challenge.
			canShowPause = storyDAO.GetStory(2) != null && SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA) == null ? true : false;
			if(canShowPause && pauseButton != null) {
				pauseButton.Register(new TapRecognizer(OnPauseTap, 0.3f, 15f));			
			}
			if(pauseButton != null) {
				pauseButton.enabled = canShowPause;
				pauseButton.Visible = canShowPause;
			}

			if(cameraButton != null) {
				cameraButton.Register(new TapRecognizer(OnCameraTap, 0.3f, 15f));
			}

			nitroBarTransform = transform.FindChild("Nitro/Object01");
			nitroBarAlphaTransform = transform.FindChild("Nitro/nitroalpha");
			speedTextMesh = transform.FindChild("speed").GetComponent<TextMesh>();
			speedUnitTextMesh = transform.FindChild("speedUnits").GetComponent<TextMesh>();
			lapsTextMesh = transform.FindChild("Laps").GetComponent<TextMesh>();
			positionTextMesh = transform.FindChild("Position").GetComponent<TextMesh>();

			race = SessionManager.Instance.Get<Race>(Constants.RACE);
			if(race != null) {
				// The lap counter starts at the first lap, e.g. "1/3".
				lapsTextMesh.text = "1/" + race.Laps;
				lapsLabel.Text = "1/" + race.Laps;
			}
		
			HideHud();
		} catch(Exception e) {
			ScreenLog.Error(e.Message); 
			ScreenLog.Error(e.StackTrace);
		}
	}

	private void Update() {
		if(physics == null) {
			return;
		}
		
		// The Asphalt view shows GUI labels under hudData; any other view uses 3D text meshes that
		// follow the car.
		if(currentCamera.Equals(SystemInfo.CameraViews.Asphalt)) {
			if(!hudData.activeSelf) {
				hudData.SetActive(true);
			}
			updateAsphaltCameraData();
		} else {
			updateCarCameraData();
		}

		//Nitro Indicator Animation
		if(nitroEnable == true) {
			// Ratio of current to maximum nitro, e.g. 30 of 100 gives 0.3.
			float amount = (playerCar.CurrentNitroQuantity/playerCar.MaxNitroQuantity);
			AnimateNitroIndicator(nitroBarAlphaTransform, amount);
			AnimateNitroIndicator(nitroBarFull, amount);
		}


		//Nitro Indicator Animation
		if(driftEnable == true) {
			float amount = (playerCar.CurrentNitroQuantity/playerCar.MaxNitroQuantity);
			AnimateNitroIndicator(nitroBarAlphaTransform, amount);
			AnimateNitroIndicator(nitroBarFull, amount);
		}
		
		// Hides the notification once its animation has stopped, which also releases a mandatory
		// notification.
		if(notificationLabel.Animation != null && !notificationLabel.Animation.IsPlaying() && notificationLabel.Visible) {
			notificationLabel.Visible = false;
			mandatoryNotification = false;
		}
		
		if(Input.GetJoystickNames().Length > 0 && Input.GetButtonDown("Fire3")) {
			OnCameraTap();
		}
		
		// Escape opens the pause screen only where the pause button is allowed.
		if(Input.GetKeyDown(KeyCode.Escape) && canShowPause) {
			OnPauseTap();
		}
	}
	
	private void OnDestroy() {
		EventBus.Instance.Unsubscribe<MoneyPickupEvent>(this);
		EventBus.Instance.Unsubscribe<NitroPickupEvent>(this);
		EventBus.Instance.Unsubscribe<LapEvent>(this);
		EventBus.Instance.Unsubscribe<NitroStartEvent>(this);
		EventBus.Instance.Unsubscribe<NitroStopEvent>(this);
		Instance = null;
	}
	
	private void updateAsphaltCameraData() {
		// For example, speed 20 with a factor of 3.6 rounds to 72 and then gets the unit text
		// appended, giving "72km/h".
		speedValueLabel.Text = Mathf.RoundToInt(physics.Speed*speedFactor).ToString() + speedUnitTextMesh.text;
		// Position is recomputed only every 15th frame. Elimination races show it against the
		// number of cars still running, e.g. "2/5".
		if(race != null && Time.frameCount % 15 == 0) {
			int position = RaceInfo.Instance.GetPositionRace(vehicle);
			if(race.Type != Race.RaceType.Elimination) {
				positionLabel.Text = position+positions[position-1];
			} else {
				positionLabel.Text = position+"/"+RaceInfo.Instance.VehiclesRunning;
			}
		}
	}
	
	private void updateCarCameraData() {
		// Rides 0.15 above the car and eases toward its heading flattened onto the ground plane,
		// so pitch and roll are ignored.
		transform.position = vehicle.transform.position + Vector3.up*0.15f;
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(new Vector3(vehicle.transform.forward.x, 0, vehicle.transform.forward.z)), Time.deltaTime * 12.5f);
		speedTextMesh.text = Mathf.RoundToInt(physics.Speed*speedFactor).ToString();
		if(Time.frameCount % 15 == 0) {
			int position = RaceInfo.Instance.GetPositionRace(vehicle);
			if(race != null) {
				if(race.Type != Race.RaceType.Elimination) {
					positionTextMesh.text = position+positions[position-1];
				} else {
					positionTextMesh.text = position+"/"+RaceInfo.Instance.VehiclesRunning;
				}
			}
		}
	}

	/// <summary>
	/// Acts only when visibility changes, so the blink animation and sound are not restarted on
	/// repeated calls. Without a wrongway image it does nothing.
	/// </summary>
	public void SetWrongWay(bool isWrongWay) {
		RenreTo.GUI.Visibility visibility = isWrongWay ? RenreTo.GUI.Visibility.VISIBLE : RenreTo.GUI.Visibility.INVISIBLE;
		if(wrongway != null && visibility != wrongway.GetVisibility()) {
			wrongway.SetVisibility(visibility);
			if(isWrongWay) {
				wrongway.SetWidgetAnimation(new RenreTo.GUI.EaseInOutAnimation(0.15f,0.10f,0.35f,1f,0f,true));
				AudioManager.Instance.PlayWrongWay();
			} else {
				wrongway.SetWidgetAnimation(null);
				AudioManager.Instance.StopWrongWay();
			}
		}
	}

	private void OnVehicleInitializedEvent(object src, VehicleInitializedEvent evt) {
		// Events from AI vehicles are ignored. Pickup and nitro subscriptions are scoped to this
		// car, while lap events are filtered in OnLapEvent.
		if(evt.RusherVehicle.IsHuman) {
			physics = evt.RusherVehicle;
			vehicle = evt.RusherVehicle.Transform.gameObject;
			playerCar = vehicle.GetComponent<PlayerCar>();
			vehicleEngineSound = (RusherVehicleSounds) physics.Get<IRusherVehicleSounds>(RusherVehicleSounds.NAME);

			EventBus.Instance.Subscribe<MoneyPickupEvent>(vehicle, this);
			EventBus.Instance.Subscribe<NitroPickupEvent>(vehicle, this);
			EventBus.Instance.Subscribe<LapEvent>(this);
			EventBus.Instance.Subscribe<NitroStartEvent>(vehicle, this);
			EventBus.Instance.Subscribe<NitroStopEvent>(vehicle, this);
		}
	}

	private void OnMoneyPickupEvent(object source, MoneyPickupEvent evt) {
		ShowNotification("# " + evt.Amount.ToString(), 5f);
	}

	private void OnNitroPickupEvent(object source, NitroPickupEvent evt) {
		ShowNotification(evt.Quantity + " " + Localize.Instance.LocalizeKey("@{Hud.Notification.NitroPickup}"), 5f);
		// The pickup is added to the current quantity, e.g. (20 + 30) / 100 gives 0.5.
		float amount = ((playerCar.CurrentNitroQuantity+evt.Quantity)/playerCar.MaxNitroQuantity);
		AnimateNitroIndicator(nitroBarAlphaTransform, amount);
		AnimateNitroIndicator(nitroBarFull, amount);		
	}

	private void OnNitroStartEvent(object source, NitroStartEvent evt) {
		nitroEnable = true;
	}

	private void OnNitroStopEvent(object source, NitroStopEvent evt) {
		nitroEnable = false;
		ShowNotification(Localize.Instance.LocalizeKey("@{Hud.Notification.NitroStop}"), 5f);
	}

	private void OnDriftEvent(object source, DriftEvent evt)
	{
		driftEnable = evt.IsDrifting;
	}

	private void OnLapEvent(object source, LapEvent evt) {
		if(race == null) {
			return; // silent return...
		}

		// evt.Lap counts completed laps. The display shows the next lap only while laps remain and
		// only for the player's own car.
		if(evt.Lap < race.Laps && evt.Vehicle.Equals(vehicle)) {
			if(!lapsTextMesh.text.Equals((evt.Lap+1).ToString())) {
				lapsTextMesh.text = (evt.Lap+1) + "/" + race.Laps;
				lapsLabel.Text = (evt.Lap+1) + "/" + race.Laps;
			}
		}
	}

	protected void PlayNotificationAnimation(Label notification, float delay = 5f) {
		SequenceAnimation seq = new SequenceAnimation();
		
		// Slides the label in from x = 1024 to 0 over 0.25 seconds, then slides it out to -1024.
		seq.Add(new MoveAnimation(new Vector3(1024, 0, 1f), new Vector3(0f, 0f, 1f),0.25f));
		seq.Add(new MoveAnimation(new Vector3(0, 0, 1), new Vector3(-1024f, 0, 1f), 3.0f,0.25f));

		notificationLabel.Animation = seq;
		notificationLabel.Visible = true;
	}
	
	public static void AnimateNitroIndicator(Label nitroBar, float amount) {
		// 140 is the width at full nitro, e.g. 0.5 gives 70.
		nitroBar.Width = 140f*amount;
		nitroBar.Invalidate();
	}

	public static void AnimateNitroIndicator(Transform nitroBar, float amount) {
		// Scale shrinks as nitro grows: 0.7 when empty and 0 when full; values above full clamp to
		// 0.
		float length = 0.7f-amount*0.7f;
		nitroBar.localScale = new Vector3(length < 0f ? 0f : length, nitroBar.localScale.y, nitroBar.localScale.z);
	}

	public void ShowNotification(string text, float delay = 5f) {
		ShowNotification(text, false, delay);
	}
	
	/// <summary>
	/// A mandatory notification cannot be replaced by a later one until its animation ends.
	/// </summary>
	public void ShowNotification(string text, bool mandatory, float delay = 5f) {
		if(notificationLabel != null && !mandatoryNotification) {
			notificationLabel.Text = text;
			notificationLabel.Visible = true;
			mandatoryNotification = mandatory;
			PlayNotificationAnimation(notificationLabel, delay);
		}
	}
	
	/// <summary>
	/// Stops the engine sound, announces the pause, hides the HUD, then attaches the Pause
	/// component.
	/// </summary>
	private void OnPauseTap() {
		if(vehicleEngineSound != null) {
			vehicleEngineSound.StopSound();
		}
		EventBus.Instance.Dispacth(this, new PauseEvent(true));
		HideHud();		
		gameObject.AddComponent<Pause>();					
	}	
	
	/// <summary>
	/// Switches the camera, stores the new view, then lays the HUD out again without resuming from
	/// pause.
	/// </summary>
	private void OnCameraTap() {
		if(camSwitch == null) {
			camSwitch = FindObjectOfType(typeof(CameraSwitch)) as CameraSwitch;
		}
		currentCamera = camSwitch.Switch();
		SystemInfoDAO systemDAO = new SystemInfoDAO();
		SystemInfo systemInfo = systemDAO.GetSystemInfo();
		systemInfo.CameraView = currentCamera;
		systemDAO.Persist(systemInfo);

		ShowHud(false);
	}

	public void HideHud() {
		if(MinimapCamera.Instance != null) {
			MinimapCamera.Instance.enabled = false;
		}
		if(hud != null) {
			hud.SetActive(false);
		}
		GameInfoDAO gameInfoDAO = new GameInfoDAO();
		// The ad banner is toggled only for players who have not removed ads.
		if(!gameInfoDAO.GetGameInfo().RemoveAdvertising) {
			GoogleAdMobPlugin.HideBanner();
		}
	}

	public void ShowHud() {
		ShowHud (true);
		GameInfoDAO gameInfoDAO = new GameInfoDAO();
		if(!gameInfoDAO.GetGameInfo().RemoveAdvertising) {
			GoogleAdMobPlugin.ShowBanner();
		}
	}
	
	/// <summary>
	/// isPause is true when resuming from pause: the engine sound and minimap restart, and a
	/// PauseEvent(false) is dispatched at the end. Errors are logged instead of thrown.
	/// </summary>
	public void ShowHud(bool isPause) {
		try {
			if(isPause) {
				RusherVehicleSounds engineSound = (RusherVehicleSounds) physics.Get<IRusherVehicleSounds>(RusherVehicleSounds.NAME);
				if(engineSound != null) {
					engineSound.PlaySound();
				}
				MinimapCamera.Instance.enabled = true;
			}

			if(hud != null) {
				hud.SetActive(true);
			}

			bool showPosition = true;
			bool showLaps = true;
			bool showTime = true;

			// SimpleIntro and Simple clear all three flags, TimeTrial clears only time, and
			// Elimination and Challenge clear laps and time. Without a race all stay true.
			if(race != null) {
				switch(race.Type) {
					case Race.RaceType.SimpleIntro:
						showTime = showLaps = showPosition = false;
						break;
					case Race.RaceType.Simple:
						showTime = showLaps = showPosition = false;
						break;
					case Race.RaceType.TimeTrial:
						showTime = false;
						break;
					case Race.RaceType.Elimination:
						showLaps = showTime = false;
						break;
					case Race.RaceType.Challenge:
						showLaps = showTime = false;
						break;
				}
			} else {
			}
			
			SystemInfoDAO systemDAO = new SystemInfoDAO();
			SystemInfo systemInfo = systemDAO.GetSystemInfo();
			if(systemInfo.MeasureUnit == SystemInfo.MeasureUnits.Metric) {
				speedFactor = Constants.MS_TO_KMS;
				speedUnitTextMesh.text = "km/h";
			} else {
				speedFactor = Constants.MS_TO_MPH;
				speedUnitTextMesh.text = "mp/h";
			}
			
			// Switches once so the scene camera matches the stored view when they differ.
			if(currentCamera != systemInfo.CameraView) {
				if(camSwitch == null) {
					camSwitch = FindObjectOfType(typeof(CameraSwitch)) as CameraSwitch;
				}
				camSwitch.Switch();
			}				
			
			currentCamera = systemInfo.CameraView;
			// The default view uses the 3D text meshes; any other view uses the GUI labels in
			// hudData.
			if(currentCamera == default(SystemInfo.CameraViews)) {
				lapsLabel.Visible = false;
				positionLabel.Visible = false;
				hudData.SetActive(false);
				speedTextMesh.renderer.enabled = true;
				speedUnitTextMesh.renderer.enabled = true;
				nitroBarTransform.renderer.enabled = true;
				nitroBarAlphaTransform.renderer.enabled = true;
				lapsTextMesh.renderer.enabled = !showLaps;
				positionTextMesh.renderer.enabled = !showPosition;
			} else {
				//asphalt
				lapsTextMesh.renderer.enabled = false;
				positionTextMesh.renderer.enabled = false;
				hudData.SetActive(true);
				lapsLabel.Visible = !showLaps;
				positionLabel.Visible = !showPosition;
			}
			
			timeLabel.Visible = !showTime;
			
			if(isPause) {
				EventBus.Instance.Dispacth(this, new PauseEvent(false));
			}

		} catch(Exception e) { 
			ScreenLog.Error(e.Message); 
			ScreenLog.Error(e.StackTrace);
		}
	}
	
}
