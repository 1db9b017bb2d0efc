/*
 * Shows the end-of-race screen for the human driver and applies that race's outcome to saved
 * progress. OnIndividualRaceFinishEvent does most of the work: it works out the prize money,
 * updates mode states, achievements, leaderboards and story dialogs, lays out the labels, and then
 * calls ShowFinished to animate the bars, money counter and buttons into place. Session keys RACE,
 * CHALLENGE_DATA, QUICKRACE and LOSE_RACE_COUNT are read and changed throughout, and the button
 * handlers remove RACE and/or CHALLENGE_DATA before loading another scene. When an asynchronous
 * challenge is present, money, story progress and restarting are skipped and the result goes to
 * SendChallengeResult instead.
 */
using RenreTo.Concurrency;
using RenreTo.GUI;
using RenreTo.Gestures;
using System;
using System.Collections.Generic;
using Fusion.Social;
using UnityEngine;
using UnityEngine.Advertisements;

public class EndRaceViewController : MonoBehaviour
{
	#region FIELDS
	/// <summary>
	/// Looked up on the first human finish and cached, so later finishes skip the scene search.
	/// </summary>
	private CameraSwitch camSwitch;
	private Group bottomBar;
	private Group topBar;
	private Image positionIcon;
	private Button restartRaceButton;
	private Button abandonRaceButton;
	private Button nextRaceButton;
	private Button getDoubleReward;
	private Label finished;
	private Label playerPosition;
	private Label playerPlace;
	private Label playerLabel;
	private Label gatheredMoneyLabel;
	private Label raceTimeLabel;
	private Image cheetahLogo;
	/// <summary>
	/// Prize for the last finish: base reward by position plus money picked up by the car. It is
	/// persisted once at the finish and added again if a rewarded video plays to the end.
	/// </summary>
	private int gatheredMoney;
	/// <summary>
	/// Becomes true only on a first place outside quick race and challenge mode, because
	/// EnableNextRace returns true on every path; the Next handlers and the disabled Next texture
	/// depend on it.
	/// </summary>
	private bool playerWon;
	#endregion

	#region VARIABLES
	/** 
	 * The singleton instance.	 
	 */	
	public static EndRaceViewController Instance { get; private set; }
	#endregion
	#region METHODS
	/** <inheritdoc /> */
	private void Awake()
	{
		// Set before binding, so other code can reach this view once Awake has run.
		Instance = this;
		// Receives this instance and the layout resource path; the widget fields used below are
		// read throughout but not assigned anywhere in this class.
		GUIBinder.BindUi(this, "GUI/Json/EndRaceView");
	}

	/** <inheritdoc /> */
	private void OnDestroy()
	{
	}
	#endregion

	#region EVENT HANDLER
	/// <summary>
	/// Called last by the finish handler, after every label text and visibility has been set, so
	/// the animations reveal the final content.
	/// </summary>
	private void ShowFinished (Timer timer, AsyncChallenge challenge)
	{
		CropMarkEffect.Install(0.23f,1.5f);
		// Challenge finishes skip the fading "finished" banner and the money count-up, since no
		// money is awarded in that mode.
		if(challenge == null)
		{
			SequenceAnimations finishedSequenceAnimations = new SequenceAnimations();
			finishedSequenceAnimations.Add(new FadeInAnimation(0.5f));
			finishedSequenceAnimations.Add(new FadeOutAnimation(0.5f, 4.0f));
			this.finished.SetWidgetAnimation(finishedSequenceAnimations, null);
		}

		// The double-reward button is touched only once story 14 exists; otherwise its visibility
		// is left as it was.
		if (new StoryDAO().GetStory(14) != null) 
		{
			this.getDoubleReward.SetVisibility ( challenge == null ? Visibility.VISIBLE : Visibility.INVISIBLE );
		}
		
		// Each bar animates from its current offsets to a copy with only the bottom (or top) edge
		// at zero, so the other edges keep their values.
		Widget.Offsets bottomBarToVisibilityOffset = new Widget.Offsets(this.bottomBar.GetOffsets());
		bottomBarToVisibilityOffset.Bottom.Value = 0.0f;
		this.bottomBar.SetWidgetAnimation(new DampedBounceAnimation(this.bottomBar.GetOffsets(), bottomBarToVisibilityOffset, 1, 1), null);

		Widget.Offsets topBarToVisibilityOffset = new Widget.Offsets(this.topBar.GetOffsets());
		topBarToVisibilityOffset.Top.Value = 0.0f;
		this.topBar.SetWidgetAnimation(new DampedBounceAnimation(this.topBar.GetOffsets(), topBarToVisibilityOffset, 1, 1), null);

		if(challenge == null)
		{
			SequenceAnimations moneyAnim = new SequenceAnimations();
			moneyAnim.Add(new FadeInAnimation(0.5f, 1.5f));
			// Counts the label up from 0 to gatheredMoney with a "$" prefix, after the fade-in in
			// the same sequence.
			moneyAnim.Add(new CountDownAnimation(0, gatheredMoney, "$", string.Empty, 1, 0));
			this.gatheredMoneyLabel.SetWidgetAnimation(moneyAnim, null);
		}

		this.raceTimeLabel.SetWidgetAnimation(new FadeInAnimation(0.5f, 1.5f), null);

		float buttonsWidth = this.nextRaceButton.GetWidthInPixels();
		// Splits the leftover screen width into four equal gaps around three buttons of the Next
		// button's width. For example, with a 1000 px screen and 200 px buttons the gap is (1000 -
		// 600) / 4 = 100 px, so with a scale factor of 1 the left edges are 100, 400 and 700.
		// REVERSE_SCALE_FACTOR_Y is RelativeHeight / screen height and turns pixels into offset
		// units.
		float gutterWidth = (((float)GUIManager.GetScreenWidth() - (buttonsWidth*3.0f))/4.0f)*REVERSE_SCALE_FACTOR_Y;

		Widget.Offsets restartRaceButtonOffset = new Widget.Offsets(this.restartRaceButton.GetOffsets());
		restartRaceButtonOffset.Left.Value = gutterWidth;
		Widget.Offsets abandonRaceButtonOffset = new Widget.Offsets(this.abandonRaceButton.GetOffsets());
		abandonRaceButtonOffset.Left.Value = gutterWidth*2.0f + (buttonsWidth*REVERSE_SCALE_FACTOR_Y);
		Widget.Offsets nextRaceButtonOffset = new Widget.Offsets(this.nextRaceButton.GetOffsets());
		nextRaceButtonOffset.Left.Value = gutterWidth*3.0f + ((buttonsWidth*2.0f)*REVERSE_SCALE_FACTOR_Y);
			
		// The delays are staggered at 1.5, 1.8 and 2.0 seconds, so the buttons slide in one after
		// another from right to left.
		this.nextRaceButton.SetWidgetAnimation(new OffsetsAnimation(this.nextRaceButton.GetOffsets(), nextRaceButtonOffset, 0.25f, 1.5f), null);
		this.abandonRaceButton.SetWidgetAnimation(new OffsetsAnimation(this.abandonRaceButton.GetOffsets(), abandonRaceButtonOffset, 0.15f, 1.8f), null);
		this.restartRaceButton.SetWidgetAnimation(new OffsetsAnimation(this.restartRaceButton.GetOffsets(), restartRaceButtonOffset, 0.05f, 2.0f), null);
	}
	
	/// <summary>
	/// The rewarded video zone must be ready; otherwise the player sees the limit-reached message
	/// and nothing is granted.
	/// </summary>
	private void OnGetDoubleRewardTouchBegan(TouchBeganEvent e)
	{
		if (Advertisement.isReady("rewardedVideoZone"))
		{
			Advertisement.Show("rewardedVideoZone", new ShowOptions()
			{
				pause = true,
				resultCallback = delegate(ShowResult result)
				{
					// Only a video watched to the end pays out; skipped or failed results do
					// nothing.
					if (result == ShowResult.Finished)
					{
						this.getDoubleReward.SetWidgetAnimation(new FadeOutAnimation(0.0f), null);

						Player player = new SystemInfoDAO().GetPlayer();
						// Adds gatheredMoney a second time on top of the amount already saved at
						// the finish. For example, 150 earned becomes 300 in total.
						player.Money += this.gatheredMoney;
						PlayerDAO playerDao = new PlayerDAO();
						playerDao.Persist(player);
						
						Messagebox.EnableTitleBar(true);
						Messagebox.EnableWidthAdaptable(true);
						Messagebox.Show(
							"@{EndRace.VideoReward.Complete.Title}",
							Localize.Instance.LocalizeKey("@{EndRace.VideoReward.Complete.Message}"),
							Localize.Instance.LocalizeKey("@{Strings.Ok}").ToUpper(),
							null
						);
					}
				}
			});
		}
		else
		{
			Messagebox.EnableTitleBar(true);
			Messagebox.EnableWidthAdaptable(true);
			Messagebox.Show(
				"@{EndRace.VideoReward.LimitReached}",
				Localize.Instance.LocalizeKey("@{EndRace.VideoReward.LimitReached.Message}"),
				Localize.Instance.LocalizeKey("@{Strings.Ok}").ToUpper(),
				null
			);
		}
	}

	// Restart button
	private static float REVERSE_SCALE_FACTOR_Y = (float)GUIManager.RelativeHeight / (float)GUIManager.GetScreenHeight();
	/// <summary>
	/// A pressed button shrinks by this many pixels and shifts its top and left offsets by half of
	/// it, so its centre stays in place; the matching TouchEnded handler undoes both.
	/// </summary>
	private static float BUTTON_SCALE_SIZE = 2;
	private void OnTouchBeganRestart(TouchBeganEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		// Checks the same condition as OnTouchEndedRestart, so the shrink and the grow always
		// happen as a pair and restart never happens during a challenge.
		if(challenge != null)
		{
			return;
		}

		this.restartRaceButton.SetSize(this.restartRaceButton.GetWidthInPixels() - BUTTON_SCALE_SIZE, this.restartRaceButton.GetHeightInPixels() - BUTTON_SCALE_SIZE, true);
		this.restartRaceButton.SetTopOffset((this.restartRaceButton.GetTopOffset() + BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);
		this.restartRaceButton.SetLeftOffset ((this.restartRaceButton.GetLeftOffset() + BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);
	}
	
	/// <summary>
	/// Unlike Restart and Next, Abandon has no condition, so it reacts during challenges and after
	/// a loss.
	/// </summary>
	private void OnTouchBeganAbandon(TouchBeganEvent e)
	{
		this.abandonRaceButton.SetSize(this.abandonRaceButton.GetWidthInPixels() - BUTTON_SCALE_SIZE, this.abandonRaceButton.GetHeightInPixels() - BUTTON_SCALE_SIZE, true);
		this.abandonRaceButton.SetTopOffset((this.abandonRaceButton.GetTopOffset() + BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);
		this.abandonRaceButton.SetLeftOffset ((this.abandonRaceButton.GetLeftOffset() + BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);
	}
	
	/// <summary>
	/// Next only reacts after a saved win, matching the check in OnTouchEndedNext.
	/// </summary>
	private void OnTouchBeganNext(TouchBeganEvent e)
	{
		if(!this.playerWon)
		{
			return;
		}

		this.nextRaceButton.SetSize(this.nextRaceButton.GetWidthInPixels() - BUTTON_SCALE_SIZE, this.nextRaceButton.GetHeightInPixels() - BUTTON_SCALE_SIZE, true);
		this.nextRaceButton.SetTopOffset((this.nextRaceButton.GetTopOffset() + BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);
		this.nextRaceButton.SetLeftOffset ((this.nextRaceButton.GetLeftOffset() + BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);
	}
	
	private void OnTouchEndedRestart(TouchEndedEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		if(challenge != null)
		{
			return;
		}

		this.restartRaceButton.SetSize(this.restartRaceButton.GetWidthInPixels() + BUTTON_SCALE_SIZE, this.restartRaceButton.GetHeightInPixels() + BUTTON_SCALE_SIZE, true);
		this.restartRaceButton.SetTopOffset((this.restartRaceButton.GetTopOffset() - BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);
		this.restartRaceButton.SetLeftOffset((this.restartRaceButton.GetLeftOffset() - BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);

		// The reloaded track starts without challenge data; the current race stays in the session,
		// so the same race is played again.
		SessionManager.Instance.Remove(Constants.CHALLENGE_DATA);

		// Reloads the scene that is loaded right now, so the restart runs on the same track scene.
		SceneUtils.LoadScene(Application.loadedLevelName, QualityManager.Place.Track, string.Empty);
	}

	private void OnTouchEndedNext(TouchEndedEvent e)
	{
		if (!this.playerWon)
		{
			return;
		}
		
		this.nextRaceButton.SetSize(this.nextRaceButton.GetWidthInPixels() + BUTTON_SCALE_SIZE, this.nextRaceButton.GetHeightInPixels() + BUTTON_SCALE_SIZE, true);
		this.nextRaceButton.SetTopOffset((this.nextRaceButton.GetTopOffset() - BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);
		this.nextRaceButton.SetLeftOffset((this.nextRaceButton.GetLeftOffset() - BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);

		Race race = SessionManager.Instance.Get<Race>(Constants.RACE);
		// After the last race the achievements are updated and the credits scene is loaded,
		// instead of looking up a following race.
		if (new RaceDAO().IsLastRace (race))
		{
			// Sets achievement 10 to 100 and adds 3.45 to achievement 24; these run on every
			// win-then-Next on the last race.
			Singleton<AchievementManager>.Instance.SetProgress(10, 100f);
			Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);

			SessionManager.Instance.Remove(Constants.RACE);
			SessionManager.Instance.Remove(Constants.CHALLENGE_DATA);
			
			SceneUtils.LoadScene("Credits", QualityManager.Place.Garage, string.Empty);
		}
		else
		{
			// If no race with the next order exists, the press has no effect and the session is
			// left as it was.
			Race nextRace = GetNextRace();
			if (nextRace == null)
			{
				return;
			}

			SessionManager.Instance.Remove(Constants.CHALLENGE_DATA);
			
			SceneUtils.LoadRace(nextRace);
		}
	}
	
	private void OnTouchEndedAbandon(TouchEndedEvent e)
	{
		this.abandonRaceButton.SetSize(this.abandonRaceButton.GetWidthInPixels() + BUTTON_SCALE_SIZE, this.abandonRaceButton.GetHeightInPixels() + BUTTON_SCALE_SIZE, true);
		this.abandonRaceButton.SetTopOffset((this.abandonRaceButton.GetTopOffset() - BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);
		this.abandonRaceButton.SetLeftOffset((this.abandonRaceButton.GetLeftOffset() - BUTTON_SCALE_SIZE * 0.5f) * REVERSE_SCALE_FACTOR_Y);
		
		// Both keys are cleared so the garage opens with no race or challenge selected.
		SessionManager.Instance.Remove(Constants.RACE);
		SessionManager.Instance.Remove(Constants.CHALLENGE_DATA);
		
		SceneUtils.LoadScene("_Garage", QualityManager.Place.Garage, string.Empty);
	}

	/// <summary>
	/// Only the human vehicle's finish is handled; AI finishes pass through untouched.
	/// </summary>
	public void OnIndividualRaceFinishEvent(object source, IndividualRaceFinishEvent evt)
	{
		if(evt.Vehicle.IsHuman)
		{
			// Freezes X and Z position and Y rotation so the car can no longer drive or turn while
			// the screen is up.
			evt.Vehicle.Rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
			if(this.camSwitch == null)
			{
				this.camSwitch = GameObject.FindObjectOfType(typeof(CameraSwitch)) as CameraSwitch;
			}
			this.camSwitch.Switch(SystemInfo.CameraViews.Car);

			this.playerLabel.SetText(GetPilotName(evt.Vehicle));
			// Places the name 7 px to the right of the position icon, converted to offset units.
			this.playerLabel.SetLeftOffset((this.positionIcon.GetLeftOffset() + this.positionIcon.GetWidthInPixels() + 7) * REVERSE_SCALE_FACTOR_Y);
			IRusherVehicleSounds iVehicleSound = evt.Vehicle.Get<IRusherVehicleSounds>(RusherVehicleSounds.NAME);
			if(iVehicleSound != null)
				iVehicleSound.StopSound();

			Race race = SessionManager.Instance.Get<Race>(Constants.RACE);
			// The money is reset on each finish, so a position with no prize (4th and below, or
			// 2nd and 3rd outside Simple) starts from 0 before the pickup money is added.
			this.gatheredMoney = 0;
			// Counted on every story-mode finish and set back to 0 only on a non-challenge win, so
			// it holds the number of finishes since the last win.
			if(!SessionManager.Instance.Get<bool>(Constants.QUICKRACE)) {
				SessionManager.Instance.Set(Constants.LOSE_RACE_COUNT, SessionManager.Instance.Get<int>(Constants.LOSE_RACE_COUNT) + 1, true);
			}

			StoreDAO storeDAO = new StoreDAO();
			AsyncChallenge asyncChallenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
						
			switch (evt.Position)
			{
				// Jogador venceu a etapa
				case 1:
					// Base first-place prize, multiplied when the store reports gold. For example,
					// a HistoryReward of 100 with gold and a multiplier of 2 gives 200.
					gatheredMoney = Convert.ToInt32(race.HistoryReward) * (storeDAO.IsGold() ? Constants.MONEY_MULTIPLIER : 1);

					// Time trial or challenge races whose mode state is already 2 pay only half.
					if ((race.TimeTrialModeState == 2 && race.Type == Race.RaceType.TimeTrial) || (race.ChallengeModeState == 2 && race.Type == Race.RaceType.Challenge))
					{
						gatheredMoney = Mathf.RoundToInt(gatheredMoney * 0.5f);
					}

					// Story progress, unlocks and win-streak achievements apply only to career
					// races, not to quick races or asynchronous challenges.
					if(!SessionManager.Instance.Get<bool>(Constants.QUICKRACE) && asyncChallenge == null)
					{
						SessionManager.Instance.Set(Constants.LOSE_RACE_COUNT, 0, true);

						// Salva que terminou esta etapa
						playerWon = EnableNextRace();
						
						
						StoryDAO storyDAO = new StoryDAO();
						RaceDAO raceDAO = new RaceDAO();

						// Shows story 9 once, after race 1 is completed; closing it with a
						// negative page id saves the story and leaves for the garage.
						if(raceDAO.IsCompleted(1) && storyDAO.GetStory(9) == null) {
							NewStoryDialog.Show(9, 2f, (int id) => {
								if(id < 0) {
									storyDAO.Persist(new Story(9));

									SessionManager.Instance.Remove(Constants.RACE);
									SessionManager.Instance.Remove(Constants.CHALLENGE_DATA);

									SceneUtils.LoadScene("_Garage", QualityManager.Place.Garage);
								}
							});
						}
						
						Race.LoadAllAsync();

						EnableTowns(raceDAO, storyDAO);


						// Achievement 13 gains 10 per qualifying win until it is reached; it is
						// set back to 0 by any non-first finish below.
						bool achieved = Singleton<AchievementManager>.Instance.IsAchieved(13);	
						if (!achieved)
						{
							Singleton<AchievementManager>.Instance.SetProgress(13, 
							                                                   Singleton<AchievementManager>.Instance.GetProgress(13) + 10f);

							// Achievement 24 gets 3.44 only on the win that makes achievement 13
							// reached.
							if (!achieved && Singleton<AchievementManager>.Instance.IsAchieved(13))
							{
								Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.44);
							}

						}
					}

					// Adiciona pontos para os Leaderboards
					Singleton<LeaderboardManager>.Instance.Increment(1, 10 * race.Order);
					// Leaderboards receive 10 times the race order: leaderboard 1 and the one with
					// id town id + 1, while board order + 5 gets the time in milliseconds. For
					// example, order 3 in town 2 adds 30 to boards 1 and 3 and sends 83400 to
					// board 8 for 83.4 seconds.
					Singleton<LeaderboardManager>.Instance.Increment(race.Place.Town.Id + 1, 10 * race.Order);
					Singleton<LeaderboardManager>.Instance.Update(race.Order + 5, (long)(evt.Time*1000));
					break;
				
				case 2:
					// Second and third place pay only in Simple races; other modes give no base
					// prize for these positions.
					if (race.Type == Race.RaceType.Simple)
					{
						gatheredMoney = Convert.ToInt32(race.HistoryReward2ND) * (storeDAO.IsGold() ? Constants.MONEY_MULTIPLIER : 1);
					}
					break;

				case 3:
					if (race.Type == Race.RaceType.Simple)
					{
						gatheredMoney = Convert.ToInt32(race.HistoryReward3RD) * (storeDAO.IsGold() ? Constants.MONEY_MULTIPLIER : 1);
					}
					break;
			}

		
			// Any non-win breaks the achievement 13 streak and, while achievement 12 is below 99,
			// adds 6.67 to it.
			if (evt.Position != 1) 
			{
				if (!SessionManager.Instance.Get<bool>(Constants.QUICKRACE) && asyncChallenge == null && !Singleton<AchievementManager>.Instance.IsAchieved(13))
				{
					Singleton<AchievementManager>.Instance.SetProgress(13, 0f);
				}

				if (Singleton<AchievementManager>.Instance.GetProgress(12) < 99)
				{
					Singleton<AchievementManager>.Instance.SetProgress(12, Singleton<AchievementManager>.Instance.GetProgress(12) + 6.67);
				}

				RusherFlurry.SharedInstance.LogEvent(race.Name.ToUpper() + "_LOSE_COUNT");
			}

			RusherFlurry.SharedInstance.LogEvent(race.Name.ToUpper() + "_RACED_COUNT");

            // Money picked up during the race is always added, even when the position pays
            // nothing.
            PlayerCar playerCar = evt.Vehicle.Transform.gameObject.GetComponent<PlayerCar>();
			if (playerCar != null)
			{
                gatheredMoney += Convert.ToInt32(playerCar.GatheredMoney);
			}

			// Salva o dinheiro do jogador
			if (gatheredMoney > 0 && asyncChallenge == null)
			{
				// The double-reward button fades in only when money was actually saved.
				if (new StoryDAO().GetStory(14) != null) 
				{
					this.getDoubleReward.SetWidgetAnimation(new FadeInAnimation(0.5f, 1.5f), null);
				}
				
				// The prize is saved right away, so leaving the screen keeps it.
				Player player = new SystemInfoDAO().GetPlayer();
				player.Money += this.gatheredMoney;
				PlayerDAO playerDao = new PlayerDAO();
				playerDao.Persist(player);
			}
			
			// Ajusta a label em caso de modo Time Trial
			if (race.Type == Race.RaceType.TimeTrial || asyncChallenge != null)
			{
				// Time trial and challenge screens hide every position widget; the banner text is
				// still set but stays hidden.
				this.positionIcon.SetVisibility(Visibility.INVISIBLE);
				this.playerPlace.SetVisibility(Visibility.INVISIBLE);
				this.playerPosition.SetVisibility(Visibility.INVISIBLE);
				this.finished.SetVisibility(Visibility.INVISIBLE);
				
				this.finished.SetText(Localize.Instance.LocalizeKey(((evt.Position == 1) ? "@{Strings.Congratulations}" : "@{EndRace.Finished}")));
			}
			else
			{
				this.positionIcon.SetVisibility(Visibility.VISIBLE);
				this.playerPlace.SetVisibility(Visibility.VISIBLE);
				this.playerPosition.SetVisibility(Visibility.VISIBLE);

				// The localized list is comma separated and indexed by position - 1, so it needs
				// an entry for every possible position. For example, position 2 uses the second
				// entry as the suffix after "2".
				string[] places = Localize.Instance.LocalizeKey("@{EndRace.Places}").Split(',');
				this.playerPosition.SetText(evt.Position + places[evt.Position-1]);
				this.playerPosition.SetLeftOffset((this.positionIcon.GetLeftOffset() + this.positionIcon.GetWidthInPixels() + 7) * REVERSE_SCALE_FACTOR_Y);
			
				// Finishes below 3rd leave the banner text as it was.
				if (evt.Position <= 3)
				{
					this.finished.SetText(evt.Position + places[evt.Position-1] + " " + Localize.Instance.LocalizeKey("@{EndRace.Place}"));
				}

				// Chains the place label 10 px after the position label, whose width depends on
				// the text just set.
				this.playerPlace.SetLeftOffset((this.playerPosition.GetLeftOffset() + this.playerPosition.GetWidthInPixels() + 10) * REVERSE_SCALE_FACTOR_Y);
			}
			
			
			this.gatheredMoneyLabel.SetText("0");
			// A time of 83.4 seconds gives minutes 1, seconds 23 and milliseconds 400, and is
			// shown as "01:23.400", since D1 sets only a minimum digit count.
			TimeSpan time = TimeSpan.FromSeconds(evt.Time);
			this.raceTimeLabel.SetText ( String.Format("{0:D2}:{1:D2}.{2:D1}", time.Minutes, time.Seconds, time.Milliseconds) );

			// Ajusta o botao de proximo caso seja a ultima etapa do modo simples ou jogador tenha perdido a etapa
			if (playerWon == false)
			{
				// After a loss, Next gets the disabled look except on the last race, unless a
				// challenge is running.
				if (!new RaceDAO().IsLastRace(race) || asyncChallenge != null)
				{
					GUIStyle nextButtonStyle = this.nextRaceButton.GetStyle();
					nextButtonStyle.normal.background = Resources.Load("GuiFinal/EndRace/NextButtonDisabled", typeof(Texture2D)) as Texture2D;
					nextButtonStyle.active.background = nextButtonStyle.normal.background;
					this.nextRaceButton.SetStyle(nextButtonStyle);
				}
			}

			// Restart gets the disabled look in challenges, matching the handlers that ignore it
			// then.
			if(asyncChallenge != null)
			{
				GUIStyle restartButtonStyle = this.restartRaceButton.GetStyle();
				restartButtonStyle.normal.background = Resources.Load("GuiFinal/EndRace/ReplayButtonDisabled", typeof(Texture2D)) as Texture2D;
				restartButtonStyle.active.background = restartButtonStyle.normal.background;
				this.restartRaceButton.SetStyle(restartButtonStyle);

				SendChallengeResult(asyncChallenge, evt);
			}
			
			if(!SessionManager.Instance.Get<bool>(Constants.QUICKRACE) && asyncChallenge == null)
			{
				StoryDAO storyDAO = new StoryDAO();

				if (race.Type == Race.RaceType.Simple && 
				    !playerWon && 
				    storyDAO.GetStory(6) != null) {

					// The condition is true when story 11 is missing, or when the player has
					// finished at least twice without a win. In that case story 10 is offered
					// after a Simple-race loss, once story 6 has been seen.
					if(storyDAO.GetStory(11) == null || (storyDAO.GetStory(11) != null && SessionManager.Instance.Get<int>(Constants.LOSE_RACE_COUNT) >= 2)) {
						NewStoryDialog.Show(10, 1.5f, (int id) => {
							if(id < 0) {
								storyDAO.Persist(new Story(10));

								SessionManager.Instance.Remove(Constants.RACE);
								SessionManager.Instance.Remove(Constants.CHALLENGE_DATA);

								SceneUtils.LoadScene("_Garage", QualityManager.Place.Garage);
							}
						});
					}
				}
				
				// Race counts go up only for career races.
				IncrementRaceCount();
			}
			
			// Sent after every finish, so the challenge platforms get the unlocked-track flag
			// after a race has been enabled.
			SendTracksFlag();

			// No timer is passed; the challenge decides whether the banner and money animations
			// run.
			ShowFinished(null, asyncChallenge);
		}
	}

	// Desafiante: guarda o fantasma e cria o desafio; desafiado: completa o desafio e recebe o premio (ou a aposta de volta)
	private void SendChallengeResult(AsyncChallenge challenge, IndividualRaceFinishEvent evt)
	{
		// The challenger uploads its time and recorded ghost to create the challenge; the
		// challenged player uploads its time and then completes the challenge.
		if (challenge.IsChallenger)
		{
			challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGER_TIME, evt.Time.ToString());
			// The ghost file is read only in Stop's callback, after recording has finished, and
			// the metadata is sent only when Create reports success.
			evt.Vehicle.Transform.gameObject.GetComponent<RaceHistory>().Stop(() => {
				challenge.SetMetadata(Constants.ASYNC_CHALLENGE_GHOST, System.IO.File.ReadAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "GH01UNK07.bin")));
				challenge.Create(created => { if (created) challenge.SendMetadata(); });
			});
		}
		else
		{
			challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGED_TIME, evt.Time.ToString());
			// Complete runs from the send callback; success schedules the reward and failure
			// schedules the return of the bet, both through UnityThreading.
			challenge.SendMetadata(sent => challenge.Complete(completed => {
				if (completed)
					Fusion.Concurrency.UnityThreading.Schedule(new GetAsyncChallengeReward(challenge));
				else
					Fusion.Concurrency.UnityThreading.Schedule(new GetBackAsyncChallengeBet(challenge));
			}));
		}
	}

	private void SendTracksFlag()
	{
		// Every platform returned for the Challenges feature gets the same flag string, with no
		// callback.
		ISocialPlatform[] platforms = Singleton<SocialManager>.Instance.GetPlatforms (SocialFeatures.Challenges, true);
		string tracksFlag = new PlayerDAO().GetRacesFlag (new SystemInfoDAO().GetPlayer()).ToString ();
		foreach (ISocialPlatform platform in platforms)
		{
			platform.SetPlayerMetadata (Constants.ASYNC_CHALLENGE_UNLOCKED_TRACKS, tracksFlag, null);
		}
	}

	/// <summary>
	/// Each of the four checks is separate, so one call can offer several town stories. Completing
	/// races 2, 6, 12 and 18 unlocks towns 0 to 3 once their story dialog closes with a negative
	/// page id.
	/// </summary>
	private void EnableTowns (RaceDAO raceDAO, StoryDAO storyDAO)
	{
		if(raceDAO.IsCompleted(2) && storyDAO.GetStory(16) == null) 
		{
			/*** story para cidade do Chuck ***/
			NewStoryDialog.Show(16, 2f, (int pageindex) => {
				if(pageindex < 0) {
					Story story = new Story(16);
					storyDAO.Persist(story);
					
					TownDAO townDAO = new TownDAO();
					// The town list is taken by index, so its order must match the stories here.
					Town town = townDAO.GetTowns()[0];
					town.Enabled = true;
					townDAO.Persist(town);

					if(!Singleton<AchievementManager>.Instance.IsAchieved(6))
					{
						Singleton<AchievementManager>.Instance.SetProgress(6, 100f);
						Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
					}
				}
			});
		}
		
		if(raceDAO.IsCompleted(6) && storyDAO.GetStory(18) == null) 
		{
			/*** story para cidade do Cheetah ***/	
			NewStoryDialog.Show(18, 2f, (int pageindex) => {
				if(pageindex < 0) {
					Story story = new Story(18);
					storyDAO.Persist(story);
					
					TownDAO townDAO = new TownDAO();
					Town town = townDAO.GetTowns()[1];
					town.Enabled = true;
					townDAO.Persist(town);

					VehicleDAO vehicleDAO = new VehicleDAO();
					List<Vehicle> vehicles = vehicleDAO.GetVehicles();
					foreach (Vehicle vehicle in vehicles) {
						// Every vehicle whose name contains the town's keyword becomes
						// purchasable, and each one is persisted on its own.
						if (vehicle.Name.Contains("Cheetah")) {
							vehicle.CanBeBuyed = true;
							vehicleDAO.Persist (vehicle);
						}
					}


					if(!Singleton<AchievementManager>.Instance.IsAchieved(7))
					{
						Singleton<AchievementManager>.Instance.SetProgress(7, 100f);
						Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
					}
				}
			});
		}

		if(raceDAO.IsCompleted(12) && storyDAO.GetStory(19) == null) 
		{
			/*** story para cidade do Sabertooth ***/	
			NewStoryDialog.Show(19, 2f, (int pageindex) => {
				if(pageindex < 0) {
					Story story = new Story(19);
					storyDAO.Persist(story);
					
					TownDAO townDAO = new TownDAO();
					Town town = townDAO.GetTowns()[2];
					town.Enabled = true;
					townDAO.Persist(town);

					VehicleDAO vehicleDAO = new VehicleDAO();
					List<Vehicle> vehicles = vehicleDAO.GetVehicles();
					foreach (Vehicle vehicle in vehicles) {
						if (vehicle.Name.Contains("Sabertooth")) {
							vehicle.CanBeBuyed = true;
							vehicleDAO.Persist (vehicle);
						}
					}

					if(!Singleton<AchievementManager>.Instance.IsAchieved(8))
					{
						Singleton<AchievementManager>.Instance.SetProgress(8, 100f);
						Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
					}
				}
			});
		}

		if(raceDAO.IsCompleted(18) && storyDAO.GetStory(20) == null) 
		{
			/*** story para cidade do Silverback ***/	
			NewStoryDialog.Show(20, 2f, (int pageindex) => {
				if(pageindex < 0) {
					Story story = new Story(20);
					storyDAO.Persist(story);
					
					TownDAO townDAO = new TownDAO();
					Town town = townDAO.GetTowns()[3];
					town.Enabled = true;
					townDAO.Persist(town);

					VehicleDAO vehicleDAO = new VehicleDAO();
					List<Vehicle> vehicles = vehicleDAO.GetVehicles();
					foreach (Vehicle vehicle in vehicles) {
						if (vehicle.Name.Contains("Silverback")) {
							vehicle.CanBeBuyed = true;
							vehicleDAO.Persist (vehicle);
						}
					}

					if(!Singleton<AchievementManager>.Instance.IsAchieved(9))
					{
						Singleton<AchievementManager>.Instance.SetProgress(9, 100f);
						Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
					}
				}
			});
		}
	}

	/// <summary>
	/// Returns null when no race has order + 1. For example, a time-trial race of order 4 gives
	/// race 5 as Time Trial only if race 5's Simple state is already 2; otherwise race 5 runs as
	/// Simple.
	/// </summary>
	private Race GetNextRace()
	{
		Race race = SessionManager.Instance.Get<Race>(Constants.RACE);
		RaceDAO raceDao = new RaceDAO();
		Race nextRace = raceDao.GetRaceByOrder(race.Order + 1);
		if (nextRace != null)
		{
			nextRace.Type = nextRace.SimpleRaceModeState == 2 ? race.Type : Race.RaceType.Simple;
		}
		return nextRace;
	}

	private void IncrementRaceCount()
	{
		Race race = SessionManager.Instance.Get<Race>(Constants.RACE);
		RaceDAO raceDAO = new RaceDAO();
		raceDAO.IncrementRaceCount(race);
	}
	
	/// <summary>
	/// Marks the current mode of the session race as state 2 and saves it; when that mode was
	/// already 2 it returns early without saving.
	/// </summary>
	private bool EnableNextRace()
	{
		PlayerDAO playerDAO = new PlayerDAO();
		RaceDAO raceDAO = new RaceDAO();
		Race race = SessionManager.Instance.Get<Race>(Constants.RACE);
		Category trackCategory = new CategoryDAO().GetTrackCategory();
		
		race.Category = trackCategory;
		
		switch (race.Type)
		{
			// Simple
			case Race.RaceType.Simple:
				// A first Simple win also raises the other three mode states to at least 1, so 0
				// becomes 1 and 2 stays 2.
				if (race.SimpleRaceModeState == 2)
				{
					return true;
				}
				
				race.SimpleRaceModeState = 2;
				race.TimeTrialModeState = Mathf.Max(1, race.TimeTrialModeState);
				race.EliminationModeState = Mathf.Max(1, race.EliminationModeState);
				race.ChallengeModeState = Mathf.Max(1, race.ChallengeModeState);
				
				// The next race gets Simple state 1 and is linked to the player through a
				// PlayerItem before being saved.
				Race nextRace = GetNextRace();
				if (nextRace != null)
				{
					nextRace.SimpleRaceModeState = 1;

					// Salva a corrida como instância do jogador
					PlayerItem playerItem = new PlayerItem(new SystemInfoDAO().GetPlayer(), nextRace);
					playerDAO.Persist(playerItem);

					nextRace.Category = trackCategory;
					raceDAO.Persist(nextRace);
				}
				break;
				
			// Contrarelogio
			case Race.RaceType.TimeTrial:
				if (race.TimeTrialModeState == 2)
				{
					return true;
				}
				race.TimeTrialModeState = 2;
				break;

			case Race.RaceType.Elimination:
				if (race.EliminationModeState == 2)
				{
					return true;
				}
				race.EliminationModeState = 2;
				break;

			// Modo Challenge
			case Race.RaceType.Challenge:
				if (race.ChallengeModeState == 2)
				{
					return true;
				}
				race.ChallengeModeState = 2;
				break;
		}
		
		// The category is fetched and assigned again right before the save that covers every mode
		// that did not return early.
		race.Category = new CategoryDAO().GetTrackCategory();
		raceDAO.Persist(race);
		
		return true;
	}

	/// <summary>
	/// Prefers the tilt pilot and falls back to the tap pilot; a vehicle with neither gives an
	/// empty name.
	/// </summary>
	private string GetPilotName(IRusherVehicle vehicle)
	{
		IRusherVehiclePilot vehicleGyroPilot = vehicle.Get<IRusherVehiclePilot>(TiltToSteerPilot.NAME);
		if (vehicleGyroPilot == null)
		{
			vehicleGyroPilot = vehicle.Get<IRusherVehiclePilot>(TapToSteerPilot.NAME);
		}
		return vehicleGyroPilot == null ? string.Empty : vehicleGyroPilot.Pilot.Name;
	}
	#endregion
}
