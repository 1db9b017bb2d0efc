/*
 * Runs the settings screen for an asynchronous race challenge, where the player picks a track,
 * whether pink slips are wagered and a cash bet. Bind subscribes touch handlers to the panels and
 * buttons, locks the orbital camera and loads the player's races. It then either writes default
 * settings into the challenge held by the session (for the challenger) or copies the stored
 * settings into the UI (for the challenged player). Every editing handler fetches that challenge
 * again and returns early unless the player is the challenger, so the challenged side can only
 * view. UpdateRace is the shared step that writes track and vehicle metadata and refreshes the
 * track preview, and Unbind removes the same handlers and restores the unfocused styles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Fusion.Social;
using RenreTo.GUI;
using RenreTo.Gestures;

public class ContentAsyncChallengeSettingsController : IStateController {
	/// <summary>
	/// Set by both Bind and Unbind; every handler reaches its panels and buttons through it.
	/// </summary>
	protected ContentContext cContext = null;
	/// <summary>
	/// The player's races. Once the friend-metadata callback runs, only races unlocked by both
	/// players remain; currentSelectedRace indexes into this list.
	/// </summary>
	protected List<Race> races = new List<Race>();
	private OrbitalCamera cameraController;
	/// <summary>
	/// Stepped in units of 1000 by the cash buttons and mirrored into the challenge's Prize.
	/// </summary>
	private int currentBet;
	/// <summary>
	/// The player's money at bind time, truncated to int; the More button never raises the bet past
	/// it.
	/// </summary>
	private int maxBet;
	/// <summary>
	/// A position in races, not a race Order; it is seeded from the track icon's data and written
	/// back there by UpdateRace.
	/// </summary>
	private int currentSelectedRace;
	private Player player;

	public ContentAsyncChallengeSettingsController() {
	}

	/// <summary>
	/// Returns without doing anything if the context is not a ContentContext. Handlers are attached
	/// first, then state is loaded, then the challenge is either filled with defaults or read back.
	/// </summary>
	public void Bind(StateContext context) {
		cContext = context as ContentContext;

		if (cContext == null) {
			return;
		}

		cContext.GetAsyncChallengeSettingsPanels().OnTouchBegan += OnAsyncChallengeSettingsPanelsTouchBegan;
		cContext.GetAsyncChallengeSettingsTrackSelectorPanel().OnTouchBegan += OnAsyncChallengeSettingsTrackSelectorPanelTouchBegan;
		cContext.GetAsyncChallengeSettingsPinkSlipsPanel().OnTouchBegan += OnAsyncChallengeSettingsPinkSlipsPanelTouchBegan;
		cContext.GetAsyncChallengeSettingsBetCashPanel().OnTouchBegan += OnAsyncChallengeSettingsBetCashPanelTouchBegan;
		
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButton ().OnTouchBegan += OnAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButtonTouchBegan;
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButton ().OnTouchEnded += OnAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButtonTouchEnded;
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelNextRaceButton ().OnTouchBegan += OnAsyncChallengeSettingsTrackSelectorPanelNextRaceButtonTouchBegan;
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelNextRaceButton ().OnTouchEnded += OnAsyncChallengeSettingsTrackSelectorPanelNextRaceButtonTouchEnded;

		cContext.GetAsyncChallengeSettingsPinkSlipsPanelYesButton ().OnTouchBegan += OnAsyncChallengeSettingsPinkSlipsPanelYesButtonTouchBegan;
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelNoButton ().OnTouchBegan += OnAsyncChallengeSettingsPinkSlipsPanelNoButtonTouchBegan;

		cContext.GetAsyncChallengeSettingsBetCashPanelLessMoneyButton ().OnTouchBegan += OnAsyncChallengeSettingsBetCashPanelLessMoneyButtonTouchBegan;
		cContext.GetAsyncChallengeSettingsBetCashPanelLessMoneyButton ().OnTouchEnded += OnAsyncChallengeSettingsBetCashPanelLessMoneyButtonTouchEnded;
		cContext.GetAsyncChallengeSettingsBetCashPanelMoreMoneyButton ().OnTouchBegan += OnAsyncChallengeSettingsBetCashPanelMoreMoneyButtonTouchBegan;
		cContext.GetAsyncChallengeSettingsBetCashPanelMoreMoneyButton ().OnTouchEnded += OnAsyncChallengeSettingsBetCashPanelMoreMoneyButtonTouchEnded;

		// The camera is locked while this screen is shown and unlocked again in Unbind.
		cameraController = (OrbitalCamera)UnityEngine.Object.FindObjectOfType(typeof(OrbitalCamera));
		cameraController.Lock = true;

		// UpdateRace stores the selected index as the icon's data, so reading it here resumes the
		// last selection when the screen is bound again.
		currentSelectedRace = int.Parse(cContext.GetAsyncChallengeSettingsTrackSelectorPanelIcon().GetData().ToString());

		SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
		player = systemInfoDAO.GetPlayer();
		races = new PlayerDAO().GetPlayerRaces(player);
		if (races != null && races.Count > 0) {
			cContext.GetAsyncChallengeSettingsTrackSelectorPanelIcon().SetImage(races[currentSelectedRace].Icon);
			cContext.GetAsyncChallengeSettingsTrackSelectorPanelTitle().SetText(races[currentSelectedRace].Name);
		}

		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		// Only the first platform that supports challenges is used; if none exists, the race list
		// is left unfiltered.
		var socialPlatform  = Singleton<SocialManager>.Instance.GetPlatforms(SocialFeatures.Challenges, true).FirstOrDefault();
		if (socialPlatform != null) {
			// Both values are bit masks of unlocked tracks, where bit n stands for the race whose
			// Order is n.
			int pTracks = new PlayerDAO().GetRacesFlag(new SystemInfoDAO().GetPlayer());
			SocialUser friend = challenge.IsChallenger ? challenge.Challenged : challenge.Challenger;
			socialPlatform.GetFriendMetadata(friend.Id, Constants.ASYNC_CHALLENGE_UNLOCKED_TRACKS, (friendTracks) => {
				// An empty or missing friend value counts as 0, which leaves no common tracks.
				int fTracks = int.Parse(string.IsNullOrEmpty(friendTracks) ? "0" : friendTracks);
				// Example: player 14 (binary 1110) and friend 6 (binary 0110) give 6, so only
				// races with Order 1 and 2 are kept by the filter below.
				int tracks = pTracks & fTracks;
				// The selected Race object is captured before filtering so its new position can be
				// found afterwards. IndexOf returns -1 when that race was filtered out, and
				// Math.Max turns that into the first remaining race.
				Race selectedRace = currentSelectedRace < races.Count ? races[currentSelectedRace] : null;
				races = races.Where (r => (1 << r.Order & tracks) > 0).ToList ();
				// Only the challenger re-selects and pushes the change; for the challenged player
				// the list shrinks but the index is left as it was.
				if (challenge.IsChallenger && races.Count > 0) {
					currentSelectedRace = Math.Max(0, races.IndexOf(selectedRace));
					UpdateRace(challenge);
				}
			});
		}

		maxBet = (int)player.Money;
		// The starting bet comes from the data stored on the money label, and the label text is
		// then set to match it.
		currentBet = int.Parse(cContext.GetAsyncChallengeSettingsBetCashPanelMoney().GetData().ToString());
		cContext.GetAsyncChallengeSettingsBetCashPanelMoney().SetText(currentBet.ToString());
		
		//Busca o maior veículo liberado pro player no GetPlayerVehicles
		Race race = races[currentSelectedRace];
		// Picks the player's owned vehicle with the highest Order that does not exceed the race's
		// vehicle Order. Example: owned Orders 1, 3 and 5 with a race vehicle Order of 4 picks 3.
		Vehicle vehicle = new VehicleDAO().GetPlayerVehicles(player)
			.Where(v => v.Order <= race.Vehicle.Order)
				.OrderByDescending(v => v.Order)
				.FirstOrDefault();
		
		// The challenger's challenge is seeded with the chosen vehicle, the track, pink slips off
		// and the current bet, so it is complete even if nothing is changed.
		if (challenge.IsChallenger) {
			challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE, vehicle.ID.ToString());
			// The track is stored zero-based: a race with Order 3 is saved as "2", and the
			// challenged branch reverses this with track + 1.
			challenge.SetMetadata(Constants.ASYNC_CHALLENGE_TRACK, (race.Order - 1).ToString());
			challenge.SetMetadata(Constants.ASYNC_CHALLENGE_PINKSLIPS, false.ToString());
			challenge.Prize = currentBet;
		}
		else {
			// A missing track defaults to "0", which maps to Order 1. If no race matches,
			// FindIndex gives -1 and Math.Max clamps it to the first race.
			int track = int.Parse(challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_TRACK, "0"));
			currentSelectedRace = Math.Max(0, races.FindIndex(r => r.Order == track + 1));
			UpdateRace(challenge);
			// The value is lower-cased before the comparison because bool.ToString writes "True"
			// and "False".
			bool pinkSlip = "true".Equals(challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_PINKSLIPS).ToLower());
			// The chosen answer gets the style name with the "Press" suffix and the other gets the
			// plain style, matching what the Yes and No handlers set.
			cContext.GetAsyncChallengeSettingsPinkSlipsPanelYesButton ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MessageBoxButton" + (pinkSlip ? "Press" : string.Empty)));
			cContext.GetAsyncChallengeSettingsPinkSlipsPanelNoButton ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MessageBoxButton" + (!pinkSlip ? "Press" : string.Empty)));
			// The stored prize replaces the label's default bet on the challenged side.
			currentBet = challenge.Prize;
			cContext.GetAsyncChallengeSettingsBetCashPanelMoney().SetText(currentBet.ToString());
		}
	}

	/// <summary>
	/// Detaches exactly the handlers Bind attached, so it needs the same context Bind received; it
	/// returns early for any other context type.
	/// </summary>
	public void Unbind(StateContext context) {
		cContext = context as ContentContext;

		if (cContext == null) {
			return;
		}

		cContext.GetAsyncChallengeSettingsPanels().OnTouchBegan -= OnAsyncChallengeSettingsPanelsTouchBegan;
		cContext.GetAsyncChallengeSettingsTrackSelectorPanel().OnTouchBegan -= OnAsyncChallengeSettingsTrackSelectorPanelTouchBegan;
		cContext.GetAsyncChallengeSettingsPinkSlipsPanel().OnTouchBegan -= OnAsyncChallengeSettingsPinkSlipsPanelTouchBegan;
		cContext.GetAsyncChallengeSettingsBetCashPanel().OnTouchBegan -= OnAsyncChallengeSettingsBetCashPanelTouchBegan;
		
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButton ().OnTouchBegan -= OnAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButtonTouchBegan;
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButton ().OnTouchEnded -= OnAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButtonTouchEnded;
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelNextRaceButton ().OnTouchBegan -= OnAsyncChallengeSettingsTrackSelectorPanelNextRaceButtonTouchBegan;
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelNextRaceButton ().OnTouchEnded -= OnAsyncChallengeSettingsTrackSelectorPanelNextRaceButtonTouchEnded;

		cContext.GetAsyncChallengeSettingsPinkSlipsPanelYesButton ().OnTouchBegan -= OnAsyncChallengeSettingsPinkSlipsPanelYesButtonTouchBegan;
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelNoButton ().OnTouchBegan -= OnAsyncChallengeSettingsPinkSlipsPanelNoButtonTouchBegan;

		cContext.GetAsyncChallengeSettingsBetCashPanelLessMoneyButton ().OnTouchBegan -= OnAsyncChallengeSettingsBetCashPanelLessMoneyButtonTouchBegan;
		cContext.GetAsyncChallengeSettingsBetCashPanelLessMoneyButton ().OnTouchEnded -= OnAsyncChallengeSettingsBetCashPanelLessMoneyButtonTouchEnded;
		cContext.GetAsyncChallengeSettingsBetCashPanelMoreMoneyButton ().OnTouchBegan -= OnAsyncChallengeSettingsBetCashPanelMoreMoneyButtonTouchBegan;
		cContext.GetAsyncChallengeSettingsBetCashPanelMoreMoneyButton ().OnTouchEnded -= OnAsyncChallengeSettingsBetCashPanelMoreMoneyButtonTouchEnded;
		
		// Restores the same unfocused styles that the panels handler applies, so the next Bind
		// starts with no panel highlighted.
		cameraController.Lock = false;
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
		cContext.GetAsyncChallengeSettingsBetCashPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelIcon().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
		cContext.GetAsyncChallengeSettingsBetCashPanelIcon().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
		cContext.GetAsyncChallengeSettingsBetCashPanelMoney().GetStyle().normal.textColor = new Color (255f / 255f, 0f / 255f, 60f / 255f, 255f / 255f);
	}

	public void OnChangeStateCancelled() {
		
	}
	
	/// <summary>
	/// Leaving this screen is never blocked.
	/// </summary>
	public bool CanChangeToState() {
		return true;
	}

	/// <summary>
	/// Builds the bundle path from the platform name with "Player" removed and lower-cased,
	/// followed by "Preview-" and the last path segment of the race icon. Example: WindowsPlayer
	/// with icon "Tracks/Desert" gives "windows" and "/Preview-Desert.unity3d".
	/// </summary>
	public void LoadPreview(Image image, Race race)
	{
		string bundlePath = string.Format(Constants.BUNDLES_URL, Application.platform.ToString().Replace("Player", string.Empty).ToLower()) + "/Preview-" + race.Icon.Substring (race.Icon.LastIndexOf("/") + 1) + ".unity3d";
	
		// The texture arrives through a callback; a null result leaves the icon's current image in
		// place.
		SingletonBehaviour<DynamicContentManager>.Instance.GetTexture(bundlePath, (texture) =>
		{
			if (texture != null)
			{
				image.SetImage(texture);
			}
		});
	}

	/// <summary>
	/// Clears the highlight from all three panels. Each panel handler forwards its touch here first
	/// and then highlights only itself.
	/// </summary>
	private void OnAsyncChallengeSettingsPanelsTouchBegan(TouchBeganEvent e)
	{
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
		cContext.GetAsyncChallengeSettingsBetCashPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelIcon().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
		cContext.GetAsyncChallengeSettingsBetCashPanelIcon().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
		cContext.GetAsyncChallengeSettingsBetCashPanelMoney().GetStyle().normal.textColor = new Color (255f / 255f, 0f / 255f, 60f / 255f, 255f / 255f);
	}
	
	/// <summary>
	/// Read-only for the challenged player, so the panel is not highlighted for them.
	/// </summary>
	private void OnAsyncChallengeSettingsTrackSelectorPanelTouchBegan(TouchBeganEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		if (!challenge.IsChallenger) {
			return;
		}

		cContext.GetAsyncChallengeSettingsPanels().PerformTouchBegan(e);
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:RacePanelTitle"));
	}
	
	/// <summary>
	/// Forwarding to the track panel highlights it, and that in turn resets the others through the
	/// panels handler. The index stops at 0, and the button stays white until the touch ends.
	/// </summary>
	private void OnAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButtonTouchBegan(TouchBeganEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		if (!challenge.IsChallenger) {
			return;
		}

		cContext.GetAsyncChallengeSettingsTrackSelectorPanel().PerformTouchBegan(e);
		if (currentSelectedRace > 0) 
		{
			currentSelectedRace--;
			cContext.GetAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButton().SetColor(Color.white);
			UpdateRace(challenge);
		}
	}
	
	/// <summary>
	/// Turns the button back to black when the touch is released.
	/// </summary>
	private void OnAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButtonTouchEnded(TouchEndedEvent e)
	{
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelPreviousRaceButton().SetColor(Color.black);
	}
	
	/// <summary>
	/// Same as the previous button but moving forward; it only tints and updates when there is a
	/// later race.
	/// </summary>
	private void OnAsyncChallengeSettingsTrackSelectorPanelNextRaceButtonTouchBegan(TouchBeganEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		if (!challenge.IsChallenger) {
			return;
		}


		cContext.GetAsyncChallengeSettingsTrackSelectorPanel().PerformTouchBegan(e);
		// The bound uses the current list size, which may have shrunk after the friend tracks were
		// filtered.
		if (currentSelectedRace < races.Count - 1) 
		{
			currentSelectedRace++;
			cContext.GetAsyncChallengeSettingsTrackSelectorPanelNextRaceButton().SetColor(Color.white);
			UpdateRace(challenge);
		}
	}
	
	private void OnAsyncChallengeSettingsTrackSelectorPanelNextRaceButtonTouchEnded(TouchEndedEvent e)
	{
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelNextRaceButton().SetColor(Color.black);
	}
	
	/// <summary>
	/// Shared by Bind, the friend callback and both arrow buttons. It stores the index for the next
	/// Bind and recomputes the vehicle the same way Bind does. Metadata is written only for the
	/// challenger. It then loads the preview bundle, whereas Bind's first draw uses the race icon
	/// directly.
	/// </summary>
	private void UpdateRace(AsyncChallenge challenge)
	{
		cContext.GetAsyncChallengeSettingsTrackSelectorPanelIcon().SetData(currentSelectedRace);
		Race race = races[currentSelectedRace];
		Vehicle vehicle = new VehicleDAO().GetPlayerVehicles(player).Where(v => v.Order <= race.Vehicle.Order).OrderByDescending(v => v.Order).FirstOrDefault();
		if (challenge.IsChallenger) {
			challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE, vehicle.ID.ToString());
			challenge.SetMetadata(Constants.ASYNC_CHALLENGE_TRACK, (race.Order - 1).ToString());
		}
		if (races != null && races.Count > 0) {
			LoadPreview(cContext.GetAsyncChallengeSettingsTrackSelectorPanelIcon(), races[currentSelectedRace]);
			cContext.GetAsyncChallengeSettingsTrackSelectorPanelTitle().SetText(races[currentSelectedRace].Name);
		}
	}
	
	/// <summary>
	/// Highlights the title and icon of the pink slips panel once the other panels are cleared.
	/// </summary>
	private void OnAsyncChallengeSettingsPinkSlipsPanelTouchBegan(TouchBeganEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		if (!challenge.IsChallenger) {
			return;
		}

		cContext.GetAsyncChallengeSettingsPanels().PerformTouchBegan(e);
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:RacePanelTitle"));
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelIcon().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));
	}
	
	/// <summary>
	/// Marks Yes as pressed and No as released, both in style and in data, and records the choice
	/// as "True" in the challenge.
	/// </summary>
	private void OnAsyncChallengeSettingsPinkSlipsPanelYesButtonTouchBegan(TouchBeganEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		if (!challenge.IsChallenger) {
			return;
		}

		cContext.GetAsyncChallengeSettingsPinkSlipsPanel().PerformTouchBegan(e);
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelYesButton().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButtonPress"));
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelYesButton().SetData(true);
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelNoButton().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButton"));
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelNoButton().SetData(false);
		challenge.SetMetadata(Constants.ASYNC_CHALLENGE_PINKSLIPS, true.ToString());
	}
	
	/// <summary>
	/// The mirror of the Yes handler, recording "False".
	/// </summary>
	private void OnAsyncChallengeSettingsPinkSlipsPanelNoButtonTouchBegan(TouchBeganEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		if (!challenge.IsChallenger) {
			return;
		}

		cContext.GetAsyncChallengeSettingsPinkSlipsPanel().PerformTouchBegan(e);
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelYesButton().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButton"));
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelYesButton().SetData(false);
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelNoButton().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButtonPress"));
		cContext.GetAsyncChallengeSettingsPinkSlipsPanelNoButton().SetData(true);
		challenge.SetMetadata(Constants.ASYNC_CHALLENGE_PINKSLIPS, false.ToString());
	}
	
	/// <summary>
	/// The money text turns black while this panel is focused, and the panels handler turns it back
	/// to the red tone.
	/// </summary>
	private void OnAsyncChallengeSettingsBetCashPanelTouchBegan(TouchBeganEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		if (!challenge.IsChallenger) {
			return;
		}

		cContext.GetAsyncChallengeSettingsPanels().PerformTouchBegan(e);
		cContext.GetAsyncChallengeSettingsBetCashPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:RacePanelTitle"));
		cContext.GetAsyncChallengeSettingsBetCashPanelIcon().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));
		cContext.GetAsyncChallengeSettingsBetCashPanelMoney().GetStyle().normal.textColor = Color.black;
	}

	/// <summary>
	/// A step is taken only while the bet is above 1000: 2000 goes to 1000 and then stops, while
	/// 1500 would go to 500. The label text, label data and Prize are kept in step.
	/// </summary>
	private void OnAsyncChallengeSettingsBetCashPanelLessMoneyButtonTouchBegan(TouchBeganEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		if (!challenge.IsChallenger) {
			return;
		}

		cContext.GetAsyncChallengeSettingsBetCashPanel().PerformTouchBegan(e);
		if (currentBet > 1000)
		{
			currentBet -= 1000;
			cContext.GetAsyncChallengeSettingsBetCashPanelMoney().SetText(currentBet.ToString());
			cContext.GetAsyncChallengeSettingsBetCashPanelMoney().SetData(currentBet);
			challenge.Prize = currentBet;
			cContext.GetAsyncChallengeSettingsBetCashPanelLessMoneyButton().Get<Image>("LessMoneyButton").SetColor(Color.white);
		}
	}
	
	/// <summary>
	/// Resets the tint of the inner "LessMoneyButton" image when the touch is released.
	/// </summary>
	private void OnAsyncChallengeSettingsBetCashPanelLessMoneyButtonTouchEnded(TouchEndedEvent e)
	{
		cContext.GetAsyncChallengeSettingsBetCashPanelLessMoneyButton().Get<Image>("LessMoneyButton").SetColor(Color.black);
	}
	
	/// <summary>
	/// The check keeps the bet at or below maxBet. With maxBet 5000, a bet of 4000 rises to 5000,
	/// and 5000 fails the next check because 5000 is greater than 4000.
	/// </summary>
	private void OnAsyncChallengeSettingsBetCashPanelMoreMoneyButtonTouchBegan(TouchBeganEvent e)
	{
		AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
		if (!challenge.IsChallenger) {
			return;
		}

		cContext.GetAsyncChallengeSettingsBetCashPanel().PerformTouchBegan(e);
		if (currentBet <= maxBet - 1000)
		{
			currentBet += 1000;
			cContext.GetAsyncChallengeSettingsBetCashPanelMoney().SetText(currentBet.ToString());
			cContext.GetAsyncChallengeSettingsBetCashPanelMoney().SetData(currentBet);
			challenge.Prize = currentBet;
			cContext.GetAsyncChallengeSettingsBetCashPanelMoreMoneyButton().Get<Image>("MoreMoneyButton").SetColor(Color.white);
		}
	}
	
	/// <summary>
	/// Resets the tint of the inner "MoreMoneyButton" image when the touch is released.
	/// </summary>
	private void OnAsyncChallengeSettingsBetCashPanelMoreMoneyButtonTouchEnded(TouchEndedEvent e)
	{
		cContext.GetAsyncChallengeSettingsBetCashPanelMoreMoneyButton().Get<Image>("MoreMoneyButton").SetColor(Color.black);
	}
}
