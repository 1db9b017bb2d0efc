/*
 * Content state for free roaming. Entry hides the vehicle info and fades in the page indicator.
 * Exit fades out both the page indicator and the social panel.
 */
using UnityEngine;
using RenreTo.GUI;

public class ContentFreeRoamingState : IState {

	public ContentFreeRoamingState () {
	}
	
	public void Enter(StateContext context, IState fromState) {
		ContentContext ctContext = context as ContentContext;

		if (ctContext == null) {
			return;
		}

		// Vehicle info is hidden before the page indicator appears. Nothing in this state shows it
		// again.
		VehicleInfo.Instance.Hide();

		Widget pageIndicator = ctContext.GetFreeRoamingPageIndicator();
		pageIndicator.SetWidgetAnimation(new FadeInAnimation(0.50F));
	}

	public void Exit(StateContext context, IState toState) {
		ContentContext ctContext = context as ContentContext;

		if (ctContext == null) {
			return;
		}
		
		Widget pageIndicator = ctContext.GetFreeRoamingPageIndicator();
		pageIndicator.SetWidgetAnimation(new FadeOutAnimation(0.3f));

		// The social panel is faded out on exit even though Enter never touches it.
		Widget socialPanel = ctContext.GetSocialPanel();

		socialPanel.SetWidgetAnimation(new FadeOutAnimation(0.5f));
	}

	public IStateController GetController () {
		return new ContentFreeRoamingController ();
	}
}
