/*
 * Controls the general top bar. Bind wires the exit, back, credits, screenshot, store, share,
 * option and help buttons, plus the plus label once story 14 exists, then shows money and XP and
 * subscribes to item and race purchase events; Unbind reverses each of these. The money and XP
 * labels are filled and laid out as in the store bar, and purchases refresh them. Most buttons
 * lead to another top bar state, a scene, the help screen or a bus event for another controller.
 */
using RenreTo.Concurrency;
using RenreTo.Gestures;
using RenreTo.GUI;
using UnityEngine;

public class TopbarController : IStateController {
	
	protected TopbarContext tbContext;

	private SocialPanel socialPanel;

	private Group helpContentsInclude;

	private Button filterButton;

	/// <summary>
	/// -1 until the first UpdateMoney stores the player's balance; later calls animate from it.
	/// </summary>
	private float money = -1;
	
	private float xp = -1;

	/// <summary>
	/// Pixel-per-relative-unit ratio from screen height, used to scale the plus label's font size
	/// on phones.
	/// </summary>
	static float SCALE_FACTOR_Y = (float) GUIManager.GetScreenHeight() / (float) GUIManager.RelativeHeight;

	/// <summary>
	/// The inverse ratio, which converts pixel positions back to relative units when they are set.
	/// </summary>
	static float REVERSE_SCALE_FACTOR_Y = (float) GUIManager.RelativeHeight / (float) GUIManager.GetScreenHeight();
	
	public void Bind(StateContext context) {
		tbContext = context as TopbarContext;
		if (tbContext == null) {
			return;
		}
		tbContext.GetExitButton().OnClick += HandleExitButtonClick;		
		tbContext.GetBackButton().OnClick += HandleBackButtonClick;
		tbContext.GetCreditsButton ().OnClick += HandleCreditsButtonClick;
		tbContext.GetScreenshotPublisherButton ().OnClick += HandleScreenshotPublisherButtonClick;
		tbContext.GetStoreButton ().OnClick += HandleStoreButtonClick;
		tbContext.GetShareButton ().OnClick += HandleShareButtonClick;
		tbContext.GetOptionButton ().OnClick += HandleOptionButtonClick;
		tbContext.GetHelpButton ().OnClick += HandleHelpButtonClick;
		StoryDAO storyDAO = new StoryDAO ();
		Story plusStory = storyDAO.GetStory (14);
		// The plus label responds to touch only once story 14 has been stored; Unbind checks the
		// same story before removing the handlers.
		if (plusStory != null) {
			tbContext.GetPlusLabel().OnTouchBegan += OnPlusButtonTouchBegan;
			tbContext.GetPlusLabel().OnTouchEnded += OnPlusButtonTouchEnded;
		}
		UpdateMoney ();
		ResizeMoneyAndXpLabels ();
		EventBus.Instance.Subscribe<ItemBuyedEvent> (this);
		EventBus.Instance.Subscribe<RaceBuyedEvent> (this);
	}

	#region IStateController implementation
	
	public void OnChangeStateCancelled () {		
	}
	
	public bool CanChangeToState () {
		return true;
	}
	
	#endregion

	public void Unbind(StateContext context) {
		tbContext.GetExitButton().OnClick -= HandleExitButtonClick;		
		tbContext.GetBackButton().OnClick -= HandleBackButtonClick;
		tbContext.GetScreenshotPublisherButton ().OnClick -= HandleScreenshotPublisherButtonClick;
		tbContext.GetCreditsButton ().OnClick -= HandleCreditsButtonClick;
		tbContext.GetStoreButton ().OnClick -= HandleStoreButtonClick;
		tbContext.GetShareButton ().OnClick -= HandleShareButtonClick;
		tbContext.GetOptionButton ().OnClick -= HandleOptionButtonClick;
		tbContext.GetHelpButton ().OnClick -= HandleHelpButtonClick;
		StoryDAO storyDAO = new StoryDAO ();
		Story plusStory = storyDAO.GetStory (14);
		if (plusStory != null) {
			tbContext.GetPlusLabel().OnTouchBegan -= OnPlusButtonTouchBegan;
			tbContext.GetPlusLabel().OnTouchEnded -= OnPlusButtonTouchEnded;
		}
		EventBus.Instance.Unsubscribe<ItemBuyedEvent> (this);
		EventBus.Instance.Unsubscribe<RaceBuyedEvent> (this);
	}

	private void HandleExitButtonClick (Widget source) {
		Messagebox.EnableWidthAdaptable(true);
		// Only the accept action gets a callback, which quits the application.
		Messagebox.Show ("@{MainMenu.Exit.Question}",
		                 Localize.Instance.LocalizeKey ("@{Strings.Accept}").ToUpper (),
		                 Localize.Instance.LocalizeKey ("@{Strings.Cancel}").ToUpper (),
		                 HandleMessageBoxQuitGameAcceptOnClick, null);
	}

	private void HandleMessageBoxQuitGameAcceptOnClick() {
		Application.Quit();
	}
	
	private void HandleBackButtonClick(Widget source)
	{
		AudioManager.Instance.PlayBackButton();
		// The back navigation runs from a timer about 0.1 seconds after the click rather than
		// inside the click handler.
		Timer timerBack = new Timer (GoBack, 0.1f);
		timerBack.Schedule ();
	}

	private void GoBack (Timer timer) {
		tbContext.GoBack();
	}

	private void UpdateMoney() {
		Label labelMoney = tbContext.GetMoneyLabel ();
		Label labelXP = tbContext.GetXPLabel ();
		if (labelMoney != null && labelXP != null) {
			SystemInfoDAO systemInfoDAO = new SystemInfoDAO ();
			Player player =  systemInfoDAO.GetPlayer ();
			// If it does not exists the player is initialized
			if (player != null) {
				// Here the test is > 0, so while both previous values are 0 or -1 the text is set
				// directly without animation.
				if (money > 0 || xp > 0) {
					// The money animation reruns the layout when it ends, because the new text can
					// change the money label's width.
					labelMoney.SetWidgetAnimation(new CountDownAnimation((int) money, (int) player.Money, string.Empty, string.Empty, 2, 0, delegate() {ResizeMoneyAndXpLabels();}));
					labelXP.SetWidgetAnimation(new CountDownAnimation((int) xp, player.Xp, string.Empty, string.Empty, 2, 0, delegate() {}));
				} else {
					labelMoney.SetText("" + player.Money);
					labelXP.SetText("" + player.Xp);
				}
				money = player.Money;
				xp = player.Xp;
			}
		}
	}

	private void ResizeMoneyAndXpLabels() {
		// Each label is placed after the previous one's right edge: the XP label 10 pixels after
		// the money label, and the plus label 7 pixels after the XP label. The unit label takes
		// the XP label's offset.
		tbContext.GetXPLabel().SetLeftOffset ((tbContext.GetMoneyLabel ().GetWidthInPixels () + tbContext.GetMoneyLabel ().GetLeftOffset () + 10) * REVERSE_SCALE_FACTOR_Y);	
		tbContext.GetXPLabel().SetAnchors(new Widget.Anchors(true, true, true, false)); 
		tbContext.GetXPUnitLabel().SetLeftOffset (tbContext.GetXPLabel ().GetLeftOffset () * REVERSE_SCALE_FACTOR_Y);	
		tbContext.GetXPUnitLabel().SetAnchors(new Widget.Anchors(true, true, true, false)); 		
		tbContext.GetPlusLabel ().SetLeftOffset ((tbContext.GetXPLabel ().GetWidthInPixels () + tbContext.GetXPLabel ().GetLeftOffset () + 7) * REVERSE_SCALE_FACTOR_Y);
		tbContext.GetPlusLabel ().SetTopOffset (4);
		tbContext.GetPlusLabel ().SetAnchors (new Widget.Anchors (true, true, true, false)); 
	}

	private void OnPlusButtonTouchBegan(TouchBeganEvent e) {
		// Touch down swaps in the pressed style and touch up restores the normal one. On phones
		// both reset the font to 80 scaled by screen height, for example 160 if the screen is
		// twice the relative height.
		tbContext.GetPlusLabel ().SetStyle (GUIBinder.ParseStyle("GuiFinal/Skin:PlusUnitLabelPress")); 
		if (!MobileUtils.IsTablet()) {
			tbContext.GetPlusLabel().GetStyle().fontSize = Mathf.CeilToInt(80 * SCALE_FACTOR_Y); 
		}
	}
	
	private void OnPlusButtonTouchEnded(TouchEndedEvent e) {
		AudioManager.Instance.PlayMainButton();
		tbContext.GetPlusLabel ().SetStyle (GUIBinder.ParseStyle ("GuiFinal/Skin:PlusUnitLabel")); 
		if (!MobileUtils.IsTablet()) {
			tbContext.GetPlusLabel().GetStyle().fontSize = Mathf.CeilToInt(80 * SCALE_FACTOR_Y); 
		}
		// Releasing the plus label opens the store state, like the store button does.
		tbContext.SetState(new TopBarStoreState());
	}

	private void HandleScreenshotPublisherButtonClick(Widget source ) {
		// Screenshot and option clicks both enable the back button before handing off.
		tbContext.GetBackButton ().SetEnabled (true);
		EventBus.Instance.Dispacth (this, new ScreenshotEvent ());
	}

	private void HandleCreditsButtonClick(Widget source)
	{
		AudioManager.Instance.PlayMainButton ();
		SceneUtils.LoadScene ("Credits", QualityManager.Place.Garage);
	}
	
	private void HandleStoreButtonClick(Widget source)
	{
		AudioManager.Instance.PlayMainButton ();		
		tbContext.SetState (new TopBarStoreState ());
	}	
	
	private void HandleShareButtonClick(Widget source)
	{
		AudioManager.Instance.PlayMainButton ();
		EventBus.Instance.Dispacth (this, new ShareEvent ());
	}
	
	private void HandleOptionButtonClick(Widget source) {
		tbContext.GetBackButton ().SetEnabled (true);
		tbContext.SetState (new TopbarOptionsState ());
	}

	private void HandleHelpButtonClick(Widget source) {
		AudioManager.Instance.PlayMainButton ();
		Help.Show (tbContext.GetCurrentStateName ());
	}

	private void OnItemBuyedEvent(object source, ItemBuyedEvent e) {
		UpdateMoney();
	}

	private void OnRaceBuyedEvent(object source, RaceBuyedEvent e) {
		UpdateMoney();
	}

}
