/*
 * Sets up the host lobby screen from the values left on the race settings panels, showing the
 * chosen track's icon and name, Yes or No for pink slips, and the bet, while the orbital camera
 * stays locked until Unbind.
 */
using RenreTo.GUI;
using RenreTo.Gestures;
using System.Collections.Generic;
using UnityEngine;

public class ContentMultiplayerLobbyHostController : IStateController {

	#region - Attributes -

	protected ContentContext cContext;
	private OrbitalCamera cameraController;

	private float currentBet;
	private int currentSelectedRace;

	protected List<Race> races = new List<Race>();

	#endregion

	public void Bind(StateContext context) {
		cContext = context as ContentContext;
		
		if (cContext == null) {
			return; 
		}
		cameraController = (OrbitalCamera) Object.FindObjectOfType(typeof(OrbitalCamera));
		cameraController.Lock = true;

		races = new RaceDAO().GetRaces();
		// The track panel's data must parse as an integer index into the list from RaceDAO, so
		// data "2" shows races[2].
		currentSelectedRace = int.Parse(cContext.GetMultiplayerRaceSettingsTrackSelectorPanelIcon().GetData().ToString());
		if (races != null && races.Count > 0) {
			cContext.GetMultiplayerLobbyHostTrackSelectorPanelIcon().SetImage (races[currentSelectedRace].Icon);
			cContext.GetMultiplayerLobbyHostTrackSelectorPanelTitle().SetText (races[currentSelectedRace].Name);
		}
		
		// The Yes button's data must parse as a boolean; true shows the Yes string token,
		// otherwise No.
		if (bool.Parse(cContext.GetMultiplayerRaceSettingsPinkSlipsPanelYesButton().GetData().ToString()) == true) {
			cContext.GetMultiplayerLobbyHostPinkSlipsPanelYesOrNo().SetText ("@{String.Yes}");
		} else {
			cContext.GetMultiplayerLobbyHostPinkSlipsPanelYesOrNo().SetText ("@{String.No}");
		}
		
		// The bet is parsed from the money panel's data as a float and shown again as text.
		currentBet = float.Parse(cContext.GetMultiplayerRaceSettingsBetCashPanelMoney().GetData().ToString());
		
		cContext.GetMultiplayerLobbyHostBetCashPanelBet().SetText (currentBet.ToString());
	}
	
	public void Unbind(StateContext context) {
		cContext = context as ContentContext;
		
		if (cContext == null) {
			return;
		}

		cameraController.Lock = false;
	}
	
	public void OnChangeStateCancelled() {
	}
	
	public bool CanChangeToState() {
		return true;
	}

}
