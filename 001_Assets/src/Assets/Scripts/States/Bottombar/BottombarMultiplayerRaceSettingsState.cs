/*
 * Bottom-bar state that fades the context's Next button in on entry and out on exit, and hands out
 * a race-settings controller. A context that is not a BottombarContext, or a missing Next button,
 * turns either transition into a no-op.
 */
using UnityEngine;
using RenreTo.GUI;

public class BottombarMultiplayerRaceSettingsState : IState {
	
	public BottombarMultiplayerRaceSettingsState () {
	}

	public void Enter(StateContext context, IState fromState) {
		BottombarContext btContext = context as BottombarContext;

		if (btContext == null) {
			return;
		}
		
		Button nextButton = btContext.GetNextButton ();

		if (nextButton != null) {
			nextButton.SetWidgetAnimation(new FadeInAnimation(0.2F, 0.5f));
		}
	}

	public void Exit(StateContext context, IState toState) {
		BottombarContext btContext = context as BottombarContext;

		if (btContext == null) {
			return;
		}
		
		Button nextButton = btContext.GetNextButton ();

		if (nextButton != null) {
			// Unlike the fade-in, this fade-out is built with two timing arguments.
			nextButton.SetWidgetAnimation(new FadeOutAnimation(0.2F, 0.5f));
		}
	}

	public IStateController GetController () {
		return new BottombarMultiplayerRaceSettingsController ();
	}
}
