/*
 * Top bar state for the garage, which swaps the button set according to the state it comes from or
 * goes to. Coming from the paintshop fades the screenshot publisher out and the credits, store,
 * share and option buttons in. Going to the paintshop reverses this, placing the publisher before
 * it fades in. Coming from or going to the main state fades the back button in or out. Enter also
 * enables buttons based on whether story 14 exists.
 */
using RenreTo.GUI;
/// <summary>
/// Top bar garage state.
/// </summary>
public class TopbarGarageState : IState
{
	public TopbarGarageState ()
	{
	}
	
	public void Enter(StateContext context, IState fromState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}
		// Each button in one transition receives the same animation instance.
		FadeInAnimation fadeInAnimation = new FadeInAnimation (.2f);
		FadeOutAnimation fadeOutAnimation = new FadeOutAnimation (.2f);
		if (fromState != null && fromState is TopbarPaintshopState) {

			Button screenshotPublisher = tbContext.GetScreenshotPublisherButton();
			if( screenshotPublisher != null)
			{
				screenshotPublisher.SetWidgetAnimation(fadeOutAnimation);
			}

			Button credits = tbContext.GetCreditsButton();
			if( credits != null)
			{
				credits.SetWidgetAnimation(fadeInAnimation);
			}

			Button store = tbContext.GetStoreButton();
			if( store != null)
			{
				store.SetWidgetAnimation(fadeInAnimation);
			}

			Button share = tbContext.GetShareButton();
			if( share != null)
			{
				share.SetWidgetAnimation(fadeInAnimation);
			}

			Button option = tbContext.GetOptionButton();
			if( option != null)
			{
				option.SetWidgetAnimation(fadeInAnimation);
			}
		}

		if (fromState != null && fromState is TopbarMainState) {
			Button backButton = tbContext.GetBackButton ();
			if (backButton != null) {
				backButton.SetWidgetAnimation (fadeInAnimation);
			}
		}

		StoryDAO storyDAO = new StoryDAO();
		// With no story 14 the back button is disabled. Otherwise back and store are enabled. The
		// store button is left as it was in the first case. Neither button is null-checked here.
		if(storyDAO.GetStory(14) == null) {
			tbContext.GetBackButton().SetEnabled(false);
		} else {
			tbContext.GetBackButton().SetEnabled(true);
			tbContext.GetStoreButton().SetEnabled(true);
		}
	}
	
	public void Exit(StateContext context, IState toState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}
		FadeInAnimation fadeInAnimation = new FadeInAnimation (.2f);
		FadeOutAnimation fadeOutAnimation = new FadeOutAnimation (.2f);

		if (toState != null && toState is TopbarPaintshopState) {
			Button screenshotPublisher = tbContext.GetScreenshotPublisherButton();
			if( screenshotPublisher != null)
			{
				// Phones pin the publisher 100 from the right and reset its anchors. Tablets only
				// use a right offset of 75.
				if(!MobileUtils.IsTablet()) {
					screenshotPublisher.SetRightOffset(100);
					screenshotPublisher.SetAnchors(new Widget.Anchors( true, false,  true, true));
				} else {
					screenshotPublisher.SetRightOffset(75);
				}

				screenshotPublisher.SetWidgetAnimation(fadeInAnimation);
			}

			Button credits = tbContext.GetCreditsButton();
			if( credits != null)
			{
				credits.SetWidgetAnimation(fadeOutAnimation);
			}
			
			Button store = tbContext.GetStoreButton();
			if( store != null)
			{
				store.SetWidgetAnimation(fadeOutAnimation);
			}
			
			Button share = tbContext.GetShareButton();
			if( share != null)
			{
				share.SetWidgetAnimation(fadeOutAnimation);
			}
			
			Button option = tbContext.GetOptionButton();
			if( option != null)
			{
				option.SetWidgetAnimation(fadeOutAnimation);
			}
		}
		if (toState != null && toState is TopbarMainState) {
			Button backButton = tbContext.GetBackButton ();
			if (backButton != null) {
				backButton.SetWidgetAnimation (fadeOutAnimation);
			}

			Button screenshotPublisher = tbContext.GetScreenshotPublisherButton();
			if( screenshotPublisher != null)
			{
				if(!MobileUtils.IsTablet()) {
					// On phones, 520 is the same right offset TopbarMainState gives the publisher
					// in its phone layout, so the publisher lines up with the main row.
					screenshotPublisher.SetRightOffset(520);
					screenshotPublisher.SetAnchors(new Widget.Anchors( true, false,  true, true));
				} else {
					screenshotPublisher.SetRightOffset(295);
				}
				
				screenshotPublisher.SetWidgetAnimation(fadeInAnimation);
			}
		}
	}
	
	public IStateController GetController()
	{
		return new TopbarController();
	}
}
