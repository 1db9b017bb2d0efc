/*
 * Pauses play by setting Time.timeScale to 0 and builds the pause menu from the
 * "GUI/Json/PauseView" layout. Start uses the widget fields right after BindUi returns: it
 * positions them, slides the five buttons in, and fills the option controls from settings loaded
 * once through SystemInfoDAO. Touch handlers resume, restart or leave the race, or open the
 * options and help panels. activeButton records which button is highlighted, and HideActiveGroup
 * clears that highlight before another button takes over. Option handlers change the shared
 * systemInfo in place, persist it, and push the change to audio or to the vehicle's pilot.
 */
using JsonFx.Json;
using RenreTo.GUI;
using RenreTo.Concurrency;
using System.Collections.Generic;
using RenreTo.Gestures;
using System;
using UnityEngine;










public class Pause : MonoBehaviour {

	
	/// <summary>
	/// The four options tabs; currentVisibleOptionsPanelTab holds one of these, and both tab
	/// switches below branch on it to show or hide the matching control group.
	/// </summary>
	public enum OptionsTab {
		Sound = 0,
		Speed = 1,
		Camera = 2,
		Controls = 3
	}


	
	/// <summary>
	/// Loads settings once in Start and writes systemInfo back whenever an option is committed.
	/// </summary>
	private SystemInfoDAO systemInfoDAO;
	/// <summary>
	/// The single in-memory settings object; every option handler changes this same instance before
	/// persisting it.
	/// </summary>
	private SystemInfo systemInfo;
	/// <summary>
	/// Must match the control group that is currently visible, because
	/// HideCurrentVisibleOptionsPanelTab hides whichever group this names. Start sets it to Sound.
	/// </summary>
	private OptionsTab currentVisibleOptionsPanelTab;


	
	private Container pauseContainer;
	private Slider musicSlider;
	private Slider fxSlider;
	private Group resumeButton;
	private Group restartButton;
	private Group optionsButton;
	private Group helpButton;
	private Group menuButton;
	/// <summary>
	/// The button whose label has the pressed style and whose panel may be open; null until the
	/// first press. HideActiveGroup finds its label from its name, so "OptionsButton" resolves to
	/// "OptionsLabel".
	/// </summary>
	private Group activeButton;
	private Group optionsPanel;
	private Group helpPanel;
	private Group soundControls;
	private Group speedControls;
	private Group cameraControls;
	private Group controlsControls;
	private Toggle kmphControlToggle;
	private Toggle mphControlToggle;
	private Toggle backControlToggle;
	private Toggle asphaltControlToggle;
	private Button controlsControlsFilter;
	private Toggle tiltToSteerModeControlToggle;
	private Toggle tiltAndIconsModeControlToggle;
	private Toggle onScreenControlsModeControlToggle;
	private Toggle tapToSteerModeControlToggle;
	/// <summary>
	/// Dimming overlay; Start fills it with a half-transparent black pixel and the resume path
	/// fades it out.
	/// </summary>
	private Image blackPixel;
	private Image optionsPanelIcon;
	private Image musicSliderFW;
	private Image fxSliderFW;
	private Label optionsPanelTitle;
	private Label soundTab;
	private Label speedTab;
	private Label cameraTab;
	private Label controlsTab;
	/// <summary>
	/// The player's vehicle, found on the "_Player" object; ChangeControlMode swaps its pilot
	/// component.
	/// </summary>
	private RusherVehicle vehicle;

	
	/// <summary>
	/// Converts screen pixels to relative GUI units by the height ratio. For example, a
	/// RelativeHeight of 768 on a 1536-pixel-high screen gives 0.5, so a 200-pixel widget measures
	/// 100 units. It is computed once, when the class is first initialized.
	/// </summary>
	private static float REVERSE_SCALE_FACTOR_Y = (float) GUIManager.RelativeHeight / GUIManager.GetScreenHeight();


	
	/// <summary>
	/// The order matters: time stops first, the UI is bound before any widget is measured, layout
	/// comes before the slide-in animations read offsets, and settings are applied last.
	/// </summary>
	private void Start() {
		vehicle = GameObject.Find("_Player").GetComponent<RusherVehicle>();

		// Freezes scaled time while the menu is open; it goes back to 1 in ResumeGame's callback
		// and before either scene load.
		Time.timeScale = 0.0f;

		CropMarkEffect.Install(0.2f, 0.2f);

		pauseContainer = GUIBinder.BindUi(this, "GUI/Json/PauseView");

		// Restart is shown only when the session holds a race or a quest is active.
		if (SessionManager.Instance.Get<Race>(Constants.RACE) == null && QuestPanel.ActiveQuest == null) {
			restartButton.SetVisibility(Visibility.Gone);
		} else {
			restartButton.SetVisibility(Visibility.Visible);
		}

		// Only when the reference aspect ratio exactly equals the screen's are the panels anchored
		// right, offset by the menu button's width plus 10 units so they sit beside the button
		// column.
		if (GUIManager.RelativeWidth / (float) GUIManager.RelativeHeight == GUIManager.GetScreenWidth() / (float) GUIManager.GetScreenHeight()) {
			optionsPanel.SetRightOffset(menuButton.GetWidthInPixels() * REVERSE_SCALE_FACTOR_Y + 10.0f);
			optionsPanel.SetAnchors(new Widget.Anchors(true, false, true, true));
			helpPanel.SetRightOffset(menuButton.GetWidthInPixels() * REVERSE_SCALE_FACTOR_Y + 10.0f);
			helpPanel.SetAnchors(new Widget.Anchors(true, false, true, true));
		}

		float offset = 0.0f;

		// Splits the height left after two labels into three equal gaps. Example: a 300-pixel
		// group with 60-pixel labels gives (300 - 120) / 3 = 60 pixels, or 30 units at a factor of
		// 0.5. The sliders use 1.6 and 1.52 times that gap.
		offset = (soundControls.GetHeightInPixels() - soundControls.Get<Label>("MusicControlLabel").GetHeightInPixels() * 2.0f) / 3.0f * REVERSE_SCALE_FACTOR_Y;
		soundControls.Get<Label>("MusicControlLabel").SetTopOffset(offset);
		soundControls.Get<Label>("FXControlLabel").SetBottomOffset(offset);
		musicSlider.SetTopOffset(offset * 1.6f);
		musicSliderFW.SetTopOffset(offset * 1.6f);
		fxSlider.SetBottomOffset(offset * 1.52f);
		fxSliderFW.SetBottomOffset(offset * 1.52f);

		// The width left after one label and one slider is divided by 2.6 to get the left margin;
		// the sliders sit 120 units further right than the labels.
		offset = (soundControls.GetWidthInPixels() - (soundControls.Get<Label>("MusicControlLabel").GetWidthInPixels() + musicSlider.GetWidthInPixels())) / 2.6f * REVERSE_SCALE_FACTOR_Y;
		soundControls.Get<Label>("MusicControlLabel").SetLeftOffset(offset);
		soundControls.Get<Label>("FXControlLabel").SetLeftOffset(offset);
		musicSlider.SetLeftOffset(120.0f + offset);
		musicSliderFW.SetLeftOffset(120.0f + offset);
		fxSlider.SetLeftOffset(120.0f + offset);
		fxSliderFW.SetLeftOffset(120.0f + offset);

		// Same vertical spacing as the sound group, applied to the speed labels and toggles.
		offset = (speedControls.GetHeightInPixels() - speedControls.Get<Label>("KMPHControlLabel").GetHeightInPixels() * 2.0f) / 3.0f * REVERSE_SCALE_FACTOR_Y;
		speedControls.Get<Label>("KMPHControlLabel").SetTopOffset(offset);
		speedControls.Get<Label>("MPHControlLabel").SetBottomOffset(offset);
		kmphControlToggle.SetTopOffset(offset * 1.6f);
		mphControlToggle.SetBottomOffset(offset * 1.52f);

		// Same horizontal spacing as the sound group, with a toggle in place of the slider.
		offset = (speedControls.GetWidthInPixels() - (speedControls.Get<Label>("KMPHControlLabel").GetWidthInPixels() + kmphControlToggle.GetWidthInPixels())) / 2.6f * REVERSE_SCALE_FACTOR_Y;
		speedControls.Get<Label>("KMPHControlLabel").SetLeftOffset(offset);
		speedControls.Get<Label>("MPHControlLabel").SetLeftOffset(offset);
		kmphControlToggle.SetLeftOffset(120.0f + offset);
		mphControlToggle.SetLeftOffset(120.0f + offset);

		// Two toggles: the leftover width divided by 2.2 is the margin. The back toggle is
		// anchored left and the asphalt toggle right, so each margin is measured from its own
		// edge.
		offset = (cameraControls.GetWidthInPixels() - backControlToggle.GetWidthInPixels() * 2.0f) / 2.2f * REVERSE_SCALE_FACTOR_Y;
		backControlToggle.SetLeftOffset(offset);
		backControlToggle.SetAnchors(new Widget.Anchors(true, false, true, false));
		asphaltControlToggle.SetRightOffset(offset);
		asphaltControlToggle.SetAnchors(new Widget.Anchors(true, false, true, true));

		// Four toggles in two columns share one margin worked out from a single toggle's width:
		// the left column is offset from the left edge and the right column from the right edge.
		offset = (controlsControls.GetWidthInPixels() - tiltToSteerModeControlToggle.GetWidthInPixels() * 2.0f) / 2.2f * REVERSE_SCALE_FACTOR_Y;
		tiltToSteerModeControlToggle.SetLeftOffset(offset);
		tiltAndIconsModeControlToggle.SetRightOffset(offset);
		onScreenControlsModeControlToggle.SetLeftOffset(offset);
		tapToSteerModeControlToggle.SetRightOffset(offset);

		// The tab row holds four tabs of equal width; the two inner tabs are pushed 151 units plus
		// one third of the leftover width in from the panel edges.
		offset = (optionsPanel.GetWidthInPixels() - speedTab.GetWidthInPixels() * 4.0f) / 3.0f * REVERSE_SCALE_FACTOR_Y;
		speedTab.SetLeftOffset(151.0f + offset);
		cameraTab.SetRightOffset(151.0f + offset);

		// A 1x1 texture; Apply uploads the pixel set by SetPixel so the alpha-0.5 black is
		// actually drawn.
		var blackPixelImage = new Texture2D(1, 1, TextureFormat.ARGB32, false) as Texture;
		var blackPixelColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		((Texture2D) blackPixelImage).SetPixel(0, 0, blackPixelColor);
		((Texture2D) blackPixelImage).Apply();
		blackPixel.SetImage(blackPixelImage);

		// Button labels are shifted right by the resume icon's width minus 6 so the text clears
		// the icon.
		var backButtonOffset = ((resumeButton.Get<Image>("ResumeIcon")).GetWidth().Value - 6.0f);

		// Each button slides from its current offsets to Right = 0 over 0.15 s and plays a click
		// when it arrives. Resume starts at once, and the other four wait 0.15, 0.3, 0.45 and 0.6
		// s, so they arrive one after another.
		var targetResumeButtonOffsets = new Widget.Offsets(resumeButton.GetOffsets());
		targetResumeButtonOffsets.Right.Value = 0.0f;
		((resumeButton.Get<Label>("ResumeLabel"))).SetLeftOffset(backButtonOffset);
		resumeButton.SetWidgetAnimation(new OffsetsAnimation(resumeButton.GetOffsets(), targetResumeButtonOffsets, 0.15f, () => {
			AudioManager.Instance.PlayPauseMenuButton();
		}));

		var targetRestartButtonOffsets = new Widget.Offsets(restartButton.GetOffsets());
		targetRestartButtonOffsets.Right.Value = 0.0f;
		((restartButton.Get<Label>("RestartLabel"))).SetLeftOffset(backButtonOffset);
		restartButton.SetWidgetAnimation(new OffsetsAnimation(restartButton.GetOffsets(), targetRestartButtonOffsets, 0.15f, 0.15f, () => {
			AudioManager.Instance.PlayPauseMenuButton();
		}));

		var targetOptionsButtonOffsets = new Widget.Offsets(optionsButton.GetOffsets());
		targetOptionsButtonOffsets.Right.Value = 0.0f;
		((optionsButton.Get<Label>("OptionsLabel"))).SetLeftOffset(backButtonOffset);
		optionsButton.SetWidgetAnimation(new OffsetsAnimation(optionsButton.GetOffsets(), targetOptionsButtonOffsets, 0.15f, 0.3f, () => {
			AudioManager.Instance.PlayPauseMenuButton();
		}));

		var targetHelpButtonOffsets = new Widget.Offsets(helpButton.GetOffsets());
		targetHelpButtonOffsets.Right.Value = 0.0f;
		((helpButton.Get<Label>("HelpLabel"))).SetLeftOffset(backButtonOffset);
		helpButton.SetWidgetAnimation(new OffsetsAnimation(helpButton.GetOffsets(), targetHelpButtonOffsets, 0.15f, 0.45f, () => {
			AudioManager.Instance.PlayPauseMenuButton();
		}));

		var targetMenuButtonOffsets = new Widget.Offsets(menuButton.GetOffsets());
		targetMenuButtonOffsets.Right.Value = 0.0f;
		((menuButton.Get<Label>("MenuLabel"))).SetLeftOffset(backButtonOffset);
		menuButton.SetWidgetAnimation(new OffsetsAnimation(menuButton.GetOffsets(), targetMenuButtonOffsets, 0.15f, 0.6f, () => {
			AudioManager.Instance.PlayPauseMenuButton();
		}));

		systemInfoDAO = new SystemInfoDAO();
		systemInfo = systemInfoDAO.GetSystemInfo();

		// Matches the Sound group being the one shown first.
		currentVisibleOptionsPanelTab = OptionsTab.Sound;

		musicSlider.SetCurrentValue(systemInfo.MusicVolume);
		fxSlider.SetCurrentValue(systemInfo.SoundVolume);

		// Any unit other than Metric toggles mph, so exactly one speed toggle starts on.
		if (systemInfo.MeasureUnit == SystemInfo.MeasureUnits.Metric) {
			kmphControlToggle.SetToggled(true);
		} else {
			mphControlToggle.SetToggled(true);
		}

		// If the stored view is neither Car nor Asphalt, both camera toggles start off.
		backControlToggle.SetToggled(systemInfo.CameraView == SystemInfo.CameraViews.Car);
		asphaltControlToggle.SetToggled(systemInfo.CameraView == SystemInfo.CameraViews.Asphalt);

		// A mode outside these four leaves every control-mode toggle off.
		if (systemInfo.ControlsMode == SystemInfo.ControlsModes.TiltToSteerMode) {
			tiltToSteerModeControlToggle.SetToggled(true);
		} else if (systemInfo.ControlsMode == SystemInfo.ControlsModes.TiltAndIconsMode) {
			tiltAndIconsModeControlToggle.SetToggled(true);
		} else if (systemInfo.ControlsMode == SystemInfo.ControlsModes.OnScreenControlsMode) {
			onScreenControlsModeControlToggle.SetToggled(true);
		} else if (systemInfo.ControlsMode == SystemInfo.ControlsModes.TapToSteerMode) {
			tapToSteerModeControlToggle.SetToggled(true);
		}
	}

	/// <summary>
	/// Slides every button out to Right = -230, with start delays stepping from 0.15 to 0.75 s. The
	/// game resumes only in the menu button's callback, after the last button has left, and the
	/// overlay fade also lasts 0.75 s.
	/// </summary>
	private void OnResumeButtonTouchBegan(TouchBeganEvent e) {
		HideActiveGroup();

		((resumeButton.Get<Label>("ResumeLabel"))).SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:PauseButtonTitlePress"));

		var targetResumeButtonOffsets = new Widget.Offsets(resumeButton.GetOffsets());
		targetResumeButtonOffsets.Right.Value = -230.0f;
		resumeButton.SetWidgetAnimation(new OffsetsAnimation(resumeButton.GetOffsets(), targetResumeButtonOffsets, 0.15f, 0.15f));
		var targetRestartButtonOffsets = new Widget.Offsets(restartButton.GetOffsets());
		targetRestartButtonOffsets.Right.Value = -230.0f;
		restartButton.SetWidgetAnimation(new OffsetsAnimation(restartButton.GetOffsets(), targetRestartButtonOffsets, 0.15f, 0.3f));
		var targetOptionsButtonOffsets = new Widget.Offsets(optionsButton.GetOffsets());
		targetOptionsButtonOffsets.Right.Value = -230.0f;
		optionsButton.SetWidgetAnimation(new OffsetsAnimation(optionsButton.GetOffsets(), targetOptionsButtonOffsets, 0.15f, 0.45f));
		var targetHelpButtonOffsets = new Widget.Offsets(helpButton.GetOffsets());
		targetHelpButtonOffsets.Right.Value = -230.0f;
		helpButton.SetWidgetAnimation(new OffsetsAnimation(helpButton.GetOffsets(), targetHelpButtonOffsets, 0.15f, 0.6f));
		var targetMenuButtonOffsets = new Widget.Offsets(menuButton.GetOffsets());
		targetMenuButtonOffsets.Right.Value = -230.0f;
		menuButton.SetWidgetAnimation(new OffsetsAnimation(menuButton.GetOffsets(), targetMenuButtonOffsets, 0.15f, 0.75f, () => {
			ResumeGame();
		}));

		blackPixel.SetWidgetAnimation(new FadeOutAnimation(0.75f));

		AudioManager.Instance.PlaySecondaryButton();
	}

	/// <summary>
	/// Crop marks shrink away over 0.2 s. Only when that finishes is the container detached and
	/// time restored, while the HUD is shown right away.
	/// </summary>
	private void ResumeGame() {
		CropMarkEffect.Install(0.0f, 0.2f, () => {
			activeButton = resumeButton;
			pauseContainer.Detach();
			Time.timeScale = 1.0f;
		});

		gameObject.GetComponent<Hud>().ShowHud();
	}

	/// <summary>
	/// Marks Restart as pressed; the confirmation box opens later, through RestartRace's timer.
	/// </summary>
	private void OnRestartButtonTouchBegan(TouchBeganEvent e) {
		HideActiveGroup();

		((restartButton.Get<Label>("RestartLabel"))).SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:PauseButtonTitlePress"));

		RestartRace();

		AudioManager.Instance.PlaySecondaryButton();
	}

	/// <summary>
	/// Opens the confirmation box through a 0.05 s timer rather than calling it directly.
	/// </summary>
	private void RestartRace() {
		var restartRaceTimer = new Timer(new Timer.Handler(RestartRaceTimer), 0.05f);
		restartRaceTimer.Schedule();
	}

	private void RestartRaceTimer(Timer timer) {
		// Setting this lets the cancel path reset the Restart label through HideActiveGroup.
		activeButton = restartButton;

		// A quest restart is chosen only when the session has no race and a quest is active; this
		// picks the message text.
		var isQuest = (SessionManager.Instance.Get<Race>(Constants.RACE) == null && QuestPanel.ActiveQuest != null);

		Messagebox.EnableWidthAdaptable(true);
		Messagebox.Show(isQuest ? "@{Pause.Restart.Quest}" : "@{Pause.Restart.Race}", 
		                Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), 
		                Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), 
		                new Messagebox.ButtonAcceptClicked(OnMessageBoxRestartAcceptClicked), 
		                new Messagebox.ButtonCancelClicked(OnMessageBoxRestartCancelClicked));
	}

	/// <summary>
	/// Time is restored before either path. A quest restarts in place and resumes through
	/// ResumeGame; otherwise the current level is reloaded as a Track scene.
	/// </summary>
	private void OnMessageBoxRestartAcceptClicked() {
		Time.timeScale = 1.0f;

		if (SessionManager.Instance.Get<Race>(Constants.RACE) == null && QuestPanel.ActiveQuest != null) {
			((restartButton.Get<Label>("RestartLabel"))).SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:PauseButtonTitlePress"));

			QuestPanel.ActiveQuest.QuestRestart();
			ResumeGame();
		} else {
			SceneUtils.LoadScene(Application.loadedLevelName, QualityManager.Place.Track, string.Empty);
		}
	}

	/// <summary>
	/// Clears the highlight on the button that opened the box, which RestartRaceTimer set to
	/// Restart.
	/// </summary>
	private void OnMessageBoxRestartCancelClicked() {
		HideActiveGroup();

		AudioManager.Instance.PlaySecondaryButton();
	}

	/// <summary>
	/// A second press while options is already the active button does nothing, so the panel is not
	/// reopened or restyled.
	/// </summary>
	private void OnOptionsButtonTouchBegan(TouchBeganEvent e) {
		if (activeButton != null && activeButton.GetName().Equals("OptionsButton")) {
			return;
		}

		HideActiveGroup();

		((optionsButton.Get<Label>("OptionsLabel"))).SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:PauseButtonTitlePress"));

		ShowOptionsPanel();

		AudioManager.Instance.PlaySecondaryButton();
	}

	/// <summary>
	/// Recording the button first lets HideActiveGroup close this panel later.
	/// </summary>
	private void ShowOptionsPanel() {
		activeButton = optionsButton;
		
		optionsPanel.SetVisibility(Visibility.Visible);
	}

	/// <summary>
	/// Each tab handler follows the same pattern: highlight its own tab, restyle the other three as
	/// plain, set the panel icon, then switch the visible group.
	/// </summary>
	private void OnSoundTabTouchBegan(TouchBeganEvent e) {
		soundTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:VehicleInfoTitle"));
		speedTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));
		cameraTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));
		controlsTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));

		optionsPanelIcon.SetImage("GuiFinal/Pause/SoundIcon");

		ChangeOptionsPanelTab(OptionsTab.Sound);

		AudioManager.Instance.PlaySecondaryButton();
	}

	private void OnSpeedTabTouchBegan(TouchBeganEvent e) {
		soundTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));
		speedTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:VehicleInfoTitle"));
		cameraTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));
		controlsTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));

		optionsPanelIcon.SetImage("GuiFinal/Pause/SpeedIcon");

		ChangeOptionsPanelTab(OptionsTab.Speed);

		AudioManager.Instance.PlaySecondaryButton();
	}

	private void OnCameraTabTouchBegan(TouchBeganEvent e) {
		soundTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));
		speedTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));
		cameraTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:VehicleInfoTitle"));
		controlsTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));

		optionsPanelIcon.SetImage("GuiFinal/Pause/CameraIcon");

		ChangeOptionsPanelTab(OptionsTab.Camera);

		AudioManager.Instance.PlaySecondaryButton();
	}

	private void OnControlsTabTouchBegan(TouchBeganEvent e) {
		soundTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));
		speedTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));
		cameraTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BlackLabelCenterAlign"));
		controlsTab.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:VehicleInfoTitle"));

		optionsPanelIcon.SetImage("GuiFinal/Pause/ControlsIcon");

		ChangeOptionsPanelTab(OptionsTab.Controls);

		AudioManager.Instance.PlaySecondaryButton();
	}

	/// <summary>
	/// Does nothing when the tab is already shown. Otherwise the old group is hidden before the
	/// field changes, because the hide step reads the field to decide which group to hide.
	/// </summary>
	private void ChangeOptionsPanelTab(OptionsTab newVisibleOptionsPanelTab) {
		if (!currentVisibleOptionsPanelTab.Equals(newVisibleOptionsPanelTab)) {
			HideCurrentVisibleOptionsPanelTab();

			currentVisibleOptionsPanelTab = newVisibleOptionsPanelTab;

			switch (currentVisibleOptionsPanelTab) {
				case OptionsTab.Sound: {
					optionsPanelTitle.SetText(Localize.Instance.LocalizeKey("@{Pause.OptionsPanel.Title1}"));
					soundControls.SetVisibility(Visibility.Visible);
					break;
				}
				case OptionsTab.Speed: {
					optionsPanelTitle.SetText(Localize.Instance.LocalizeKey("@{Pause.OptionsPanel.Title2}"));
					speedControls.SetVisibility(Visibility.Visible);
					break;
				}
				case OptionsTab.Camera: {
					optionsPanelTitle.SetText(Localize.Instance.LocalizeKey("@{Pause.OptionsPanel.Title3}"));
					cameraControls.SetVisibility(Visibility.Visible);
					break;
				}
				case OptionsTab.Controls: {
					optionsPanelTitle.SetText(Localize.Instance.LocalizeKey("@{Pause.OptionsPanel.Title4}"));

					// When any joystick names are reported, the controls filter is shown over the
					// mode toggles and a message box explains why, closing any box that is already
					// open first.
					if (Input.GetJoystickNames().Length > 0) {
						controlsControlsFilter.SetVisibility(Visibility.Visible);

						Messagebox.Close();

						Messagebox.EnableTitleBar(true);

						Messagebox.Show("Gamepad connected", "A gamepad is connected, if you wish change the game mode, first disconnect the gamepad.", "Ok", null);
					}

					controlsControls.SetVisibility(Visibility.Visible);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Hides only the group named by currentVisibleOptionsPanelTab; it must run before that field
	/// is overwritten.
	/// </summary>
	private void HideCurrentVisibleOptionsPanelTab() {
		switch (currentVisibleOptionsPanelTab) {
			case OptionsTab.Sound: {
				soundControls.SetVisibility(Visibility.Gone);
				break;
			}
			case OptionsTab.Speed: {
				speedControls.SetVisibility(Visibility.Gone);
				break;
			}
			case OptionsTab.Camera: {
				cameraControls.SetVisibility(Visibility.Gone);
				break;
			}
			case OptionsTab.Controls: {
				controlsControls.SetVisibility(Visibility.Gone);
				break;
			}
		}
	}

	/// <summary>
	/// Fill width maps the value onto the track, less 10 units of padding, then subtracts 2 units
	/// and clamps at 0. Example: width 200, factor 0.5, range 1, value 0.5 gives 0.5 × 195 − 1 =
	/// 96.5. Volume changes live, but it is persisted only when the touch ends.
	/// </summary>
	private void OnMusicSliderValueChange(float oldValue, float newValue) {
		var relativeWidth = Math.Max(0.0f, newValue * (musicSlider.GetWidth().Value - 10.0f * REVERSE_SCALE_FACTOR_Y) / musicSlider.GetRightValue() - (2.0f * REVERSE_SCALE_FACTOR_Y));
		musicSliderFW.SetWidth(relativeWidth);

		systemInfo.MusicVolume = musicSlider.GetCurrentValue();

		MusicManager.Instance.SetMusicVolume(systemInfo.MusicVolume);
	}

	/// <summary>
	/// Persists once, when the finger lifts, rather than on every value change during a drag.
	/// </summary>
	private void OnMusicSliderTouchEnded(TouchEndedEvent e) {
		systemInfoDAO.Persist(systemInfo);

		MusicManager.Instance.SetMusicVolume(systemInfo.MusicVolume);
	}

	/// <summary>
	/// Same fill-width mapping as the music slider, applied to sound effects.
	/// </summary>
	private void OnFXSliderValueChange(float oldValue, float newValue) {
		var relativeWidth = Math.Max(0.0f, newValue * (fxSlider.GetWidth().Value - 10.0f * REVERSE_SCALE_FACTOR_Y) / fxSlider.GetRightValue() - (2.0f * REVERSE_SCALE_FACTOR_Y));
		fxSliderFW.SetWidth(relativeWidth);

		systemInfo.SoundVolume = fxSlider.GetCurrentValue();

		AudioFXs.Instance.SetSFXVolume(systemInfo.SoundVolume);
	}

	/// <summary>
	/// Plays a click at the new effects volume, then persists the setting.
	/// </summary>
	private void OnFXSliderTouchEnded(TouchEndedEvent e) {
		AudioManager.Instance.PlayPauseMenuButton();

		systemInfoDAO.Persist(systemInfo);

		AudioFXs.Instance.SetSFXVolume(systemInfo.SoundVolume);
	}

	/// <summary>
	/// Only turning the toggle on changes and persists the unit; turning it off does nothing here.
	/// </summary>
	private void OnKMPHControlToggled(Toggle source) {
		AudioManager.Instance.PlayPauseMenuButton();

		if (source.IsToggled()) {
			systemInfo.MeasureUnit = SystemInfo.MeasureUnits.Metric;
			systemInfoDAO.Persist(systemInfo);
		}
	}

	private void OnMPHControlToggled(Toggle source) {
		AudioManager.Instance.PlayPauseMenuButton();

		if (source.IsToggled()) {
			systemInfo.MeasureUnit = SystemInfo.MeasureUnits.Imperial;
			systemInfoDAO.Persist(systemInfo);
		}
	}

	/// <summary>
	/// Keeps exactly one camera toggle on. Turning one on turns the other off, and turning one off
	/// while the other is also off switches the other back on.
	/// </summary>
	private void OnBackControlToggled(Toggle source) {
		AudioManager.Instance.PlayPauseMenuButton();

		if (source.IsToggled()) {
			asphaltControlToggle.SetToggled(false);
			systemInfo.CameraView = SystemInfo.CameraViews.Car;
			systemInfoDAO.Persist(systemInfo);
		} else if (!asphaltControlToggle.IsToggled()) {
			asphaltControlToggle.SetToggled(true);
		}
	}

	private void OnAsphaltControlToggled(Toggle source) {
		AudioManager.Instance.PlayPauseMenuButton();

		if (source.IsToggled()) {
			backControlToggle.SetToggled(false);
			systemInfo.CameraView = SystemInfo.CameraViews.Asphalt;
			systemInfoDAO.Persist(systemInfo);
		} else if (!backControlToggle.IsToggled()) {
			backControlToggle.SetToggled(true);
		}
	}

	/// <summary>
	/// Each mode handler persists the mode only when its toggle turns on, but always calls
	/// ChangeControlMode, which reads the toggles themselves.
	/// </summary>
	private void OnTiltToSteerModeControlToggled(Toggle source) {
		AudioManager.Instance.PlayPauseMenuButton();

		if (source.IsToggled()) {
			systemInfo.ControlsMode = SystemInfo.ControlsModes.TiltToSteerMode;
			systemInfoDAO.Persist(systemInfo);
		}

		ChangeControlMode();
	}

	private void OnTiltAndIconsModeControlToggled(Toggle source) {
		AudioManager.Instance.PlayPauseMenuButton();

		if (source.IsToggled()) {
			systemInfo.ControlsMode = SystemInfo.ControlsModes.TiltAndIconsMode;
			systemInfoDAO.Persist(systemInfo);
		}

		ChangeControlMode();
	}

	private void OnOnScreenControlsModeControlToggled(Toggle source) {
		AudioManager.Instance.PlayPauseMenuButton();

		if (source.IsToggled()) {
			systemInfo.ControlsMode = SystemInfo.ControlsModes.OnScreenControlsMode;
			systemInfoDAO.Persist(systemInfo);
		}

		ChangeControlMode();
	}

	private void OnTapToSteerModeControlToggled(Toggle source) {
		AudioManager.Instance.PlayPauseMenuButton();

		if (source.IsToggled()) {
			systemInfo.ControlsMode = SystemInfo.ControlsModes.TapToSteerMode;
			systemInfoDAO.Persist(systemInfo);
		}

		ChangeControlMode();
	}

	/// <summary>
	/// Looks up the current pilot under TapToSteerPilot.NAME; if none is found, the saved mode is
	/// left unapplied. The new pilot is chosen from the first toggle that is on, in the order tap,
	/// tilt, tilt and icons, on-screen. It inherits Maneuverability and Pilot, the old pilot is
	/// removed before the new one is added, and the new pilot is initialized last.
	/// </summary>
	private void ChangeControlMode() {
		IRusherVehiclePilot pilot = null;
		IRusherVehiclePilot newPilot = null;

		pilot = vehicle.Get<IRusherVehiclePilot>(TapToSteerPilot.NAME);

		if (pilot == null) {
			return;
		}

		if (tapToSteerModeControlToggle.IsToggled()) {
			newPilot = new TapToSteerPilot();
		} else if (tiltToSteerModeControlToggle.IsToggled()) {
			newPilot = new TiltToSteerPilot();
		} else if (tiltAndIconsModeControlToggle.IsToggled()) {
			newPilot = new TiltAndIconsPilot();

		} else if (onScreenControlsModeControlToggle.IsToggled()) {
			newPilot = new OnScreenControlsPilot();
		}

		if (newPilot == null) {
			return;
		}

		newPilot.Maneuverability = pilot.Maneuverability;
		newPilot.Pilot = pilot.Pilot;

		vehicle.Remove(pilot);
		vehicle.Add(newPilot);

		newPilot.Initialize();
	}

	/// <summary>
	/// Same guard as Options, except that the click sound plays before the guard, so an ignored
	/// press still clicks. A press that gets through plays it twice.
	/// </summary>
	private void OnHelpButtonTouchBegan(TouchBeganEvent e) {
		AudioManager.Instance.PlaySecondaryButton();

		if (activeButton != null && activeButton.GetName().Equals("HelpButton")) {
			return;
		}

		HideActiveGroup();

		((helpButton.Get<Label>("HelpLabel"))).SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:PauseButtonTitlePress"));

		ShowHelpPanel();

		AudioManager.Instance.PlaySecondaryButton();
	}

	private void ShowHelpPanel() {
		activeButton = helpButton;

		helpPanel.SetVisibility(Visibility.Visible);
	}

	/// <summary>
	/// Clears any open panel, marks Menu as pressed, then asks for confirmation through a 0.05 s
	/// timer.
	/// </summary>
	private void OnMenuButtonTouchBegan(TouchBeganEvent e) {
		AudioManager.Instance.PlayPauseMenuButton();

		HideActiveGroup();

		((menuButton.Get<Label>("MenuLabel"))).SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:PauseButtonTitlePress"));

		GoToGarage();
	}

	private void GoToGarage() {
		var goToGarageTimer = new Timer(new Timer.Handler(GoToGarageTimer), 0.05f);
		goToGarageTimer.Schedule();
	}

	private void GoToGarageTimer(Timer timer) {
		// Lets the cancel path reset the Menu label.
		activeButton = menuButton;
		
		Messagebox.EnableWidthAdaptable(true);
		Messagebox.Show("@{Pause.GoToMenu.Question}", 
		                Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), 
		                Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), 
		                new Messagebox.ButtonAcceptClicked(OnMessageBoxMenuAcceptButtonClicked), 
		                new Messagebox.ButtonCancelClicked(OnMessageBoxMenuCancelButtonClicked));
	}

	/// <summary>
	/// Restores time and removes the race entry from the session before loading the "_Garage"
	/// scene.
	/// </summary>
	private void OnMessageBoxMenuAcceptButtonClicked() {
		Time.timeScale = 1.0f;

		SessionManager.Instance.Remove(Constants.RACE);
		SceneUtils.LoadScene("_Garage", QualityManager.Place.Garage, string.Empty);
	}

	private void OnMessageBoxMenuCancelButtonClicked() {
		HideActiveGroup();
	}

	/// <summary>
	/// Restores the normal style on the active button's label, using its name with "Button" removed
	/// plus "Label" ("HelpButton" becomes "HelpLabel"), and hides the help or options panel if that
	/// button owns one. activeButton is not cleared here.
	/// </summary>
	private void HideActiveGroup() {
		if (activeButton != null) {
			((activeButton.Get<Label>(activeButton.GetName().Replace("Button", string.Empty) + "Label"))).SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:PauseButtonTitle"));

			if (activeButton.GetName().Equals(helpButton.GetName())) {
				helpPanel.SetVisibility(Visibility.Gone);
			}

			if (activeButton.GetName().Equals(optionsButton.GetName())) {
				optionsPanel.SetVisibility(Visibility.Gone);
			}
		}
	}
}
