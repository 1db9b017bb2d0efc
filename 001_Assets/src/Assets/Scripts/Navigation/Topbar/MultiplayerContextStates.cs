/*
 * Top bar states for the multiplayer screens. The connection modes state fades the back button in
 * when it comes from the main state and out when it goes to it. The lobby host and race settings
 * states only check the context type and change nothing. Every GetController returns a new
 * TopbarController.
 */
using RenreTo.GUI;
/// <summary>
/// Top bar multiplayer connection modes state.
/// </summary>
public class TopbarMultiplayerConnectionModesState : IState
{
	public TopbarMultiplayerConnectionModesState ()
	{
	}
	
	public void Enter(StateContext context, IState fromState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}	
		// Only arrival from the main state needs the fade. Other top bar states fade the back
		// button out only on their way to the main state, so it is still showing when they come
		// here.
		if (fromState != null && fromState is TopbarMainState) {
			Button backButton = tbContext.GetBackButton ();
			if (backButton != null) {
				backButton.SetWidgetAnimation (new FadeInAnimation (.2f));
			}
		}
	}
	
	public void Exit(StateContext context, IState toState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}
		if (toState != null && toState is TopbarMainState) {
			Button backButton = tbContext.GetBackButton ();
			if (backButton != null) {
				backButton.SetWidgetAnimation (new FadeOutAnimation (.2f));
			}
		}
	}
	
	public IStateController GetController()
	{
		return new TopbarController();
	}
	
}

/// <summary>
/// Enter and Exit cast the context and return, so this state leaves the top bar unchanged.
/// </summary>
public class TopbarMultiplayerLobbyHostState : IState 
{
	public TopbarMultiplayerLobbyHostState ()
	{
	}
	
	public void Enter(StateContext context, IState fromState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}
	}
	
	public void Exit(StateContext context, IState toState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}

	}
	
	public IStateController GetController()
	{
		return new TopbarController();
	}
	
}


public class TopbarMultiplayerRaceSettingsState : IState 
{
	public TopbarMultiplayerRaceSettingsState ()
	{
	}
	
	public void Enter(StateContext context, IState fromState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}
	}
	
	public void Exit(StateContext context, IState toState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}

	}
	
	public IStateController GetController()
	{
		return new TopbarController();
	}
	
}
