/*
 * Top bar state that fades the back button in on every entry, whatever the previous state, but
 * fades it out only when leaving for TopbarMainState. Its controller is the plain
 * TopbarController.
 */
using RenreTo.GUI;
using UnityEngine;

public class TopbarRushState : IState {

	#region IState implementation

	public void Enter (StateContext context, IState fromState)
	{
		TopbarContext topbar = context as TopbarContext;
		
		if (topbar == null)
			return;
		
		Button back = topbar.GetBackButton ();
		
		if (back != null) {
			back.SetWidgetAnimation (new FadeInAnimation (0.2f));
		}
	}

	public void Exit (StateContext context, IState toState)
	{
		TopbarContext topbar = context as TopbarContext;
		
		if (topbar == null)
			return;
		
		if (toState != null && toState is TopbarMainState) {
			Button back = topbar.GetBackButton ();
			
			if (back != null) {
				back.SetWidgetAnimation (new FadeOutAnimation (0.2f));
			}
		}
	}

	#endregion

	public IStateController GetController ()
	{
		return new TopbarController ();
	}

}
