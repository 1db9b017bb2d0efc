/*
 * Top bar state for the paint shop. Entering fades in the vehicle name, enlarged on non-tablets,
 * hides the plus label unless story 14 is stored, and enables the back button and, when a posting
 * platform exists, the screenshot button. Exit fades the name out and shows the plus label again.
 */
using RenreTo.GUI;
using Fusion.Social;
using UnityEngine;

public class TopbarPaintshopState : IState {
	
	private static float SCALE_FACTOR = (float)GUIManager.GetScreenHeight () / (float)GUIManager.RelativeHeight;
	
	#region IState implementation

	public void Enter (StateContext context, IState fromState)
	{
		TopbarContext topbar = context as TopbarContext;
		
		if (topbar == null) {
			return;
		}
		
		FadeInAnimation fade = new FadeInAnimation (0.2f);
		Label vehicleName = topbar.GetVehicleNameLabel ();
		
		if (vehicleName != null) {
			if (!MobileUtils.IsTablet ()) {
				// The font size is rounded up, e.g. a scale of 1.5 gives ceil(90) = 90 and 1.3
				// gives 78.
				vehicleName.GetStyle ().fontSize = Mathf.CeilToInt (60 * SCALE_FACTOR);
			}
			
			vehicleName.SetWidgetAnimation (fade);
		}
		
		StoryDAO dao = new StoryDAO ();
		
		if (dao.GetStory (14) == null)
			topbar.GetPlusLabel ().SetVisibility (Visibility.INVISIBLE);

		Button screenshotPublisherButton = topbar.GetScreenshotPublisherButton ();
		
		// This only enables the button; with no platform found, it keeps whatever state it had.
		if (SocialManager.Instance.GetPlatforms (SocialFeatures.Post, true).Length > 0) {
			screenshotPublisherButton.SetEnabled (true);
		}
		
		topbar.GetBackButton ().SetEnabled (true);
	}
	
	public void Exit (StateContext context, IState toState)
	{
		TopbarContext topbar = context as TopbarContext;
		
		if (topbar == null) {
			return;
		}
		
		FadeOutAnimation fade = new FadeOutAnimation (0.2f);
		Label vehicleName = topbar.GetVehicleNameLabel ();

		if (vehicleName != null)
			vehicleName.SetWidgetAnimation (fade);
	
		topbar.GetPlusLabel ().SetVisibility (Visibility.VISIBLE);
	}

	#endregion
	
	public IStateController GetController ()
	{
		return new TopbarPaintshopController ();
	}
	
}
