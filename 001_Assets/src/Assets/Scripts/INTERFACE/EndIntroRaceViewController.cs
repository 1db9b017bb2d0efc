/*
 * Drives the end-of-race screen for the intro race. Awake registers the instance and binds the
 * JSON layout. A finish event for the human vehicle freezes the car, switches the camera, stops
 * its sounds and fills the position and time labels. ShowFinished then animates the bars, labels
 * and buttons. If story 2 has not been stored, it also updates achievements and shows a story
 * dialog whose close path stores the story and loads the garage.
 */
using UnityEngine;

using RenreTo.Concurrency;
using RenreTo.GUI;

using JsonFx.Json;

using System;
using System.Collections.Generic;

public class EndIntroRaceViewController : MonoBehaviour {
	
	public static EndIntroRaceViewController Instance { get; private set; }
	
	#region Structure
	
	private CameraSwitch camSwitch;
	
	private Group bottomBar;
	private Group topBar;
	private Image playerIcon;
	private Image positionIcon;
	private Image gatheredMoneyIcon;
	private Button restartRaceButton;
	private Button	abandonRaceButton;
	private Button nextRaceButton;
	
	private Label finished;
	private Label playerLabel;
	private Label playerPosition;
	private Label playerPlace;
	private Label raceTimeLabel;
	private Label	gatheredMoneyLabel;
	private Image cheetahLogo;

	private bool playerWon;
	#endregion
	

	void Awake() {
		Instance = this;
		// The returned container is not kept; the widget fields are assigned nowhere else in this
		// class.
		var container = GUIBinder.BindUi(this, "GUI/Json/EndRaceView");
	}

	/// <summary>
	/// View animation. 
	/// </summary>
	/// <param name="timer">Timer.</param>
	private void ShowFinished(Timer timer) {
		
		CropMarkEffect.Install(0.23f, 1.5f);

		SequenceAnimations aniSequence = new SequenceAnimations();
		aniSequence.Add(new FadeInAnimation(0.5f));
		aniSequence.Add(new FadeOutAnimation(0.5f, 4f));
		finished.SetWidgetAnimation(aniSequence);

		// Both bars bounce to a zero bottom or top offset.
		Widget.Offsets newBottomOffset = new Widget.Offsets(bottomBar.GetOffsets());
		newBottomOffset.Bottom.Value = 0;
		bottomBar.SetWidgetAnimation(new DampedBounceAnimation(bottomBar.GetOffsets(), newBottomOffset, 1f, 1f));

		Widget.Offsets newTopOffset = new Widget.Offsets(topBar.GetOffsets());
		newTopOffset.Top.Value = 0;
		topBar.SetWidgetAnimation(new DampedBounceAnimation(topBar.GetOffsets(), newTopOffset, 1f, 1f));

		playerIcon.SetVisibility(Visibility.Visible);
		positionIcon.SetTopOffset(20);
		
		playerLabel.SetVisibility(Visibility.Visible);
		playerPosition.SetTopOffset(23);
		playerPlace.SetTopOffset(23);

		gatheredMoneyIcon.SetVisibility(Visibility.Visible);
		gatheredMoneyLabel.SetVisibility(Visibility.Visible);
		
		raceTimeLabel.SetWidgetAnimation(new FadeInAnimation(0.5f, 1.5f));


		float buttonWidthPixels = nextRaceButton.GetWidthInPixels();
		// Spaces three equal buttons with four equal gaps, then converts to GUI units. For
		// example, a screen 1280 wide with 200-pixel buttons gives (1280 - 600) / 4 = 170; at
		// scale 1 the left offsets become 170, 540 and 910.
		float baseOffset = (GUIManager.GetScreenWidth() - buttonWidthPixels*3)/4 * REVERSE_SCALE_FACTOR_Y;

		Widget.Offsets newRestartButtonOffset = new Widget.Offsets(restartRaceButton.GetOffsets());
		newRestartButtonOffset.Left.Value = baseOffset;
		Widget.Offsets newAbandonButtonOffset = new Widget.Offsets(abandonRaceButton.GetOffsets());
		newAbandonButtonOffset.Left.Value = baseOffset*2 + buttonWidthPixels*REVERSE_SCALE_FACTOR_Y;
		Widget.Offsets newNextRaceButtonOffset = new Widget.Offsets(nextRaceButton.GetOffsets());
		newNextRaceButtonOffset.Left.Value = baseOffset*3 + buttonWidthPixels*2*REVERSE_SCALE_FACTOR_Y;
		
		nextRaceButton.SetWidgetAnimation(new OffsetsAnimation(nextRaceButton.GetOffsets(),
		                                                       newNextRaceButtonOffset,
		                                                       0.25f,
		                                                       1.5f));
		
		abandonRaceButton.SetWidgetAnimation(new OffsetsAnimation(abandonRaceButton.GetOffsets(),
		                                                          newAbandonButtonOffset,
		                                                          0.15f,
		                                                          1.8f));
		
		restartRaceButton.SetWidgetAnimation(new OffsetsAnimation(restartRaceButton.GetOffsets(),
		                                                          newRestartButtonOffset,
		                                                          0.05f,
		                                                          2f));
		
	}
	
	/// <summary>
	/// Converts screen pixels to GUI units, for example 768 / 1536 = 0.5. It is evaluated once at
	/// type initialisation, so later screen size changes are not reflected.
	/// </summary>
	private static float REVERSE_SCALE_FACTOR_Y = (float) GUIManager.RelativeHeight/GUIManager.GetScreenHeight();

	private static float BUTTON_SCALE_SIZE = 2;
	
	public void OnIndividualRaceFinishEvent(object source, IndividualRaceFinishEvent evt) {
		if(evt.Vehicle.IsHuman) {
			// Freezing X/Z position and Y rotation keeps the car in place on the result screen.
			evt.Vehicle.Rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;

			if (camSwitch == null) {
				// The camera switch is looked up on first use and cached afterwards.
				camSwitch = FindObjectOfType(typeof(CameraSwitch)) as CameraSwitch;
			}
			camSwitch.Switch(SystemInfo.CameraViews.Car);

			// Once the race is over, stop the car sounds so they don't interrupt anything,
			// such as the dialog that follows
			var sounds = evt.Vehicle.Get<IRusherVehicleSounds>(RusherVehicleSounds.NAME);
			if (sounds != null) {
				sounds.StopSound();
			}
			
			PlayerCar car = evt.Vehicle.Transform.gameObject.GetComponent<PlayerCar>();
			
			positionIcon.SetVisibility(Visibility.Inherit);
			playerPlace.SetVisibility(Visibility.Inherit);
			playerPosition.SetVisibility(Visibility.Inherit);

			// evt.Position must run from 1 to the number of comma-separated entries, or the index
			// throws; position 1 uses the first suffix.
			string[] places = Localize.Instance.LocalizeKey("@{EndRace.Places}").Split(',');
			playerPosition.SetText(evt.Position + places[evt.Position-1]);
			// Places the position text 7 pixels right of the icon, converted to GUI units.
			playerPosition.SetLeftOffset((positionIcon.GetLeftOffset() + positionIcon.GetWidthInPixels() + 7) * REVERSE_SCALE_FACTOR_Y);

			// Only the top three positions replace the headline text; others keep the bound text.
			if (evt.Position <= 3) {
				
				finished.SetText(evt.Position + places[evt.Position-1] + " " + Localize.Instance.LocalizeKey("@{EndRace.Place}"));
			} 
			
			playerPlace.SetLeftOffset((playerPosition.GetLeftOffset() + playerPosition.GetWidthInPixels() + 10) * REVERSE_SCALE_FACTOR_Y);

			TimeSpan time = TimeSpan.FromSeconds(evt.Time);
			// For example, 83.456 seconds shows as "01:23.4". Minutes excludes hours, so 3700
			// seconds shows as "01:40.0".
			raceTimeLabel.SetText(string.Format ("{0:D2}:{1:D2}.{2:D1}", time.Minutes, time.Seconds, time.Milliseconds / 100));
			 
			ShowFinished(null);  

			StoryDAO daoFinal = new StoryDAO();
			
			// A missing story 2 record marks the first completion, so achievements and the dialog
			// run only until it is persisted.
			if (daoFinal.GetStory(2) == null ) {

				
				Singleton<AchievementManager>.Instance.SetProgress(1, 100);
				// Adds 3.45 to achievement 24's current progress instead of setting it.
				Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45d);
				
				NewStoryDialog.Show(2, 2, (pageindex) =>
				{
					// Only a negative page index from the dialog persists the story, clears the
					// race session and loads the garage; other indices do nothing.
					if (pageindex < 0) {
						Story s = new Story(2);			
						daoFinal.Persist(s);
						SessionManager.Instance.Remove(Constants.RACE);
						Application.LoadLevel ("_Garage");
					}
				}, new string[0]);
			}
		}
	}
}
