/*
 * Runs the main content screen. Bind checks two achievement thresholds for the current player,
 * lays out the player name panel, publishes the player's vehicle, starts a VehicleIterator whose
 * position drives the previous and next buttons, may show an interstitial ad and subscribes to
 * share and screenshot events. Both events share one social panel; two flags record which event
 * last left it open, so the other event swaps the selection handler instead of closing it. Share
 * selections switch to ContentShareState; screenshot selections update achievements and a
 * leaderboard, then publish.
 */
using UnityEngine;

public class ContentMainController : IStateController
{
	protected ContentContext context;
	protected VehicleIterator vehicleIterator;
	/// <summary>
	/// Height-based factor from pixels to the GUI's relative units, applied here to horizontal
	/// sizes of the player name panel as well.
	/// </summary>
	private static float REVERSE_SCALE_FACTOR_Y = (float)RenreTo.GUI.GUIManager.RelativeHeight / (float)RenreTo.GUI.GUIManager.GetScreenHeight();
	/// <summary>
	/// True when the last ShareEvent left the social panel fading in or without animation;
	/// OnScreenshotEvent clears it.
	/// </summary>
	private bool isOnShareEvent;
	/// <summary>
	/// True when the last ScreenshotEvent left the social panel fading in or without animation;
	/// OnShareEvent clears it.
	/// </summary>
	private bool isOnScreenshotEvent;
	
	#region IStateController implementation
	
	public void Bind (StateContext context)
	{
		this.context = context as ContentContext;
		
		if (context == null) {
			return;
		}
		
		RenreTo.Persistence.DBManager.EnqueChecksumVerification = false;
		this.context.GetPlayerPanel ().OnTouchBegan += OnPlayerPanelTouchBegan;
		this.context.GetNextVehicle ().OnClick += HandleNextVehicleOnClick;
		this.context.GetPrevVehicle ().OnClick += HandlePrevVehicleOnClick;
		
		SystemInfoDAO systemInfoDAO = new SystemInfoDAO ();
		
		Player player = systemInfoDAO.GetPlayer ();		

		// Xp must equal 99 exactly; each threshold met completes its achievement once and adds
		// 3.45 to id 24, and IsAchieved stops later Binds from adding it again.
		if (player.Xp == 99 && !Singleton<AchievementManager>.Instance.IsAchieved (14)) {
			Singleton<AchievementManager>.Instance.SetProgress (14, 100.0f);
			Singleton<AchievementManager>.Instance.SetProgress (24, Singleton<AchievementManager>.Instance.GetProgress (24) + 3.45);
		}
		if (player.Money >= 1000000 && !Singleton<AchievementManager>.Instance.IsAchieved (23)) {
			Singleton<AchievementManager>.Instance.SetProgress (23, 100.0f);
			Singleton<AchievementManager>.Instance.SetProgress (24, Singleton<AchievementManager>.Instance.GetProgress (24) + 3.45);
		}

		this.context.GetPlayerName ().SetText (player.Name);
		// The icon's right offset is the name's pixel width less 6 px in relative units, and the
		// panel width spans the icon plus that offset, so the panel follows the name's length.
		this.context.GetPlayerIcon ().SetRightOffset ((this.context.GetPlayerName ().GetWidthInPixels () - 6f) * REVERSE_SCALE_FACTOR_Y);
		this.context.GetPlayerPanel ().SetWidth ((this.context.GetPlayerIcon ().GetWidthInPixels () + this.context.GetPlayerIcon ().GetRightOffset()) * REVERSE_SCALE_FACTOR_Y);
		
		EventBus.Instance.Dispacth (this, new VehicleSelectedEvent (player.Vehicle));

		// Stores the vehicle in the session under PLAYER_VEHICLE after announcing it.
		SessionManager.Instance.Set (Constants.PLAYER_VEHICLE, player.Vehicle);		

		vehicleIterator = new VehicleIterator ();
		vehicleIterator.Initialize (true, int.MaxValue);
			
		// Clears leftover button animations; the first fade uses duration 0.15 with delay 0.35,
		// while later clicks fade with zero duration.
		this.context.GetPrevVehicle ().SetWidgetAnimation (null, null);
		this.context.GetNextVehicle ().SetWidgetAnimation (null, null);	
		
		PrevAndNextButtonsVisibility (0.15f, 0.35f);
		
		// Shown on every Bind unless advertising has been removed.
		if (!new GameInfoDAO().GetGameInfo().RemoveAdvertising) {
			GoogleAdMobPlugin.ShowInterstitial();
		}
			
		
		EventBus.Instance.Subscribe<ShareEvent> (this);
		EventBus.Instance.Subscribe<ScreenshotEvent> (this);
	}
	
	public void Unbind (StateContext context)
	{
		// Both social handlers are removed, since either may still be attached if the panel was
		// open when the state changed.
		this.context.GetPlayerPanel ().OnTouchBegan -= OnPlayerPanelTouchBegan;
		this.context.GetNextVehicle ().OnClick -= HandleNextVehicleOnClick;
		this.context.GetPrevVehicle ().OnClick -= HandlePrevVehicleOnClick;
		this.context.GetSocialPanel ().OnPlatformSelected -= HandleShareOnClick;
		this.context.GetSocialPanel ().OnPlatformSelected -= HandleScreenshotPublisherOnClick;

		vehicleIterator.Deinitialize();
		
		EventBus.Instance.Unsubscribe<ShareEvent> (this);
		EventBus.Instance.Unsubscribe<ScreenshotEvent> (this);
	}

	public void OnChangeStateCancelled ()
	{

	}
	
	public bool CanChangeToState ()
	{
		return true;
	}

	#endregion
	
	private void OnPlayerPanelTouchBegan (RenreTo.Gestures.TouchBeganEvent e)
	{
		// The displayed name, trimmed, seeds the dialog, and ChangeName receives the result.
		ChooseNameDialog.Show (context.GetPlayerName ().GetText ().Trim (), ChangeName);
	}
	
	private void HandlePrevVehicleOnClick (RenreTo.GUI.Widget source)
	{
		vehicleIterator.Previous ();
		PrevAndNextButtonsVisibility (0.0f,0.0f);
	}
	
	private void HandleNextVehicleOnClick (RenreTo.GUI.Widget source)
	{
		vehicleIterator.Next ();
		PrevAndNextButtonsVisibility (0.0f,0.0f);
	}
	
	private void ChangeName (string playerName)
	{
		// Reloads the player, persists the new name, then repeats Bind's layout so icon offset and
		// panel width follow the new text.
		SystemInfoDAO systemInfoDAO = new SystemInfoDAO ();
		Player player = systemInfoDAO.GetPlayer ();
		player.Name = playerName;
		
		PlayerDAO playerDAO = new PlayerDAO ();
		playerDAO.Persist (player);

		context.GetPlayerName ().SetText (playerName);
		context.GetPlayerIcon ().SetRightOffset ((context.GetPlayerName ().GetWidthInPixels () - 6f) * REVERSE_SCALE_FACTOR_Y);
		context.GetPlayerPanel ().SetWidth ((this.context.GetPlayerIcon ().GetWidthInPixels () + this.context.GetPlayerIcon ().GetRightOffset()) * REVERSE_SCALE_FACTOR_Y);
	}
	
	private void PrevAndNextButtonsVisibility (float duration, float delay)
	{
		// One fade-in and one fade-out instance serve both buttons; only fade-in takes the delay.
		// The previous button fades out at the first vehicle, the next button at the last.
		RenreTo.GUI.FadeInAnimation fadeInAnimation = new RenreTo.GUI.FadeInAnimation (duration, delay);
		RenreTo.GUI.FadeOutAnimation fadeOutAnimation = new RenreTo.GUI.FadeOutAnimation (duration);
		
		if(vehicleIterator.IsFirst) {
			context.GetPrevVehicle ().SetWidgetAnimation (fadeOutAnimation, null);
		} else {
			context.GetPrevVehicle ().SetWidgetAnimation (fadeInAnimation, null);
		}
		
		if(vehicleIterator.IsLast) {
			context.GetNextVehicle ().SetWidgetAnimation (fadeOutAnimation, null);
		} else {
			context.GetNextVehicle ().SetWidgetAnimation (fadeInAnimation, null);
		}
	}
	
	private void OnShareEvent(object source, ShareEvent e)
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

		// When no screenshot panel is open this toggles the panel; when one is open the panel
		// stays up, now listing all platforms, and the handler is switched from screenshot to
		// share.
		if (platforms.Length > 1) {			
			if (!isOnScreenshotEvent) {
				if (context.GetSocialPanel ().GetVisibility ().Equals (RenreTo.GUI.Visibility.Hidden)) {
					context.GetPlayerPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeOutAnimation (0.0f));
					context.GetSocialPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeInAnimation (0.5f));
				
					context.GetSocialPanel ().OnPlatformSelected += HandleShareOnClick;
				} else {
					context.GetPlayerPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeInAnimation (0.5f));
					context.GetSocialPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeOutAnimation (0.0f));

					context.GetSocialPanel ().OnPlatformSelected -= HandleShareOnClick;			
				}
			} else {				
				context.GetSocialPanel ().OnPlatformSelected -= HandleScreenshotPublisherOnClick;
				context.GetSocialPanel ().OnPlatformSelected += HandleShareOnClick;
			}
		} else if (platforms.Length == 1) {
			context.SetState (new ContentShareState(platforms [0]));
		}
		
		// True also on the one-platform and no-platform paths where no animation was set; false
		// only when a fade-out was started.
		if (context.GetSocialPanel ().GetWidgetAnimation() is RenreTo.GUI.FadeInAnimation || context.GetSocialPanel ().GetWidgetAnimation() == null) {
			this.isOnShareEvent = true;
		} else {
			this.isOnShareEvent = false;
		}
		this.isOnScreenshotEvent = false;
	}
	
	private void HandleShareOnClick (Fusion.Social.ISocialPlatform socialPlatform)
	{
		context.SetState(new ContentShareState(socialPlatform));
	}
	
	private void OnScreenshotEvent(object source, ScreenshotEvent e)
	{
		if (!MobileUtils.IsTablet ()) {
			context.GetSocialPanel ().SetTopOffset (88.0f);
			// Uses larger right offsets than the share layout for phone and tablet.
			context.GetSocialPanel ().SetRightOffset (507.0f);
		} else {
			context.GetSocialPanel ().SetRightOffset (275.0f);
		}

		context.GetSocialPanel ().ClearPlatforms ();
		context.GetSocialPanel ().SetBackgroundVisible (true);
		context.GetSocialPanel ().SetShankVisible (true);
		
		// Only platforms that support posting are listed.
		Fusion.Social.ISocialPlatform[] platforms = Singleton<Fusion.Social.SocialManager>.Instance.GetPlatforms (Fusion.Social.SocialFeatures.Post);
		foreach (Fusion.Social.ISocialPlatform platform in platforms) {
			context.GetSocialPanel ().AddPlatform (platform);
		}

		if (platforms.Length > 1) {
			if (!isOnShareEvent) {
				if (context.GetSocialPanel ().GetVisibility ().Equals (RenreTo.GUI.Visibility.Hidden)) {
					context.GetPlayerPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeOutAnimation (0.0f));
					context.GetSocialPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeInAnimation (0.5f));
					
					context.GetSocialPanel ().OnPlatformSelected += HandleScreenshotPublisherOnClick;
				} else {
					context.GetPlayerPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeInAnimation (0.5f));
					context.GetSocialPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeOutAnimation (0.0f));

					context.GetSocialPanel ().OnPlatformSelected -= HandleScreenshotPublisherOnClick;			
				}
			} else {
				context.GetSocialPanel ().OnPlatformSelected -= HandleShareOnClick;
				context.GetSocialPanel ().OnPlatformSelected += HandleScreenshotPublisherOnClick;
			}
		} else if (platforms.Length == 1) {
			// With a single posting platform the screenshot is published at once with the
			// localized message, with no selection step.
			ScreenshotPublisher.Instance.Publish (Localize.Instance.LocalizeKey("@{Facebook.Message}"), platforms[0]);
		}
		
		if (context.GetSocialPanel ().GetWidgetAnimation() is RenreTo.GUI.FadeInAnimation || context.GetSocialPanel ().GetWidgetAnimation() == null) {
			this.isOnScreenshotEvent = true;
		} else {
			this.isOnScreenshotEvent = false;
		}
		this.isOnShareEvent = false;
	}
	
	private void HandleScreenshotPublisherOnClick (Fusion.Social.ISocialPlatform socialPlatform)
	{
		// Same rule as for sharing elsewhere: id 26 once with 3.45 added to id 24, and 6.7 on id
		// 27 with 3.45 more on 24 only when that step achieves it.
		if (!Singleton<AchievementManager>.Instance.IsAchieved (26)) {
			Singleton<AchievementManager>.Instance.SetProgress (26, 100.00f);
			Singleton<AchievementManager>.Instance.SetProgress (24, Singleton<AchievementManager>.Instance.GetProgress (24) + 3.45);
		}
		
		bool achievedFollowOnFacebookAchievement = Singleton<AchievementManager>.Instance.IsAchieved (27);
		if (!achievedFollowOnFacebookAchievement) {
			Singleton<AchievementManager>.Instance.SetProgress (27, Singleton<AchievementManager>.Instance.GetProgress (27) + 6.7);
			if (!achievedFollowOnFacebookAchievement && Singleton<AchievementManager>.Instance.IsAchieved (27)) {
				Singleton<AchievementManager>.Instance.SetProgress (24, Singleton<AchievementManager>.Instance.GetProgress (24) + 3.45);
			}
		}
		
		// Leaderboard 1 gains 20 for every published screenshot, whatever the achievement state.
		Singleton<LeaderboardManager>.Instance.Increment (1, 20L);
		ScreenshotPublisher.Instance.Publish (Localize.Instance.LocalizeKey("@{Facebook.Message}"), socialPlatform);
	}
}
