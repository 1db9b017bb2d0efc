/*
 * Provides the IStateController implementations that drive a bottom bar's buttons in the paint
 * shop, async-challenge and garage states. Each Bind casts the context to BottombarContext,
 * attaches button handlers and EventBus subscriptions, and the matching Unbind detaches them
 * again. The paint shop controller switches between the layers and skins panels and turns
 * transform buttons into layer events. The garage controller unlocks buttons from stored Story
 * records, shows buy or paint options depending on ownership of the selected vehicle, and runs
 * purchases through persistence, achievements and the leaderboard. Story records also act as
 * show-once flags for tutorial dialogs, which persist a Story once the dialog closes with a
 * negative page index.
 */
using System;
using UnityEngine;
using RenreTo.GUI;
using RenreTo.Concurrency;
using Fusion.Social;
using System.Collections.Generic;

public class BottombarPaintshopController : IStateController {
	
	/// <summary>
	/// Set by Bind and used by every handler below; Unbind dereferences it without a null check, so
	/// Unbind expects a Bind that got past both early returns.
	/// </summary>
	private BottombarContext btContext;

	/// <summary>
	/// Raised only around the two programmatic SetToggled(false) calls in Bind, so the toggle
	/// handlers, which test this flag, skip the upgrade sound for those resets.
	/// </summary>
	private bool isBind;
	
	public BottombarPaintshopController()
	{
	}

	/// <summary>
	/// Returns before subscribing anything when the context is null or not a BottombarContext.
	/// </summary>
	public void Bind(StateContext context)
	{
		if (context == null) {
			return;
		}
		
		btContext = (context as BottombarContext);
		if (btContext == null) {
			return;
		}

        EventBus.Instance.Subscribe<GoToStoreEvent>(this);
        EventBus.Instance.Subscribe<LayerSelectedEvent>(this);
        btContext.GetLayersButton().OnToggled+=OnLayersButtonToggled;
		btContext.GetSkinsButton().OnToggled+=OnSkinsButtonToggled;
		btContext.GetMoveLayerButton().OnToggled+=OnMoveButtonToggled;
		btContext.GetRotateLayerButton().OnToggled+=OnRotateButtonToggled;
		btContext.GetScaleLayerButton().OnToggled+=OnScaleButtonToggled;
		btContext.GetScaleVerticalLayerButton().OnToggled+=OnScaleVerticalToggled;
		btContext.GetScaleHorizontalLayerButton().OnToggled+=OnScaleHorizontalToggled;
		btContext.GetFlipHorizontalLayerButton().OnClick+=OnFlipHorizontalLayerClicked;
		btContext.GetFlipVerticalLayerButton().OnClick+=OnFlipVerticalLayerButtonClicked;

		isBind = true;
		btContext.GetLayersButton().SetToggled(false);
		btContext.GetSkinsButton().SetToggled(false);
		isBind = false;

		StoryDAO storyDAO = new StoryDAO();
		// The story 24 dialog is offered only once story 18 is recorded and story 24 is not; a
		// negative page index records story 24 so the dialog is not repeated, then toggles the
		// skins button on, which opens the skins panel through OnSkinsButtonToggled.
		if (storyDAO.GetStory(18) != null && storyDAO.GetStory(24) == null) {
			NewStoryDialog.Show(24, 0.5f, (int pageindex)=>{
				
				if(pageindex < 0) {					
					Story _story = new Story(24);
					storyDAO.Persist(_story);
					btContext.GetSkinsButton().SetToggled(true);
				}
			});
		}
	}
	
	
	/// <summary>
	/// Mirrors Bind, removing the same two subscriptions and nine handlers.
	/// </summary>
	public void Unbind(StateContext context)
	{
        EventBus.Instance.Unsubscribe<GoToStoreEvent>(this);
        EventBus.Instance.Unsubscribe<LayerSelectedEvent>(this);
        btContext.GetLayersButton().OnToggled-=OnLayersButtonToggled;
        btContext.GetSkinsButton().OnToggled-=OnSkinsButtonToggled;
		btContext.GetMoveLayerButton().OnToggled-=OnMoveButtonToggled;
		btContext.GetRotateLayerButton().OnToggled-=OnRotateButtonToggled;
		btContext.GetScaleLayerButton().OnToggled-=OnScaleButtonToggled;
		btContext.GetScaleVerticalLayerButton().OnToggled-=OnScaleVerticalToggled;
		btContext.GetScaleHorizontalLayerButton().OnToggled-=OnScaleHorizontalToggled;
		btContext.GetFlipHorizontalLayerButton().OnClick-=OnFlipHorizontalLayerClicked;
		btContext.GetFlipVerticalLayerButton().OnClick-=OnFlipVerticalLayerButtonClicked;
	}
	
	public void OnChangeStateCancelled()
	{
	
	}
	
	public bool CanChangeToState()
	{
		return true;
	}

	/// <summary>
	/// Toggled off: hides the layers panel together with the color picker and vinyls panel. Toggled
	/// on: untoggles the skins button, shows layers, hides skins and announces the layers panel
	/// with LayerPanelEvent.
	/// </summary>
	private void OnLayersButtonToggled(Widget source)
	{
		if (!isBind) {
			AudioManager.Instance.PlayCarUpgrades();
		}
		if(!((Toggle)source).IsToggled()) {
			LayersPanel.Instance.Hide();
			ColorPicker.Instance.Hide();
			VinylsPanel.Instance.Hide();
		} else {
			btContext.GetSkinsButton().SetToggled(false);
			LayersPanel.Instance.Show();
			SkinsPanel.Instance.Hide();
			EventBus.Instance.Dispacth(this, new LayerPanelEvent());
		}
	}

	/// <summary>
	/// Toggled on with LayersPanel.SaveSkin() returning true asks for confirmation first; both
	/// answers end in the same destroy-and-open sequence, and only Accept also dispatches
	/// SkinSavedEvent. When SaveSkin() returns false the panel is destroyed and skins open at once.
	/// </summary>
	private void OnSkinsButtonToggled(Widget source)
	{
		if (!isBind) {
			AudioManager.Instance.PlayCarUpgrades();
		}
		if(!((Toggle)source).IsToggled()) {
			SkinsPanel.Instance.Hide();
		} else {
			if(LayersPanel.Instance.SaveSkin()) {
				Messagebox.EnableTitleBar(true);
				Messagebox.Show("@{Paintshop.SaveSkin.Title}", "@{Paintshop.SaveSkin.Message02}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(),
				                Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), OnMessageBoxSaveSkinAcceptClicked, OnMessageBoxSaveSkinCancelClicked); 
			}
			else {
				LayersPanel.Destroy();
				OpenPanel();
			}
		}
	}

	/// <summary>
	/// Untoggles the layers button and explicitly hides every layer-related panel before showing
	/// skins, so only one of the two panel groups is visible.
	/// </summary>
	private void OpenPanel()
	{
		btContext.GetLayersButton().SetToggled(false);
		LayersPanel.Instance.Hide();
		ColorPicker.Instance.Hide();
		VinylsPanel.Instance.Hide();

		SkinsPanel.Instance.Show();
	}

	private void OnMessageBoxSaveSkinAcceptClicked()
	{
		EventBus.Instance.Dispacth(this, new SkinSavedEvent());
		LayersPanel.Destroy();
		OpenPanel();
	}

	private void OnMessageBoxSaveSkinCancelClicked()
	{
		LayersPanel.Destroy();
		OpenPanel();
	}

	/// <summary>
	/// The toggle state is not inspected, so a LayerToggleChangeEvent with the button's action type
	/// is dispatched on both on and off transitions.
	/// </summary>
	private void OnMoveButtonToggled(Widget source)
	{
		AudioManager.Instance.PlayCarUpgrades();
		EventBus.Instance.Dispacth(this, new LayerToggleChangeEvent(LayerToggleChangeEvent.LayerActionType.Move));
	}

	private void OnRotateButtonToggled(Widget source)
	{
		AudioManager.Instance.PlayCarUpgrades();
		EventBus.Instance.Dispacth(this, new LayerToggleChangeEvent(LayerToggleChangeEvent.LayerActionType.Rotate));
	}

	private void OnScaleButtonToggled(Widget source)
	{
		AudioManager.Instance.PlayCarUpgrades();
		EventBus.Instance.Dispacth(this, new LayerToggleChangeEvent(LayerToggleChangeEvent.LayerActionType.Scale));
	}
	
	private void OnScaleVerticalToggled(Widget source)
	{
		AudioManager.Instance.PlayCarUpgrades();
		EventBus.Instance.Dispacth(this, new LayerToggleChangeEvent(LayerToggleChangeEvent.LayerActionType.ScaleY));
	}

	private void OnScaleHorizontalToggled(Widget source)
	{
		AudioManager.Instance.PlayCarUpgrades();
		EventBus.Instance.Dispacth(this, new LayerToggleChangeEvent(LayerToggleChangeEvent.LayerActionType.ScaleX));
	}
	
	/// <summary>
	/// Flip buttons are plain clicks rather than toggles; each click dispatches one LayerFlipEvent.
	/// </summary>
	private void OnFlipHorizontalLayerClicked(Widget source)
	{
		AudioManager.Instance.PlayCarUpgrades();
		EventBus.Instance.Dispacth(this, new LayerFlipEvent(LayerFlipEvent.FlipDirection.Horizontal));
	}
	
	private void OnFlipVerticalLayerButtonClicked(Widget source)
	{
		AudioManager.Instance.PlayCarUpgrades();
		EventBus.Instance.Dispacth(this, new LayerFlipEvent(LayerFlipEvent.FlipDirection.Vertical));
	}
	
	private void OnGoToStoreEvent(object source, GoToStoreEvent e)
	{
		// Leaves the paint shop by switching the context to the store state.
		btContext.SetState(new BottomBarStoreState());
	}

	/// <summary>
	/// Selecting a layer turns the move button on.
	/// </summary>
	private void OnLayerSelectedEvent(object source, LayerSelectedEvent evt)
	{
		btContext.GetMoveLayerButton().SetToggled(true);
	}
}


/// <summary>
/// Only the next button is wired up, and its click handler has an empty body.
/// </summary>
public class BottombarAsyncChallengeSettingsController : IStateController {
	
	private BottombarContext bbContext;

	public BottombarAsyncChallengeSettingsController()
	{
	}

	/// <summary>
	/// Ratio of actual screen height to the GUI reference height, computed once when the class is
	/// initialized; for example 1080 / 540 gives 2, so every pixel constant below is doubled.
	/// </summary>
	private static float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;
	
	public void Bind(StateContext context)
	{		
		bbContext = (context as BottombarContext);
		if (bbContext == null) {
			return;
		}

		bbContext.GetNextButton().OnClick+=OnNextButtonClicked;

		ResizeFont(bbContext.GetNextButton());
	}
	
	
	public void Unbind(StateContext context)
	{
		bbContext = (context as BottombarContext);
		if (bbContext == null) {
			return;
		}
		
		bbContext.GetNextButton().OnClick-=OnNextButtonClicked;
	}

	/// <summary>
	/// Applies scaled padding, measures the button text with its style, and shrinks the font
	/// proportionally when the text is wider than 225 scaled units on phones or 160 on tablets.
	/// Example: factor 2 on a phone gives a 450 limit; maxWidth 600 at fontSize 30 gives
	/// CeilToInt(450 * 30 / 600) = 23. Text that already fits keeps its size.
	/// </summary>
	private void ResizeFont(Button button)
	{
		float minWidth, maxWidth;
		GUIStyle style = button.GetStyle();
		style.padding.left = Mathf.CeilToInt(4f * SCALE_FACTOR_Y);
		style.padding.right = Mathf.CeilToInt(7f * SCALE_FACTOR_Y);
		style.padding.top = Mathf.CeilToInt(3f * SCALE_FACTOR_Y);
		
		style.CalcMinMaxWidth(new UnityEngine.GUIContent(button.GetText()), out minWidth, out maxWidth);
		if(!MobileUtils.IsTablet()) {
			if(maxWidth > 225f * SCALE_FACTOR_Y) {
				style.fontSize = Mathf.CeilToInt(225f * SCALE_FACTOR_Y * style.fontSize/maxWidth);
			}
		}
		else {
			if(maxWidth > 160f * SCALE_FACTOR_Y) {
				style.fontSize = Mathf.CeilToInt(160f * SCALE_FACTOR_Y * style.fontSize/maxWidth);
			}
		}
	}
	
	public void OnChangeStateCancelled()
	{
		
	}
	
	public bool CanChangeToState()
	{
		return true;
	}
	
	
	private void OnNextButtonClicked(Widget source)
	{
		
	}
}


/// <summary>
/// Bind and Unbind only cache the context; no handlers or subscriptions are attached.
/// </summary>
public class BottombarAsyncChallengeVehicleController : IStateController {
	
	private BottombarContext bbContext;

	public BottombarAsyncChallengeVehicleController()
	{
	}
	
	public void Bind(StateContext context)
	{
		bbContext = (context as BottombarContext);
		if (bbContext == null) {
			return;
		}
	}
	
	
	public void Unbind(StateContext context)
	{
		bbContext = (context as BottombarContext);
		if (bbContext == null) {
			return;
		}
	}
	
	public void OnChangeStateCancelled()
	{
		
	}
	
	public bool CanChangeToState()
	{
		return true;
	}
}


public class BottombarGarageController : IStateController {

	private BottombarContext btContext;
	/// <summary>
	/// Last vehicle received through VehicleSelectedEvent; the regular buy flow reads its Price,
	/// Order and skins.
	/// </summary>
	private Vehicle vehicle;
	/// <summary>
	/// Created in Bind, stepped by the prev/next buttons, deinitialized in Unbind.
	/// </summary>
	protected VehicleIterator vehicleIterator;
	/// <summary>
	/// Item looked up by name in Bind; its price, name and pack drive the alternative buy flow.
	/// </summary>
	private Item materia;
	/// <summary>
	/// Set for each selected vehicle; chooses which buy flow OnBuyButtonClicked runs.
	/// </summary>
	private bool isMateria;

	public BottombarGarageController()
	{
	}

	private static float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;

	public void Bind(StateContext context)
	{
		if (context == null) {
			return;
		}
		
		btContext = (context as BottombarContext);
		if (btContext == null) {
			return;
		}

        EventBus.Instance.Subscribe<GoToStoreEvent>(this);
        EventBus.Instance.Subscribe<VehicleSelectedEvent>(this);
        EventBus.Instance.Subscribe<ItemBuyedEvent>(this);
		// Story 13 unlocks the paint shop button and story 14 the vehicle cycling buttons; Unbind
		// checks the same stories to decide which handlers to remove.
		StoryDAO storyDAO = new StoryDAO();
        Story story = storyDAO.GetStory(13);
        if(story != null) {
			btContext.GetPaintshopButton().OnClick+=OnPaintShopButtonClicked;
			btContext.GetPaintshopButton().SetEnabled(true);
		}

		story = storyDAO.GetStory(14);
		if(story != null) {
			btContext.GetNextVehicleButton().OnClick+=OnNextVehicleButtonClicked;
			btContext.GetPrevVehicleButton().OnClick+=OnPrevVehicleButtonClicked;
			btContext.GetNextVehicleButton().SetEnabled(true);
			btContext.GetPrevVehicleButton().SetEnabled(true);
		}

		btContext.GetImprovementsButton().OnClick+=OnImprovementButtonClicked;
		btContext.GetBuyButton().OnClick+=OnBuyButtonClicked;
		
		// Only these two buttons get the font fitting.
		ResizeFont(btContext.GetPaintshopButton());
		ResizeFont(btContext.GetImprovementsButton());

		vehicleIterator = new VehicleIterator();
		// Initialize is skipped when the iterator already reports IsInitialized.
		if(!vehicleIterator.IsInitialized) {
			vehicleIterator.Initialize(false, int.MaxValue);
		}
		// Initial fade of the prev/next buttons uses a 0.15 duration and 0.35 delay; later
		// refreshes pass zeros.
		PrevAndNextButtonsVisibility(0.15f, 0.35f);

		ItemDAO itemDAO = new ItemDAO();
		materia = itemDAO.GetItemByName("Silverback Materia");

		// Removing story 12 when story 14 is absent makes the story 12 check below pass again, so
		// that dialog reappears until story 14 is recorded.
		if(storyDAO.GetStory(12) != null && storyDAO.GetStory(14) == null) {
			storyDAO.Remove(storyDAO.GetStory(12));
		}

		if(storyDAO.GetStory(11) != null && storyDAO.GetStory(12) == null) {
			// On a negative page index, records story 12, then destroys ImprovementsPanel before
			// calling the click handler, which then works on a fresh instance.
			NewStoryDialog.Show(12, 0.5f, (int pageindex)=>{
				
				if(pageindex < 0) {					
					Story _story = new Story(12);
					storyDAO.Persist(_story);
					
					ImprovementsPanel.Destroy();
					OnImprovementButtonClicked(btContext.GetImprovementsButton());
				}
			});
		}
	}
	
	
	public void Unbind(StateContext context)
	{
        EventBus.Instance.Unsubscribe<GoToStoreEvent>(this);
        EventBus.Instance.Unsubscribe<VehicleSelectedEvent>(this);
        EventBus.Instance.Unsubscribe<ItemBuyedEvent>(this);

		StoryDAO storyDAO = new StoryDAO();
		Story story = storyDAO.GetStory(13);
		if(story != null) {
			btContext.GetPaintshopButton().OnClick-=OnPaintShopButtonClicked;
		}
		
		story = storyDAO.GetStory(14);
		if(story != null) {
			btContext.GetNextVehicleButton().OnClick-=OnNextVehicleButtonClicked;
			btContext.GetPrevVehicleButton().OnClick-=OnPrevVehicleButtonClicked;
		}

		btContext.GetImprovementsButton().OnClick-=OnImprovementButtonClicked;
        btContext.GetBuyButton().OnClick-=OnBuyButtonClicked;

		// Called unconditionally, even when Bind did not run Initialize.
		vehicleIterator.Deinitialize();
	}
	
	public void OnChangeStateCancelled()
	{
		
	}
	
	public bool CanChangeToState()
	{
		return true;
	}

	private void ResizeFont(Button button)
	{
		float minWidth, maxWidth;
		GUIStyle style = button.GetStyle();
		style.padding.left = Mathf.CeilToInt(4f * SCALE_FACTOR_Y);
		style.padding.right = Mathf.CeilToInt(7f * SCALE_FACTOR_Y);
		style.padding.top = Mathf.CeilToInt(3f * SCALE_FACTOR_Y);

		style.CalcMinMaxWidth(new UnityEngine.GUIContent(button.GetText()), out minWidth, out maxWidth);
		if(!MobileUtils.IsTablet()) {
			if(maxWidth > 225f * SCALE_FACTOR_Y) {
				style.fontSize = Mathf.CeilToInt(225f * SCALE_FACTOR_Y * style.fontSize/maxWidth);
			}
		}
		else {
			if(maxWidth > 160f * SCALE_FACTOR_Y) {
				style.fontSize = Mathf.CeilToInt(160f * SCALE_FACTOR_Y * style.fontSize/maxWidth);
			}
		}
	}
	
	/// <summary>
	/// A vehicle whose name contains "Silverback Materia" shows the materia item's price with "$"
	/// and uses the materia buy flow; any other shows its own price with "# ". Ownership then picks
	/// the layout: not owned fades out paint shop, hides improvements and shows buy only when
	/// CanBeBuyed; owned fades in paint shop, shows improvements and hides buy.
	/// </summary>
	private void OnVehicleSelectedEvent(object source, VehicleSelectedEvent e)
	{
		vehicle = e.Vehicle;

		if(e.Vehicle.Name.Contains("Silverback Materia")) {
			btContext.GetBuyButton().SetText("$" + materia.Price);
			isMateria = true;
		}
		else {
			btContext.GetBuyButton().SetText("# " + vehicle.Price);
			isMateria = false;
		}

		PlayerDAO playerDAO = new PlayerDAO();
		Player player = new SystemInfoDAO().GetPlayer();
		if(!playerDAO.IsMyOwn(player, vehicle)) {
			// Hides 'Improvements'.
			if(btContext.GetPaintshopButton().GetVisibility().Equals(Visibility.Visible)) {
				btContext.GetPaintshopButton().SetWidgetAnimation(new FadeOutAnimation(0.2f, 0.15f), null);
				btContext.GetImprovementsButton().SetVisibility(Visibility.Hidden);
			}
			
			// Initializes 'Buy'.
			if(vehicle.CanBeBuyed) {
				if(btContext.GetBuyButton().GetVisibility().Equals(Visibility.Hidden)) {
					btContext.GetBuyButton().SetAlpha(1f);
					btContext.GetBuyButton().SetVisibility(Visibility.Visible);
				}
			}
			// Hides 'Buy'.
			else {
				if(btContext.GetBuyButton().GetVisibility().Equals(Visibility.Visible)) {
					btContext.GetBuyButton().SetVisibility(Visibility.Hidden);
				}
			}
		}
		else {
			// Initializes 'Paintshop'.
			if(btContext.GetPaintshopButton().GetVisibility().Equals(Visibility.Hidden)) {
				btContext.GetPaintshopButton().SetWidgetAnimation(new FadeInAnimation(0.2f, 0.15f), null);
				btContext.GetImprovementsButton().SetVisibility(Visibility.Visible);
			}

			// Hides 'Buy'.
			if(btContext.GetBuyButton().GetVisibility().Equals(Visibility.Visible)) {
				btContext.GetBuyButton().SetVisibility(Visibility.Hidden);
			}
		}
	}

	/// <summary>
	/// Toggles the improvements panel, hiding the vehicle cycling buttons while it is open and
	/// restoring them when it closes. ShareEvent is dispatched only when more than one social
	/// platform is returned.
	/// </summary>
	private void OnImprovementButtonClicked(Widget source)
	{
		if(!ImprovementsPanel.Instance.IsVisible) {
			ImprovementsPanel.Instance.IsShowing = true;
			if(SocialManager.Instance.GetPlatforms(false).Length > 1) {
				EventBus.Instance.Dispacth(this, new ShareEvent());
			}
			ImprovementsPanel.Instance.Show();
			btContext.GetNextVehicleButton().SetVisibility(Visibility.Hidden);
			btContext.GetPrevVehicleButton().SetVisibility(Visibility.Hidden);
		}
		else {
			ImprovementsPanel.Instance.Hide();
			btContext.GetNextVehicleButton().SetVisibility(Visibility.Visible);
			btContext.GetPrevVehicleButton().SetVisibility(Visibility.Visible);
		}
	}

	private void OnPaintShopButtonClicked(Widget source)
	{
		AudioManager.Instance.PlaySecondaryButton();
		btContext.SetState(new BottombarPaintshopState());
	}

	/// <summary>
	/// The materia flow skips the confirmation dialog; other vehicles need Accept before
	/// OnMessageBoxBuyAcceptClicked runs.
	/// </summary>
	private void OnBuyButtonClicked(Widget source)
	{
		if(isMateria) {
			SetState(true);
		}
		else {
			AudioManager.Instance.PlaySecondaryButton();
			Messagebox.EnableWidthAdaptable(true);
			Messagebox.Show("@{Garage.Buy.Question}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(),
			                Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), OnMessageBoxBuyAcceptClicked, null);
		}
	}

	/// <summary>
	/// With false nothing happens. With true, any open box is replaced by a progress box,
	/// ExecuteBuyTimerExpired is scheduled after one second, and an analytics event named from the
	/// upper-cased item name plus "_BUY_COUNT" is logged with its name and price.
	/// </summary>
	private void SetState(bool state)
	{
		if(state) {
			Messagebox.Close();
			Messagebox.EnableWidthAdaptable(true);
			Messagebox.Show("@{Store.Buy.Message01}", "...", null);

			Timer timer = new Timer(new Timer.Handler(ExecuteBuyTimerExpired), 1f);
			timer.Schedule();
			
			// Send data to flurry analytics server
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters["Parameter 1"] = materia.Name.ToString();
			parameters["Parameter 2"] = materia.Price.ToString();
			
			RusherFlurry.SharedInstance.LogEventWithParameters(materia.Name.ToUpper() + "_BUY_COUNT", parameters, false);
		}
	}

	/// <summary>
	/// Grants the item's pack, switches the buttons to the owned layout, adds 7.7 progress to
	/// achievement 22 unless it is already achieved, increments leaderboard 1 by 1000 and announces
	/// the purchase with StoreItemBuyedEvent.
	/// </summary>
	private void ExecuteBuyTimerExpired(Timer timer)
	{
		StoreDAO storeDAO = new StoreDAO();
		storeDAO.MakeMeWithThepack(materia.Name);
		
		btContext.GetBuyButton().SetVisibility(Visibility.Hidden);
		btContext.GetPaintshopButton().SetWidgetAnimation(new FadeInAnimation(0.2f, 0.15f), null);
		btContext.GetImprovementsButton().SetVisibility(Visibility.Visible);
		if(!AchievementManager.Instance.IsAchieved(22)) {
			AchievementManager.Instance.SetProgress(22,
			                                          AchievementManager.Instance.GetProgress(22) + 7.7);
		}
		LeaderboardManager.Instance.Increment(1, 1000);
		EventBus.Instance.Dispacth(this, new StoreItemBuyedEvent(this.materia, true));	
	}

	private void OnMessageBoxBuyAcceptClicked()
	{
		AudioManager.Instance.PlaySecondaryButton();

		PlayerDAO playerDAO = new PlayerDAO();
		Player player = new SystemInfoDAO().GetPlayer();
		// Money equal to the price is enough; for example 5000 money buying a 3000 vehicle leaves
		// 2000.
		if(player.Money >= vehicle.Price) {
			player.Money -= vehicle.Price;
           		
			// The bought vehicle also becomes the player's current vehicle.
			player.Vehicle = vehicle;
			playerDAO.Persist(player);
			playerDAO.Persist(new PlayerItem(player, vehicle));

			// The first skin returned for the vehicle is granted and applied, so the vehicle needs
			// at least one skin for the index 0 access to succeed.
			Skin skin = new VehicleDAO().GetVehicleSkins(vehicle)[0];
			playerDAO.Persist(new PlayerItem(player, skin));
			playerDAO.Persist(new AppliedItem(player, skin, vehicle), true);

			btContext.GetBuyButton().SetVisibility(Visibility.Hidden);
			btContext.GetPaintshopButton().SetWidgetAnimation(new FadeInAnimation(0.2f, 0.15f), null);
			btContext.GetImprovementsButton().SetVisibility(Visibility.Visible);

			// Achievement 24 gains 3.45 only when this purchase is what completes achievement 21;
			// the state is read before adding the 8.34 so an already completed achievement is not
			// counted again.
			bool wasAchievedSpyder4SlowDriver = AchievementManager.Instance.IsAchieved(21);
			if(!wasAchievedSpyder4SlowDriver) {
				AchievementManager.Instance.SetProgress(21,
				                                        AchievementManager.Instance.GetProgress(21)+ 8.34);
				if(!wasAchievedSpyder4SlowDriver && AchievementManager.Instance.IsAchieved(21)) {
						AchievementManager.Instance.SetProgress(24,
						                                    AchievementManager.Instance.GetProgress(24) + 3.45);
				}
			}
			
           	// Same pattern for achievement 22 with 7.7, which can also award the 3.45 to
           	// achievement 24.
           	bool wasAchievedIndiaG = AchievementManager.Instance.IsAchieved(22);
			if(!wasAchievedIndiaG) {
				AchievementManager.Instance.SetProgress(22,
				                                        AchievementManager.Instance.GetProgress(22) + 7.7d);
				if(!wasAchievedIndiaG && AchievementManager.Instance.IsAchieved(22)) {
					AchievementManager.Instance.SetProgress(24,
					                                        AchievementManager.Instance.GetProgress(24) + 3.45);
				}
			}
			// Leaderboard score scales with the vehicle's Order; Order 3 adds 30.
			LeaderboardManager.Instance.Increment(1, 10 * vehicle.Order);
			// This controller is itself subscribed to ItemBuyedEvent in Bind, so the purchase also
			// reaches OnItemBuyedEvent.
			EventBus.Instance.Dispacth(this, new ItemBuyedEvent(vehicle));
		}
		else {
			// Not enough money: Accept on this dialog switches to the store state.
			Messagebox.EnableTitleBar(true);
			Messagebox.Show("@{Garage.Buy.VehicleTitle}", "@{Garage.Buy.VehicleMessage}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(),
			                Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), OnMessageBoxNoMoneyAcceptClicked, null);
		}
	}

	/// <summary>
	/// After a purchase, shows the story 13 dialog while that story is unrecorded; on a negative
	/// page index it records story 13 and switches to the paint shop state after a 0.5 second
	/// timer.
	/// </summary>
	private void OnItemBuyedEvent(object source, ItemBuyedEvent e)
	{
		StoryDAO storyDAO = new StoryDAO();
		Story story = storyDAO.GetStory(13);
		if(story == null) {
			NewStoryDialog.Show(13, 0.5f, (int pageindex)=>{
				
				if(pageindex < 0) {					
					Story _story = new Story(13);
					storyDAO.Persist(_story);

					Timer timer = new Timer(delegate(Timer _timer) {
						btContext.SetState(new BottombarPaintshopState());
					}, 0.5f);
					
					timer.Schedule();
				}
			});
		}
	}

	private void OnMessageBoxNoMoneyAcceptClicked()
	{
		AudioManager.Instance.PlaySecondaryButton();
		btContext.SetState(new BottomBarStoreState());
	}

	private void OnGoToStoreEvent(object source, GoToStoreEvent e)
	{
		btContext.SetState(new BottomBarStoreState());
	}

	/// <summary>
	/// Steps the iterator back, then refreshes the arrows with zero duration and delay so the
	/// change appears immediately.
	/// </summary>
	private void OnPrevVehicleButtonClicked(Widget source)
	{
		AudioManager.Instance.PlaySecondaryButton();

		vehicleIterator.Previous();
		PrevAndNextButtonsVisibility(0f, 0f);
	}
	
	private void OnNextVehicleButtonClicked(Widget source)
	{
		AudioManager.Instance.PlaySecondaryButton();

		vehicleIterator.Next();
		PrevAndNextButtonsVisibility(0f, 0f);
	}
	
	/// <summary>
	/// The prev button fades out at the first vehicle and the next button at the last; other
	/// positions fade them in after the given delay, while fade-outs start without a delay.
	/// </summary>
	private void PrevAndNextButtonsVisibility(float duration, float delay)
	{
		FadeInAnimation fadeIn = new FadeInAnimation(duration, delay);
		FadeOutAnimation fadeOut = new FadeOutAnimation(duration);
		
		if(vehicleIterator.IsFirst) {
			btContext.GetPrevVehicleButton().SetWidgetAnimation(fadeOut, null);
		}
		else {
			btContext.GetPrevVehicleButton().SetWidgetAnimation(fadeIn, null);
		}
		
		if(vehicleIterator.IsLast) {
			btContext.GetNextVehicleButton().SetWidgetAnimation(fadeOut, null);
		}
		else {
			btContext.GetNextVehicleButton().SetWidgetAnimation(fadeIn, null);
		}
	}
}
