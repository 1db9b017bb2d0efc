/*
 * Runs a start-up dialog in which the player logs in to a social platform or types a name, then
 * passes that name to a callback. Show closes any open instance and builds the widgets from a JSON
 * layout bound onto this object's fields. It also adjusts sizes for tablets and adds two unstyled
 * filter buttons at the back. The title text marks the current step: on the social step Next/Skip
 * moves to the name step, and on the name step it validates the name and closes. Close detaches
 * the layout, removes the filter buttons and clears the static instance.
 */
using System;
using Fusion;
using RenreTo;
using RenreTo.GUI;
using RenreTo.Gestures;
using Fusion.Social;
using UnityEngine;
using Fusion.Gui;

public class ChooseNameDialog
{
	/// <summary>
	/// Actual screen height divided by the layout's reference height, computed once per run; if the
	/// screen is twice the reference height, a font size of 60 becomes 120.
	/// </summary>
	private static float SCALE_FACTOR_Y = (float) GUIManager.GetScreenHeight() / (float) GUIManager.RelativeHeight;
	/// <summary>
	/// These widget fields are assigned when BuildUi binds the layout, and BuildUi uses them
	/// immediately afterwards.
	/// </summary>
	private RenreTo.GUI.TextField userNameTextField;
	private RenreTo.GUI.Container mainContainer = null;
	private RenreTo.GUI.Group startUpPanel= null;
	private RenreTo.GUI.Group socialGroup= null;
	private RenreTo.GUI.Group userNameGroup= null;
	private RenreTo.GUI.Group nextAndSkipGroup = null;
	private SocialPanel socialPanel= null;
	private Fusion.Social.ISocialPlatform currentSocialPlatformSelected;
	
	private RenreTo.GUI.Button userNameError = null;
	private RenreTo.GUI.Button noActionButton = null;
	private RenreTo.GUI.Button nextAndSkipButton = null;
	private RenreTo.GUI.Image playerIcon = null;
	private RenreTo.GUI.Label title = null;
	
	private System.Text.RegularExpressions.Regex userNameRegex = null;
	/// <summary>
	/// A single-character class, so IsMatch succeeds when a name contains at least one letter,
	/// digit or plus sign anywhere in it.
	/// </summary>
	private static string ALPHANUMERIC = "[A-Za-z0-9+]";

	/// <summary>
	/// Called with the accepted name and then set to null, so it fires at most once.
	/// </summary>
	private Action<string> playerName;
	private string currentPlayerName;
	
	private ChooseNameDialog(string currentPlayerName, Action<string> playerName) 
	{
		this.currentPlayerName = currentPlayerName;
		this.playerName = playerName;
		
		BuildUi();
	}
	
	/////////////
	// ATTRIBUTES
	/////////////
	private static ChooseNameDialog visible = null;
	/// <summary>
	/// Static because Lock and Unlock are static; Unlock dereferences both, so Lock must have run
	/// first.
	/// </summary>
	private static RenreTo.GUI.Button topFilterButton = null;
	private static RenreTo.GUI.Button bottomFilterButton = null;
	
	/////////////
	// ADD WIDGETS
	/////////////
	private void BuildUi()
	{
		mainContainer = GUIBinder.BindUi(this, "GUI/Json/StartUpView");
		
		// Getting rid of this messes everything up
		mainContainer.OnTouchBegan += (TouchBeganEvent e) => {
		};
		mainContainer.OnTouchEnded += (TouchEndedEvent e) => {
		};
		
		// Tablets get fixed layout sizes and fonts scaled by SCALE_FACTOR_Y; other devices only
		// change heights and the title's padding and font.
		if(MobileUtils.IsTablet()) {		
			startUpPanel.SetHeight(186);
			
			title.SetHeight(60);
			title.GetStyle().padding.top = Mathf.CeilToInt(4 * SCALE_FACTOR_Y);
			
			playerIcon.SetWidth(85);
			playerIcon.SetHeight(85);
			playerIcon.SetTopOffset(-12);
			playerIcon.SetLeftOffset(-12);
			
			socialGroup.SetHeight(55);
			socialGroup.SetTopOffset(65);
			
			userNameGroup.SetHeight(55);
			userNameGroup.SetTopOffset(65);
			
			userNameTextField.GetStyle().fontSize = Mathf.CeilToInt(60 * SCALE_FACTOR_Y);
			userNameError.GetStyle().fontSize = Mathf.CeilToInt(60 * SCALE_FACTOR_Y);
			
			nextAndSkipGroup.SetHeight(60);
			nextAndSkipGroup.SetTopOffset(125);
			
			nextAndSkipButton.SetHeight(60);
			nextAndSkipButton.GetStyle().padding.top = Mathf.CeilToInt(2 * SCALE_FACTOR_Y);
			nextAndSkipButton.GetStyle().fontSize = Mathf.CeilToInt(50 * SCALE_FACTOR_Y);
		} else {
			
			startUpPanel.SetHeight(172);			
			
			socialGroup.SetHeight(75);
			userNameGroup.SetHeight(75);
			
			title.GetStyle().padding.top = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
			title.GetStyle().fontSize = Mathf.CeilToInt(42 * SCALE_FACTOR_Y);
		}
		
		userNameTextField.SetText(currentPlayerName);
		
		socialPanel.SetBackgroundVisible(false);
		socialPanel.SetShankVisible(false);
		
		// Each platform returned by GetPlatforms(false) gets an entry in the social panel.
		ISocialPlatform[] platforms = SocialManager.Instance.GetPlatforms(false);
		foreach(ISocialPlatform platform in platforms)
			socialPanel.AddPlatform(platform);
		
		Lock();
	}
	
	private void HandleNextAndSkipOnClick(Widget source)
	{
		// The title is compared with localized strings to tell which step is shown; any other
		// title makes the click do nothing.
		if(title.GetText().Equals(Localize.Instance.LocalizeKey("@{StartUpView.Facebook.Title}")))
		{
			socialGroup.SetVisibility(RenreTo.GUI.Visibility.GONE);
			userNameGroup.SetVisibility(RenreTo.GUI.Visibility.VISIBLE);
			title.SetText(Localize.Instance.LocalizeKey("@{StartUpView.UserName.Title}"));
			nextAndSkipButton.SetText(Localize.Instance.LocalizeKey("@{StartUpView.Button.Next}"));
		}
		else if(title.GetText().Equals(Localize.Instance.LocalizeKey("@{StartUpView.UserName.Title}")))
		{
			userNameRegex = new System.Text.RegularExpressions.Regex(ALPHANUMERIC);
			
			string playerName = userNameTextField.GetText().Trim();
		
			// A name is rejected if it equals the default text, is empty after trimming, or fails
			// ALPHANUMERIC. The field is then swapped for the error button until that button is
			// tapped.
			if(playerName.Equals("PLAYER NAME") || playerName.Equals(string.Empty) || !userNameRegex.IsMatch(playerName))
			{
				userNameTextField.SetVisibility(RenreTo.GUI.Visibility.GONE);
				userNameError.SetVisibility(RenreTo.GUI.Visibility.VISIBLE);
				
				noActionButton.SetVisibility(RenreTo.GUI.Visibility.VISIBLE);
			}
			else
			{
				if(this.playerName != null)
				{					
					this.playerName(userNameTextField.GetText().Trim());
					this.playerName = null;
				}
				
				// Close is static and tears down whichever instance is stored in visible.
				Close();
			}
		}
	}
	
	private void HandleNoActionButtonOnClick(Widget source)
	{
	}
	
	private void HandleUserNameErrorOnClick(Widget source)
	{
		noActionButton.SetVisibility(RenreTo.GUI.Visibility.GONE);
		userNameTextField.SetVisibility(RenreTo.GUI.Visibility.VISIBLE);
		userNameError.SetVisibility(RenreTo.GUI.Visibility.GONE);
	}
	
	private void HandleSocialPanelOnClick(ISocialPlatform socialPlatform)
	{
		// Avoid click when checking network.
		nextAndSkipButton.OnClick -= HandleNextAndSkipOnClick;
		
		currentSocialPlatformSelected = socialPlatform;
		
		//If user click a platform and hes not connected to a internet
		if(Application.internetReachability == NetworkReachability.NotReachable) {				
			Messagebox.EnableTitleBar(true);
			
			Messagebox.Show("@{StartUpView.Facebook.Error.Title01}", 
                "@{StartUpView.Facebook.Error.NoInternet}",
				Localize.Instance.LocalizeKey("@{Strings.Ok}").ToUpper());			
			
			// Re-enable next click
			nextAndSkipButton.OnClick += HandleNextAndSkipOnClick;
		} else {
			
			// The Next/Skip handler is re-added right after the offline message or in
			// SetSocialPlatformInfo, so the button ignores clicks while a login is pending.
			currentSocialPlatformSelected.Login(LoginCallback);
		
		}
	}
	
	private void LoginCallback(bool isLogged, string name) 
	{
		if(isLogged)
		{
			// Achievements sync only after a successful login, but the platform user is applied
			// either way.
			Singleton<AchievementManager>.Instance.Synchronize();
		}
		
		SetSocialPlatformInfo(currentSocialPlatformSelected.GetUser());
	}
	
	private void SetSocialPlatformInfo(SocialUser socialUser)
	{
		if(socialUser != null)
		{
			// Falls back from user name to first name to id, taking the first one that is not null
			// or empty.
			string userName = socialUser.UserName;
			
			if(string.IsNullOrEmpty(userName))
				userName = socialUser.FirstName;
			
			if(string.IsNullOrEmpty(userName))
				userName = socialUser.Id;
			
			userNameTextField.SetText(userName);
			
			socialGroup.SetVisibility(RenreTo.GUI.Visibility.GONE);
			userNameGroup.SetVisibility(RenreTo.GUI.Visibility.VISIBLE);
			title.SetText(Localize.Instance.LocalizeKey("@{StartUpView.UserName.Title}"));
			nextAndSkipButton.SetText(Localize.Instance.LocalizeKey("@{StartUpView.Button.Next}"));
		}
		// Runs whether or not a user came back; a null user leaves the social step on screen.
		nextAndSkipButton.OnClick += HandleNextAndSkipOnClick;
	}
	
	
	//////////////
	// OTHERS
	//////////////
	private static void Lock()
	{
		// Builds a new pair of unstyled buttons, each 200 units tall, and sends both to the back
		// of the GUI.
		topFilterButton = new RenreTo.GUI.Button("TopFilterButton");
		topFilterButton.SetAnchors(new RenreTo.GUI.Widget.Anchors(true, true, false, true));
		topFilterButton.SetHeight(200);
		topFilterButton.SetStyle(GUIStyle.none);
		
		bottomFilterButton = new RenreTo.GUI.Button("BottomFilterButton");
		bottomFilterButton.SetAnchors(new RenreTo.GUI.Widget.Anchors(false, true, true, true));
		bottomFilterButton.SetHeight(200);
		bottomFilterButton.SetStyle(GUIStyle.none);
		
		GUIManager.SharedInstance.SendToBack(topFilterButton);
		GUIManager.SharedInstance.SendToBack(bottomFilterButton);
	}
	
	private static void Unlock()
	{
		topFilterButton.Detach();
		bottomFilterButton.Detach();
		
		topFilterButton = null;
		bottomFilterButton = null;
	}
	
	//////////////
	// DESTROY
	//////////////
	private void Destroy()
	{
		// Hides and detaches the layout, then removes the filter buttons through Unlock.
		mainContainer.SetVisibility(RenreTo.GUI.Visibility.GONE);
		
		if(mainContainer != null)
			mainContainer.Detach();
		
		mainContainer = null;
		
		Unlock();
	}
	
	
	//////////////
	// SHOW
	//////////////
	public static void Show(string currentPlayerName, Action<string> playerName)
	{
		// Only one dialog exists at a time; an open one is closed without its callback being
		// called.
		if(visible != null)
			Close();
		
		visible = new ChooseNameDialog(currentPlayerName, playerName);
		
		visible.startUpPanel.SetVisibility(RenreTo.GUI.Visibility.VISIBLE);
		
		GUIManager.SharedInstance.BringToFront(visible.mainContainer);
	}
	
	//////////////
	// CLOSE
	//////////////
	public static void Close()
	{
		// Closing when no dialog is open does nothing.
		if(visible == null)
			return;
		
		visible.Destroy();
		visible = null;
	}
}
