/*
 * Runs the multiplayer race settings screen, where the player picks a race track and race mode, a
 * pink slip yes/no choice, and a cash bet. Bind attaches touch and toggle handlers to the
 * context's GUI elements, locks the orbital camera, and loads the race list and the player's
 * money. It also reads the selected race index and the starting bet back from data stored on GUI
 * elements. Most handlers first call PerformTouchBegan on the panel around them and then apply
 * their own styling, so a touch on a child reaches the outer panels' reset handler. Unbind removes
 * the same handlers, unlocks the camera found in Bind and restores the default styles.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using RenreTo;
using RenreTo.GUI;
using RenreTo.Gestures;

/// <summary>
/// State controller for the race settings screen, driven through the Bind and Unbind pair.
/// </summary>
public class ContentMultiplayerRaceSettingsController : IStateController
{
	//States
	protected ContentContext cContext;

	//Content: MultiplayerRaceSettings
	private OrbitalCamera cameraController;

	/// <summary>
	/// Bet amount, seeded in Bind from the money label's data and changed in steps of 1000; every
	/// change is written back to both the label text and its data.
	/// </summary>
	private float currentBet;
	/// <summary>
	/// Upper limit for bet increments: the player's Money read once in Bind, so later money changes
	/// only apply after the next Bind.
	/// </summary>
	private float maxBet;

	/// <summary>
	/// Index into races, seeded from the track icon's data and written back to it on every change,
	/// so the icon keeps the selection between binds.
	/// </summary>
	private int currentSelectedRace;
	/// <summary>
	/// Replaced in Bind by the RaceDAO result; the null and empty checks below allow for that
	/// result being null.
	/// </summary>
	protected List<Race> races = new List<Race>();

	/** Constructor! */
	public ContentMultiplayerRaceSettingsController ()
	{
	}
	
	/** Bind! */
	public void Bind (StateContext context)
	{
		//Check the context
		cContext = context as ContentContext;
		
		//Check if the context is loaded
		if (cContext == null)
		{
			// A context of another type leaves cContext null and subscribes nothing.
			return;
		}

		//Bind MultiplayerRaceSettings's buttons.
		cContext.GetMultiplayerRaceSettingsPanels ().OnTouchBegan += OnMultiplayerRaceSettingsPanelsTouchBegan;
		// Each subscription here is paired with a removal in Unbind; adding one without the other
		// leaves a handler firing after the screen is gone, or firing twice after a second Bind.
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanel ().OnTouchBegan += OnMultiplayerRaceSettingsTrackSelectorPanelTouchBegan;
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanel ().OnTouchBegan += OnMultiplayerRaceSettingsPinkSlipsPanelTouchBegan;
		cContext.GetMultiplayerRaceSettingsBetCashPanel ().OnTouchBegan += OnMultiplayerRaceSettingsBetCashPanelTouchBegan;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButton ().OnTouchBegan += OnMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButton ().OnTouchEnded += OnMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButtonTouchEnded;
		// The mode toggles take two handlers: OnToggled updates the mode label and OnTouchBegan
		// passes the touch to the track selector panel.
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceMode ().OnToggled += OnMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceModeToggled;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceMode ().OnTouchBegan += OnMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceModeTouchBegan;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelEliminationMode ().OnToggled += OnMultiplayerRaceSettingsTrackSelectorPanelEliminationModeToggled;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelEliminationMode ().OnTouchBegan += OnMultiplayerRaceSettingsTrackSelectorPanelEliminationModeTouchBegan;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelNextRaceButton ().OnTouchBegan += OnMultiplayerRaceSettingsTrackSelectorPanelNextRaceButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelNextRaceButton ().OnTouchEnded += OnMultiplayerRaceSettingsTrackSelectorPanelNextRaceButtonTouchEnded;
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelYesButton ().OnTouchBegan += OnMultiplayerRaceSettingsPinkSlipsPanelYesButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelNoButton ().OnTouchBegan += OnMultiplayerRaceSettingsPinkSlipsPanelNoButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsBetCashPanelLessMoneyButton ().OnTouchBegan += OnMultiplayerRaceSettingsBetCashPanelLessMoneyButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsBetCashPanelLessMoneyButton ().OnTouchEnded += OnMultiplayerRaceSettingsBetCashPanelLessMoneyButtonTouchEnded;
		cContext.GetMultiplayerRaceSettingsBetCashPanelMoreMoneyButton ().OnTouchBegan += OnMultiplayerRaceSettingsBetCashPanelMoreMoneyButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsBetCashPanelMoreMoneyButton ().OnTouchEnded += OnMultiplayerRaceSettingsBetCashPanelMoreMoneyButtonTouchEnded;

		//Find camera controller.
		cameraController = (OrbitalCamera) UnityEngine.Object.FindObjectOfType (typeof(OrbitalCamera));

		//Lock the camera controller.
		cameraController.Lock=true;	

		//Update Current Selected Race.
		currentSelectedRace = int.Parse (cContext.GetMultiplayerRaceSettingsTrackSelectorPanelIcon()
		                                         .GetData ().ToString ());
		
		// The list is loaded again on every Bind rather than kept from an earlier one.
		races = (new RaceDAO()).GetRaces();
		
		// With a null or empty list the icon and title keep whatever they showed before.
		if (races != null && races.Count > 0)
		{
			// For example, icon data "2" parses to index 2, and the icon and title come from
			// races[2].
			cContext.GetMultiplayerRaceSettingsTrackSelectorPanelIcon().SetImage (races[currentSelectedRace].Icon);
			cContext.GetMultiplayerRaceSettingsTrackSelectorPanelTitle().SetText (races[currentSelectedRace].Name);
		}

		//Update Max Bet.
		SystemInfoDAO systemInfoDAO = new SystemInfoDAO ();
		Player player = systemInfoDAO.GetPlayer ();
		// Read once here; the increment check in the more-money handler compares against this
		// snapshot.
		maxBet = player.Money;
		// The data is parsed through its string form, so stored data of 3000 becomes "3000" and
		// then 3000f.
		currentBet = float.Parse (cContext.GetMultiplayerRaceSettingsBetCashPanelMoney ().GetData ().ToString ());

		// Rewrites the label from the parsed value so the text matches currentBet.
		cContext.GetMultiplayerRaceSettingsBetCashPanelMoney ().SetText (currentBet + "");
	}
	
	/** Unbind! */
	public void Unbind (StateContext context)
	{
		//Check the context
		cContext = context as ContentContext;
		
		//Check if the context is loaded
		if (cContext == null)
		{
			// Mirrors Bind: a context of another type removes nothing.
			return;
		}

		//Unbind MultiplayerRaceSettings's buttons.
		cContext.GetMultiplayerRaceSettingsPanels ().OnTouchBegan -= OnMultiplayerRaceSettingsPanelsTouchBegan;
		// Removes each handler that Bind added, using the same event on the same element.
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanel ().OnTouchBegan -= OnMultiplayerRaceSettingsTrackSelectorPanelTouchBegan;
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanel ().OnTouchBegan -= OnMultiplayerRaceSettingsPinkSlipsPanelTouchBegan;
		cContext.GetMultiplayerRaceSettingsBetCashPanel ().OnTouchBegan -= OnMultiplayerRaceSettingsBetCashPanelTouchBegan;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButton ().OnTouchBegan -= OnMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButton ().OnTouchEnded -= OnMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButtonTouchEnded;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceMode ().OnToggled -= OnMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceModeToggled;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceMode ().OnTouchBegan -= OnMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceModeTouchBegan;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelEliminationMode ().OnToggled -= OnMultiplayerRaceSettingsTrackSelectorPanelEliminationModeToggled;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelEliminationMode ().OnTouchBegan -= OnMultiplayerRaceSettingsTrackSelectorPanelEliminationModeTouchBegan;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelNextRaceButton ().OnTouchBegan -= OnMultiplayerRaceSettingsTrackSelectorPanelNextRaceButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelNextRaceButton ().OnTouchEnded -= OnMultiplayerRaceSettingsTrackSelectorPanelNextRaceButtonTouchEnded;
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelYesButton ().OnTouchBegan -= OnMultiplayerRaceSettingsPinkSlipsPanelYesButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelNoButton ().OnTouchBegan -= OnMultiplayerRaceSettingsPinkSlipsPanelNoButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsBetCashPanelLessMoneyButton ().OnTouchBegan -= OnMultiplayerRaceSettingsBetCashPanelLessMoneyButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsBetCashPanelLessMoneyButton ().OnTouchEnded -= OnMultiplayerRaceSettingsBetCashPanelLessMoneyButtonTouchEnded;
		cContext.GetMultiplayerRaceSettingsBetCashPanelMoreMoneyButton ().OnTouchBegan -= OnMultiplayerRaceSettingsBetCashPanelMoreMoneyButtonTouchBegan;
		cContext.GetMultiplayerRaceSettingsBetCashPanelMoreMoneyButton ().OnTouchEnded -= OnMultiplayerRaceSettingsBetCashPanelMoreMoneyButtonTouchEnded;

		//Unlock the camera controller.
		cameraController.Lock=false;
		
		//Reset GUI.
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelTitle ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MainTitle"));
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelTitle ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MainTitle"));
		cContext.GetMultiplayerRaceSettingsBetCashPanelTitle ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MainTitle"));
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelIcon ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:Black50"));
		cContext.GetMultiplayerRaceSettingsBetCashPanelIcon ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:Black50"));
		// Dividing each channel by 255 gives Unity's 0 to 1 colour range, here (1, 0, about 0.235,
		// 1); the bet panel handler turns this text black while that panel is active.
		cContext.GetMultiplayerRaceSettingsBetCashPanelMoney ().GetStyle ().normal.textColor = new Color (255f/255f, 0f/255f, 60f/255f, 255f/255f);
	}

	/** OnChangeStateCancelled! */
	public void OnChangeStateCancelled ()
	{
	}

	/** CanChangeToState! */
	public bool CanChangeToState ()
	{
		// Leaving this state is always allowed, and OnChangeStateCancelled has nothing to undo.
		return true;
	}
	
	/** OnMultiplayerRaceSettingsPanelsTouchBegan! */
	private void OnMultiplayerRaceSettingsPanelsTouchBegan (TouchBeganEvent e)
	{
		// Reset handler for the outer panels container: the three panel titles go back to
		// MainTitle, both icons to Black50, and the money text to its default colour.
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelTitle ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MainTitle"));
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelTitle ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MainTitle"));
		cContext.GetMultiplayerRaceSettingsBetCashPanelTitle ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MainTitle"));
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelIcon ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:Black50"));
		cContext.GetMultiplayerRaceSettingsBetCashPanelIcon ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:Black50"));
		cContext.GetMultiplayerRaceSettingsBetCashPanelMoney ().GetStyle ().normal.textColor = new Color (255f/255f, 0f/255f, 60f/255f, 255f/255f);
	}

	/** OnMultiplayerRaceSettingsTrackSelectorPanelTouchBegan! */
	private void OnMultiplayerRaceSettingsTrackSelectorPanelTouchBegan (TouchBeganEvent e)
	{
		// Forwarding first lets the reset run before this title is highlighted; in the reverse
		// order the reset would overwrite the highlight.
		cContext.GetMultiplayerRaceSettingsPanels ().PerformTouchBegan (e);
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelTitle ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:RacePanelTitle"));
	}

	/** OnMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButtonTouchBegan! */
	private void OnMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButtonTouchBegan (TouchBeganEvent e)
	{
		// The touch goes to the track selector panel, whose own handler then forwards it to the
		// outer panels, so one press resets and then highlights the track selector.
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanel ().PerformTouchBegan (e);

		// Stops at index 0: a press there changes nothing and does not tint the button white.
		if(currentSelectedRace > 0)
		{
			// For example, index 1 becomes 0 and the icon data is set to 0.
			currentSelectedRace--;

			cContext.GetMultiplayerRaceSettingsTrackSelectorPanelIcon().SetData (currentSelectedRace);
			// White while pressed; the matching TouchEnded handler turns it black again.
			cContext.GetMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButton ().SetColor (Color.white);
			
			// The index has changed, so the icon and title are refreshed from the new entry when
			// the list has content.
			if (races != null && races.Count > 0)
			{
				cContext.GetMultiplayerRaceSettingsTrackSelectorPanelIcon().SetImage (races[currentSelectedRace].Icon);
				cContext.GetMultiplayerRaceSettingsTrackSelectorPanelTitle().SetText (races[currentSelectedRace].Name);
			}
		}
	}

	/** OnMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButtonTouchEnded! */
	private void OnMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButtonTouchEnded (TouchEndedEvent e)
	{
		// Restores the idle colour after any press, including a press at index 0 that changed
		// nothing.
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelPreviousRaceButton ().SetColor (Color.black);
	}

	/** OnMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceModeTouchBegan! */
	private void OnMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceModeTouchBegan (TouchBeganEvent e)
	{
		// Only forwards the touch; the mode change itself is handled by the Toggled handler.
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanel ().PerformTouchBegan (e);
	}
	
	/** OnMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceModeToggled! */
	private void OnMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceModeToggled (Toggle source)
	{
		// Only becoming toggled on changes the label, so switching modes is reported by the toggle
		// that turns on.
		if (source.IsToggled())
		{
			// The text goes to the mode label of the lobby host track selector panel, not to this
			// screen's panel.
			cContext.GetMultiplayerLobbyHostTrackSelectorPanelMode ().SetText ("@{RacePanel.RaceType.SingleRace}");
		}
	}

	/** OnMultiplayerRaceSettingsTrackSelectorPanelEliminationModeTouchBegan! */
	private void OnMultiplayerRaceSettingsTrackSelectorPanelEliminationModeTouchBegan (TouchBeganEvent e)
	{
		// Only forwards the touch; the label change is left to the Toggled handler.
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanel ().PerformTouchBegan (e);
	}

	/** OnMultiplayerRaceSettingsTrackSelectorPanelEliminationModeToggled! */
	private void OnMultiplayerRaceSettingsTrackSelectorPanelEliminationModeToggled (Toggle source)
	{
		if (source.IsToggled())
		{
			// Same pattern as the simple race toggle, with the elimination text key.
			cContext.GetMultiplayerLobbyHostTrackSelectorPanelMode ().SetText ("@{RacePanel.RaceType.Elimination}");
		}
	}

	/** OnMultiplayerRaceSettingsTrackSelectorPanelNextRaceButtonTouchBegan! */
	private void OnMultiplayerRaceSettingsTrackSelectorPanelNextRaceButtonTouchBegan (TouchBeganEvent e)
	{
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanel ().PerformTouchBegan (e);
		
		// Upper bound is races.Count - 1; with 5 races the index stops at 4 and further presses do
		// nothing.
		if(currentSelectedRace < races.Count -1)
		{
			currentSelectedRace++;
			
			cContext.GetMultiplayerRaceSettingsTrackSelectorPanelIcon().SetData (currentSelectedRace);
			// White while pressed, turned black again by the TouchEnded handler.
			cContext.GetMultiplayerRaceSettingsTrackSelectorPanelNextRaceButton ().SetColor (Color.white);
			
			if (races != null && races.Count > 0)
			{
				cContext.GetMultiplayerRaceSettingsTrackSelectorPanelIcon().SetImage (races[currentSelectedRace].Icon);
				cContext.GetMultiplayerRaceSettingsTrackSelectorPanelTitle().SetText (races[currentSelectedRace].Name);
			}
		}
	}
	
	/** OnMultiplayerRaceSettingsTrackSelectorPanelNextRaceButtonTouchEnded! */
	private void OnMultiplayerRaceSettingsTrackSelectorPanelNextRaceButtonTouchEnded (TouchEndedEvent e)
	{
		// Restores the idle colour on release.
		cContext.GetMultiplayerRaceSettingsTrackSelectorPanelNextRaceButton ().SetColor (Color.black);
	}

	/** OnMultiplayerRaceSettingsPinkSlipsPanelTouchBegan! */
	private void OnMultiplayerRaceSettingsPinkSlipsPanelTouchBegan (TouchBeganEvent e)
	{
		// Highlights the pink slips panel after the outer reset: its title gets RacePanelTitle and
		// its icon Pinkgum.
		cContext.GetMultiplayerRaceSettingsPanels ().PerformTouchBegan (e);
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelTitle ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:RacePanelTitle"));
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelIcon ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:Pinkgum"));
	}
	
	/** OnMultiplayerRaceSettingsPinkSlipsPanelYesButtonTouchBegan! */
	private void OnMultiplayerRaceSettingsPinkSlipsPanelYesButtonTouchBegan (TouchBeganEvent e)
	{
		// Yes and No work as a pair: the pressed one gets MessageBoxButtonPress and data true, the
		// other the plain style and data false, so the choice is read from the buttons' data.
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanel ().PerformTouchBegan (e);
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelYesButton ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MessageBoxButtonPress"));
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelYesButton ().SetData (true);
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelNoButton ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MessageBoxButton"));
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelNoButton ().SetData (false);
	}
	
	/** OnMultiplayerRaceSettingsPinkSlipsPanelNoButtonTouchBegan! */
	private void OnMultiplayerRaceSettingsPinkSlipsPanelNoButtonTouchBegan (TouchBeganEvent e)
	{
		// Mirror of the Yes handler, with the roles swapped.
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanel ().PerformTouchBegan (e);
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelYesButton ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MessageBoxButton"));
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelYesButton ().SetData (false);
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelNoButton ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:MessageBoxButtonPress"));
		cContext.GetMultiplayerRaceSettingsPinkSlipsPanelNoButton ().SetData (true);
	}

	/** OnMultiplayerRaceSettingsBetCashPanelTouchBegan! */
	private void OnMultiplayerRaceSettingsBetCashPanelTouchBegan (TouchBeganEvent e)
	{
		// Highlights the bet panel after the outer reset: title, icon and a black money text.
		cContext.GetMultiplayerRaceSettingsPanels ().PerformTouchBegan (e);
		cContext.GetMultiplayerRaceSettingsBetCashPanelTitle ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:RacePanelTitle"));
		cContext.GetMultiplayerRaceSettingsBetCashPanelIcon ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:Pinkgum"));
		cContext.GetMultiplayerRaceSettingsBetCashPanelMoney ().GetStyle ().normal.textColor = Color.black;
	}
	
	/** OnMultiplayerRaceSettingsBetCashPanelLessMoneyButtonTouchBegan! */
	private void OnMultiplayerRaceSettingsBetCashPanelLessMoneyButtonTouchBegan (TouchBeganEvent e)
	{
		cContext.GetMultiplayerRaceSettingsBetCashPanel ().PerformTouchBegan (e);

		// Only lowers when at least 1000 remains, so the bet never goes below zero; for example
		// 2500 becomes 1500 and then 500, where it stays.
		if (currentBet >= 1000)
		{
			currentBet-=1000;
			cContext.GetMultiplayerRaceSettingsBetCashPanelMoney ().SetText (currentBet +"");
			// The data is kept in step with the text because Bind parses currentBet from this
			// data.
			cContext.GetMultiplayerRaceSettingsBetCashPanelMoney ().SetData (currentBet);
			// Tints the child image named "LessMoneyButton" only when a step happened.
			cContext.GetMultiplayerRaceSettingsBetCashPanelLessMoneyButton ().Get<Image>("LessMoneyButton").SetColor (Color.white);
		}
	}
	
	/** OnMultiplayerRaceSettingsBetCashPanelLessMoneyButtonTouchEnded! */
	private void OnMultiplayerRaceSettingsBetCashPanelLessMoneyButtonTouchEnded (TouchEndedEvent e)
	{
		// Restores the idle colour on release, whether or not the bet changed.
		cContext.GetMultiplayerRaceSettingsBetCashPanelLessMoneyButton ().Get<Image>("LessMoneyButton").SetColor (Color.black);
	}
	
	/** OnMultiplayerRaceSettingsBetCashPanelMoreMoneyButtonTouchBegan! */
	private void OnMultiplayerRaceSettingsBetCashPanelMoreMoneyButtonTouchBegan (TouchBeganEvent e)
	{
		cContext.GetMultiplayerRaceSettingsBetCashPanel ().PerformTouchBegan (e);

		// For example, with maxBet 5000 a bet of 4000 can rise to 5000, and at 5000 the check
		// (5000 <= 4000) fails; a bet that starts at or below maxBet never goes above it.
		if (currentBet <= maxBet-1000)
		{
			currentBet+=1000;
			cContext.GetMultiplayerRaceSettingsBetCashPanelMoney ().SetText (currentBet +"");
			// As in the decrement, data and text are updated together for the next Bind.
			cContext.GetMultiplayerRaceSettingsBetCashPanelMoney ().SetData (currentBet);
			cContext.GetMultiplayerRaceSettingsBetCashPanelMoreMoneyButton ().Get<Image>("MoreMoneyButton").SetColor (Color.white);
		}
	}
	
	/** OnMultiplayerRaceSettingsBetCashPanelMoreMoneyButtonTouchEnded! */
	private void OnMultiplayerRaceSettingsBetCashPanelMoreMoneyButtonTouchEnded (TouchEndedEvent e)
	{
		// Restores the idle colour of the "MoreMoneyButton" image on release.
		cContext.GetMultiplayerRaceSettingsBetCashPanelMoreMoneyButton ().Get<Image>("MoreMoneyButton").SetColor (Color.black);
	}
}
