/*
 * Controls the top bar while the store state is active: it wires the bar's buttons, shows the
 * player's money and XP, and lays out the XP and plus labels after the money label. Each
 * StoreItemBuyedEvent refreshes the figures and marks that the user bought something. Leaving by
 * the back button without any purchase advances achievement progress instead.
 */
using RenreTo.GUI;

public class TopBarStoreController : IStateController {

	private TopbarContext tbContext;

	/// <summary>
	/// -1 means nothing is shown yet. The first UpdateMoney sets the text directly, and later calls
	/// animate from this stored value to the new one.
	/// </summary>
	private float money = -1;

	private float xp = -1;

	/// <summary>
	/// Stays true until a purchase event arrives while bound.
	/// </summary>
	private bool iamJustLooking = true;
	
	/// <summary>
	/// Relative-to-pixel ratio taken from screen height, computed once when the class is first
	/// used.
	/// </summary>
	static float REVERSE_SCALE_FACTOR_Y = (float) GUIManager.RelativeHeight / (float) GUIManager.GetScreenHeight();

	public void Bind(StateContext context) {
		if (context == null) {
			return;
		}
		tbContext = context as TopbarContext;
		if (tbContext == null) {
			return;
		}
		tbContext.GetBackButton ().OnClick += HandleBackClick;
		tbContext.GetCreditsButton ().OnClick += HandleCreditsButtonClick;
		tbContext.GetShareButton ().OnClick += HandleShareButtonClick;
		tbContext.GetOptionButton ().OnClick += HandleOptionButtonClick;
		tbContext.GetHelpButton ().OnClick += HandleHelpButtonClick;
		UpdateMoney ();
		ResizeMoneyAndXpLabels ();
		EventBus.Instance.Subscribe<StoreItemBuyedEvent> (this);
	}

	public void Unbind(StateContext context) {
		if (context == null) {
			return;
		}
		tbContext.GetBackButton().OnClick -= HandleBackClick;
		tbContext.GetCreditsButton ().OnClick -= HandleCreditsButtonClick;
		tbContext.GetShareButton ().OnClick -= HandleShareButtonClick;
		tbContext.GetOptionButton ().OnClick -= HandleOptionButtonClick;
		tbContext.GetHelpButton ().OnClick -= HandleHelpButtonClick;
		EventBus.Instance.Unsubscribe<StoreItemBuyedEvent> (this);
	}

	#region IStateController implementation
	
	public void OnChangeStateCancelled () {		
	}
	
	public bool CanChangeToState () {
		return true;
	}
	
	#endregion

	private void UpdateMoney() {
		Label labelMoney = tbContext.GetMoneyLabel ();
		Label labelXP = tbContext.GetXPLabel ();
		if (labelMoney != null && labelXP != null) {
			SystemInfoDAO systemInfoDAO = new SystemInfoDAO ();
			Player player =  systemInfoDAO.GetPlayer ();
			// If it does not exists the player is initialized
			if (player != null) {
				// Because the test is >= 0, a balance of 0 that is already shown is animated too.
				if (money >= 0 || xp >= 0) {
					// When the money count finishes, the labels are laid out again, since the new
					// text can change the money label's width.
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
		// The XP label starts 10 pixels after the money label's right edge and the plus label 7
		// pixels after the XP label's, so this has to run after the text changes.
		tbContext.GetXPLabel().SetLeftOffset ((tbContext.GetMoneyLabel ().GetWidthInPixels () + tbContext.GetMoneyLabel ().GetLeftOffset () + 10) * REVERSE_SCALE_FACTOR_Y);	
		tbContext.GetXPLabel().SetAnchors(new Widget.Anchors(true, true, true, false)); 
		tbContext.GetXPUnitLabel().SetLeftOffset (tbContext.GetXPLabel ().GetLeftOffset () * REVERSE_SCALE_FACTOR_Y);	
		tbContext.GetXPUnitLabel().SetAnchors(new Widget.Anchors(true, true, true, false)); 		
		tbContext.GetPlusLabel ().SetLeftOffset ((tbContext.GetXPLabel ().GetWidthInPixels () + tbContext.GetXPLabel ().GetLeftOffset () + 7) * REVERSE_SCALE_FACTOR_Y);
		tbContext.GetPlusLabel ().SetTopOffset (4);
		tbContext.GetPlusLabel ().SetAnchors (new Widget.Anchors (true, true, true, false)); 
	}

	private void HandleBackClick(Widget source) {
		AudioManager.Instance.PlayBackButton ();
		if (iamJustLooking) {
			bool hadAchievement1 = AchievementManager.Instance.IsAchieved(20);
			if (!hadAchievement1) {
				// While achievement 20 is not achieved, each back press without a purchase adds 20
				// to its progress; the press that completes it also adds 3.45 to achievement 24.
				AchievementManager.Instance.SetProgress(20, AchievementManager.Instance.GetProgress(20) + 20);
				if (!hadAchievement1 && AchievementManager.Instance.IsAchieved(20)) {
					AchievementManager.Instance.SetProgress(24, AchievementManager.Instance.GetProgress(24) + 3.45);
				}
			}
		}
		tbContext.GoBack ();
	}

	private void HandleCreditsButtonClick(Widget source)
	{
		AudioManager.Instance.PlayMainButton ();
		SceneUtils.LoadScene ("Credits", QualityManager.Place.Garage);
	}
		
	private void HandleShareButtonClick(Widget source)
	{
		AudioManager.Instance.PlayMainButton ();
		EventBus.Instance.Dispacth (this, new ShareEvent ());
	}	

	private void HandleHelpButtonClick(Widget source) {
		AudioManager.Instance.PlayMainButton ();
		Help.Show (tbContext.GetCurrentStateName ());
	}

	private void HandleOptionButtonClick(Widget source) {
		AudioManager.Instance.PlayBackButton ();
		tbContext.SetState (new TopbarOptionsState ());
	}

	private void OnStoreItemBuyedEvent(object source, StoreItemBuyedEvent e) {
		iamJustLooking = false;
		UpdateMoney ();
	}

}
