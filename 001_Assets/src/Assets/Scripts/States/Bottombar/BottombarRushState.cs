/*
 * Bottom-bar state that does nothing on entry. On exit it fades out the Buy button, but only if
 * that button exists and a story record with id 14 is found.
 */
using UnityEngine;
using RenreTo.GUI;

public class BottombarRushState : IState {
	
	public BottombarRushState () {
	}

	public void Enter(StateContext context, IState fromState) {
		if (context == null) {
			return;
		}

		// Do nothing!
	}

	public void Exit(StateContext context, IState toState) {
		BottombarContext btContext = context as BottombarContext;

		if (btContext == null) {
			return;
		}
		
		Button buyButton = btContext.GetBuyButton ();

		StoryDAO storyDAO = new StoryDAO();

		// Both conditions must hold. A missing story leaves the Buy button as it is.
		if (buyButton != null && storyDAO.GetStory(14) != null) {
			buyButton.SetWidgetAnimation(new FadeOutAnimation(0.2f));
		}
	}

	public IStateController GetController () {
		return new BottombarRushController ();
	}
}
