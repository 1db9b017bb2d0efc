/*
 * Manages the garage view. Bind reads the current player and, when that player has a vehicle, may
 * show an ad banner, subscribes to share, skin-change and store-purchase events, and announces the
 * vehicle with a VehicleSelectedEvent. Skin changes load the chosen skin, purchases close the
 * message box, and a ShareEvent toggles the social panel, whose selection switches to
 * ContentShareState. Unbind removes the subscriptions and banner and destroys the improvements
 * panel.
 */
using UnityEngine;

public class ContentGarageController : IStateController
{
	protected Player player;
	
	protected PlayerDAO playerDAO;
	protected VehicleDAO vehicleDAO;
	protected CategoryDAO categoryDAO;
	protected ContentContext context;

	#region IStateController implementation
	
	public void Bind (StateContext context)
	{
		this.context = context as ContentContext;
		if (context == null) {
			return;
		}
		
		SystemInfoDAO systemInfoDAO = new SystemInfoDAO ();
		player = systemInfoDAO.GetPlayer ();
		
		// Without a player or vehicle, Bind stops before any banner, subscription or event.
		if (player == null || player.Vehicle == null) {
			return;
		}
		
		// The banner is shown only when story 14 exists and advertising has not been removed;
		// Unbind checks the same condition to hide it.
		if (new StoryDAO().GetStory(14) != null && !new GameInfoDAO().GetGameInfo().RemoveAdvertising) {
			GoogleAdMobPlugin.ShowBanner();
		}
		
		EventBus.Instance.Subscribe<ShareEvent> (this);
		EventBus.Instance.Subscribe<ChangeSkinEvent> (this);
		EventBus.Instance.Subscribe<StoreItemBuyedEvent> (this);
		
		// Dispatched after subscribing, so this controller already listens when the event goes
		// out.
		EventBus.Instance.Dispacth (this, new VehicleSelectedEvent (player.Vehicle));
	}
	
	public void Unbind (StateContext context)
	{
		EventBus.Instance.Unsubscribe<ShareEvent> (this);
		EventBus.Instance.Unsubscribe<ChangeSkinEvent> (this);
		EventBus.Instance.Unsubscribe<StoreItemBuyedEvent> (this);
			
		if (new StoryDAO().GetStory(14) != null && !new GameInfoDAO().GetGameInfo().RemoveAdvertising) {
			GoogleAdMobPlugin.HideBanner();
		}

		// Runs before the context check, so the panel is destroyed even when no content context
		// was bound.
		ImprovementsPanel.Destroy ();
		
		if (this.context == null) {
			return;
		}
		this.context.GetSocialPanel ().OnPlatformSelected -= HandleSocialPanelOnClick;
	}
	
	public void OnChangeStateCancelled ()
	{
		
	}
	
	public bool CanChangeToState ()
	{
		return true;
	}
	
	#endregion

	private void OnChangeSkinEvent (object source, ChangeSkinEvent e)
	{
		VehicleLoader.LoadVehicleSkin (e.VehicleSkin, false);
	}
	
	private void OnStoreItemBuyedEvent (object source, StoreItemBuyedEvent e)
	{
		Messagebox.Close ();
	}
	
	private void OnShareEvent (object source, ShareEvent e)
	{
		if (!MobileUtils.IsTablet ()) {
			context.GetSocialPanel ().SetTopOffset (88.0f);
			context.GetSocialPanel ().SetRightOffset (191.0f);
		} else {
			context.GetSocialPanel ().SetRightOffset (111.0f);
		}

		context.GetSocialPanel ().ClearPlatforms ();
		context.GetSocialPanel ().SetBackgroundVisible (true);
		context.GetSocialPanel ().SetShankVisible (true);


		Fusion.Social.ISocialPlatform[] platforms = Singleton<Fusion.Social.SocialManager>.Instance.GetPlatforms ();
		foreach (Fusion.Social.ISocialPlatform platform in platforms) {
			context.GetSocialPanel ().AddPlatform (platform);
		}
		if (platforms.Length > 1) {
			if (context.GetSocialPanel ().GetVisibility ().Equals (RenreTo.GUI.Visibility.Hidden)) {
				
				// The panel opens only while ImprovementsPanel reports it is not showing;
				// otherwise the event leaves the social panel hidden.
				if (!ImprovementsPanel.Instance.IsShowing) {
					ImprovementsPanel.Instance.Hide ();
					
					context.GetPlayerPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeOutAnimation (0.0f));
					context.GetSocialPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeInAnimation (0.5f));
					
					context.GetSocialPanel ().OnPlatformSelected += HandleSocialPanelOnClick;
				}
			} else {
				context.GetPlayerPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeInAnimation (0.5f));
				context.GetSocialPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeOutAnimation (0.0f));

				context.GetSocialPanel ().OnPlatformSelected -= HandleSocialPanelOnClick;			
			}
		} else if (platforms.Length == 1) {
			context.SetState (new ContentShareState(platforms [0]));
		}
	}	
	
	private void HandleSocialPanelOnClick (Fusion.Social.ISocialPlatform socialPlatform)
	{
		context.SetState(new ContentShareState(socialPlatform));
	}
}
