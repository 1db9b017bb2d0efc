/*
 * Holds the top bar's widgets, looked up by name once in the constructor, and a stack of entered
 * states for back navigation. SetState skips a state whose type matches the state on top of the
 * stack. GoBack pops entries until it reaches one of a fixed set of top bar states and re-enters
 * that state without pushing it again.
 */
using System.Collections;
using System.Collections.Generic;
using RenreTo.GUI;
using UnityEngine;

public class TopbarContext : StateContext {
	
	private Group topBar;
	
	private Button exitButton;
	
	private Image moneyUnit;
	
	private Button backButton;
	
	private Button screenshotPublisherButton;
	
	private Button creditsButton;
	
	private Button storeButton;
	
	private Button shareButton;
	
	private Button optionButton;

	private Button helpButton;
	
	private Label moneyLabel;
	
	private Label xpUnitLabel;
	
	private Label xpLabel;
	
	private Label plusLabel;
	
	private Label vehicleNameLabel;

	public TopbarContext(Group group, IStateListener listener) : base(group, listener) {
		topBar = group;
		
		exitButton = group.Get<Button>("Exit");
		moneyUnit = group.Get<Image>("MoneyUnit");
		backButton = group.Get<Button> ("Back");
		screenshotPublisherButton = group.Get<Button> ("ScreenshotPublisher");
		creditsButton = group.Get<Button> ("Credits");
		storeButton = group.Get<Button> ("Store");
		shareButton = group.Get<Button> ("Share");
		helpButton = group.Get<Button> ("Help");
		optionButton = group.Get<Button> ("Options");
		moneyLabel = group.Get<Label>("Money");
		xpUnitLabel = group.Get<Label>("XPUnit");
		xpLabel = group.Get<Label> ("XP");
		plusLabel = group.Get<Label> ("Plus");
		vehicleNameLabel = group.Get<Label> ("VehicleName");
		
		// Starts empty; the first SetState always pushes.
		BackStack = new Stack<IState> ();
	}

	public Stack<IState> BackStack {
		get;
		private set;
	}
	
	public override void SetState (IState state)
	{
		// The state is ignored when it has the same type as the top entry or derives from it. For
		// example, with TopbarMainState on top, a new TopbarMainState is neither pushed nor
		// entered.
		if ((BackStack.Count == 0) || (!BackStack.Peek ().GetType ().IsAssignableFrom (state.GetType ()))) {
			BackStack.Push (state); 
			base.SetState (state);
		}
	}
	
	public Group GetTopBar() {
		return topBar;
	}
	
	public Button GetExitButton() {
		return exitButton;
	}
	
	public Image GetMoneyUnit() {
		return moneyUnit;
	}
	
	public Button GetBackButton() {
		return backButton;
	}
	
	public Button GetScreenshotPublisherButton() {
		return screenshotPublisherButton;
	}
	
	public Button GetCreditsButton() {
		return creditsButton;
	}
	
	public Button GetStoreButton() {
		return storeButton;
	}
	
	public Button GetShareButton() {
		return shareButton;
	}
	
	public Button GetOptionButton() {
		return optionButton;
	}

	public Button GetHelpButton() {
		return helpButton;
	}
	
	public Label GetMoneyLabel() {
		return moneyLabel;
	}
	
	public Label GetXPUnitLabel() {
		return xpUnitLabel;
	}
	
	public Label GetXPLabel() {
		return xpLabel;
	}
	
	public Label GetPlusLabel() {
		return plusLabel;
	}
	
	public Label GetVehicleNameLabel() {
		return vehicleNameLabel;
	}
	
	public void GoBack ()
	{
		// Never pops the last entry, so the root state stays and a lone entry makes this do
		// nothing.
		if (BackStack.Count > 1) {
			BackStack.Pop ();

			// Entries not in this list are skipped by popping again. For example, with [Main,
			// Options, Share], Share is popped, Options is not listed and is popped, and Main is
			// entered.
			if (BackStack.Peek () is TopbarMainState || BackStack.Peek () is TopbarGarageState || BackStack.Peek () is TopbarPaintshopState || 
				BackStack.Peek () is TopbarRushState || BackStack.Peek () is TopbarFreeRoamingState || BackStack.Peek () is TopbarMultiplayerConnectionModesState || 
				BackStack.Peek () is TopbarMultiplayerRaceSettingsState || BackStack.Peek () is TopbarAsyncChallengeSettingsState || BackStack.Peek () is TopbarAsyncChallengeVehicleState) {
				// base.SetState enters the state without the push in the override, so the stack
				// keeps its shape.
				base.SetState (BackStack.Peek ());
			} else {
				GoBack ();
			}
		}
	}
	
}
