/*
 * Wires the multiplayer connection-mode screen to its content context: Bind subscribes touch
 * handlers to the contents area, the panel and its two buttons, and locks the orbital camera,
 * while Unbind removes the same handlers, unlocks the camera and restores the panel's default
 * title and icon styles. Touching the panel highlights it, and touching the surrounding contents
 * clears the highlight. Each button press dispatches the chosen connection mode on the EventBus
 * and recolours the two buttons so only the chosen one is white.
 */
using RenreTo.GUI;
using RenreTo.Gestures;
using UnityEngine;

public class ContentMultiplayerConnectionModesController : IStateController {

	#region - Attributes -

	/// <summary>
	/// Set by both Bind and Unbind from their argument; the touch handlers read it to reach the
	/// panel's widgets.
	/// </summary>
	protected ContentContext cContext;
	private OrbitalCamera cameraController;

	#endregion

	/// <summary>
	/// If the context is not a ContentContext, nothing is subscribed and the camera is left
	/// unlocked.
	/// </summary>
	public void Bind(StateContext context) {
		cContext = context as ContentContext;
		
		if (cContext == null) {
			return; 
		}
		
		cContext.GetMultiplayerConnectionsModesContents().OnTouchBegan += new TouchBeganHandler(OnMultiplayerContentsTouchBegan);
		cContext.GetMultiplayerConnectionModesPanel().OnTouchBegan += new TouchBeganHandler(OnMultiplayerConnectionPanelTouchBegan);
		cContext.GetMultiplayerConnectionModesPanelCreateNetworkGameButton().OnTouchBegan += new TouchBeganHandler(OnMultiplayerConnectionPanelCreateNetworkGameButtonTouchBegan);
		cContext.GetMultiplayerConnectionModesPanelJoinNetworkGameButton().OnTouchBegan += new TouchBeganHandler(OnMultiplayerConnectionPanelJoinNetworkGameButtonTouchBegan);

		// The camera stays locked while this state is bound, and Unbind releases it.
		cameraController = (OrbitalCamera) Object.FindObjectOfType(typeof(OrbitalCamera));
		cameraController.Lock = true;

	}
	
	public void Unbind(StateContext context) {
		cContext = context as ContentContext;
		
		if (cContext == null) {
			return;
		}
		
		// Removing a freshly built delegate works because C# delegates compare equal by target and
		// method, so each line detaches the handler that Bind added.
		cContext.GetMultiplayerConnectionsModesContents().OnTouchBegan -= new TouchBeganHandler(OnMultiplayerContentsTouchBegan);
		cContext.GetMultiplayerConnectionModesPanel().OnTouchBegan -= new TouchBeganHandler(OnMultiplayerConnectionPanelTouchBegan);
		cContext.GetMultiplayerConnectionModesPanelCreateNetworkGameButton().OnTouchBegan -= new TouchBeganHandler(OnMultiplayerConnectionPanelCreateNetworkGameButtonTouchBegan);
		cContext.GetMultiplayerConnectionModesPanelJoinNetworkGameButton().OnTouchBegan -= new TouchBeganHandler(OnMultiplayerConnectionPanelJoinNetworkGameButtonTouchBegan);
		
		cameraController.Lock = false;

		// Restores the same default styles the contents handler uses, so the panel does not stay
		// highlighted when the state is re-entered.
		cContext.GetMultiplayerConnectionModesPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
		cContext.GetMultiplayerConnectionModesPanelIcon().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
		
	}

	public void OnChangeStateCancelled() {
	}
	
	public bool CanChangeToState() {
		return true;
	}

	#region - TouchBegan events -

	/// <summary>
	/// Touching outside the panel returns the title and icon to their default MainTitle and Black50
	/// styles.
	/// </summary>
	private void OnMultiplayerContentsTouchBegan (TouchBeganEvent e) {
		cContext.GetMultiplayerConnectionModesPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
		cContext.GetMultiplayerConnectionModesPanelIcon().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
	}
	
	/// <summary>
	/// Touching the panel highlights it with the RacePanelTitle and Pinkgum styles.
	/// </summary>
	private void OnMultiplayerConnectionPanelTouchBegan (TouchBeganEvent e) {
		cContext.GetMultiplayerConnectionModesPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:RacePanelTitle"));
		cContext.GetMultiplayerConnectionModesPanelIcon().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));
	}

	private void OnMultiplayerConnectionPanelCreateNetworkGameButtonTouchBegan (TouchBeganEvent e) {
		// Announces the CreateNetworkGame choice before any visual change.
		EventBus.Instance.Dispacth(this, new MultiplayerConnectionModeSelectedEvent(MultiplayerConnectionModeSelectedEvent.ConnectionMode.CreateNetworkGame));
		// Passes the same touch on to the panel, so it also receives a touch-began for it.
		cContext.GetMultiplayerConnectionModesPanel().PerformTouchBegan(e);
		// The selected button is painted white and the other black; the Join handler mirrors this.
		cContext.GetMultiplayerConnectionModesPanelCreateNetworkGameButton().Get<Image>("CreateNetworkGameButton").SetColor(Color.white);
		cContext.GetMultiplayerConnectionModesPanelJoinNetworkGameButton().Get<Image>("JoinNetworkGameButton").SetColor(Color.black);
	}
	
	private void OnMultiplayerConnectionPanelJoinNetworkGameButtonTouchBegan (TouchBeganEvent e) {
		EventBus.Instance.Dispacth(this, new MultiplayerConnectionModeSelectedEvent(MultiplayerConnectionModeSelectedEvent.ConnectionMode.JoinNetworkGame));
		cContext.GetMultiplayerConnectionModesPanel().PerformTouchBegan(e);
		cContext.GetMultiplayerConnectionModesPanelCreateNetworkGameButton().Get<Image>("CreateNetworkGameButton").SetColor(Color.black);
		cContext.GetMultiplayerConnectionModesPanelJoinNetworkGameButton().Get<Image>("JoinNetworkGameButton").SetColor(Color.white);
	}

	#endregion

}
