/*
 * Top bar state for the store screen. It shares one fade animation among the buttons in each
 * transition. Coming from the main state fades the back button in, and going back to it fades it
 * out. Coming from the paintshop fades in store, option and credits, and going to it fades the
 * same three out. It is the only top bar state here whose controller is TopBarStoreController
 * rather than TopbarController.
 */
using RenreTo.GUI;
/// <summary>
/// Top bar store state.
/// </summary>
public class TopBarStoreState : IState
{
	public TopBarStoreState ()
	{
	}
	
	public void Enter(StateContext context, IState fromState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}
		FadeInAnimation animation = new FadeInAnimation (.2f);
		if (fromState != null && fromState is TopbarMainState) {
			Button backButton = tbContext.GetBackButton ();
			if (backButton != null) {
				backButton.SetWidgetAnimation (animation);
			}
		}

		// The share button is not part of this set, unlike the garage state's paintshop
		// transition, which also fades share.
		if (fromState != null && fromState is TopbarPaintshopState) {
			Button store = tbContext.GetStoreButton ();
			if (store != null) {
				store.SetWidgetAnimation (animation);
			}

			Button option = tbContext.GetOptionButton ();
			if (option != null) {
				option.SetWidgetAnimation (animation);
			}

			
			Button credits = tbContext.GetCreditsButton ();
			if (credits != null) {
				credits.SetWidgetAnimation (animation);
			}
			
		}
	}
	
	public void Exit(StateContext context, IState toState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}
		FadeOutAnimation animation = new FadeOutAnimation (.2f);
		if (toState != null && toState is TopbarMainState) {
			Button backButton = tbContext.GetBackButton ();
			if (backButton != null) {
				backButton.SetWidgetAnimation (animation);
			}
		}

		if (toState != null && toState is TopbarPaintshopState) {
			Button store = tbContext.GetStoreButton ();
			if (store != null) {
				store.SetWidgetAnimation (animation);
			}
			
			Button option = tbContext.GetOptionButton ();
			if (option != null) {
				option.SetWidgetAnimation (animation);
			}
			
			
			Button credits = tbContext.GetCreditsButton ();
			if (credits != null) {
				credits.SetWidgetAnimation (animation);
			}
		}
	}
	
	public IStateController GetController()
	{
		return new TopBarStoreController (); 
	}
	
}
