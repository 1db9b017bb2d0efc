/*
 * Runs the share screen for one social platform. Bind locks the orbital camera, subscribes to
 * ShareEvent, fills the header, and wires the login toggle, invite button and list selection
 * handlers. It then builds the features list from what the platform reports as available.
 * Selecting a feature hides the other content lists, shows the matching one, and fills it once
 * through the platform's asynchronous callbacks; a list is widened when its rows fit without
 * scrolling. Reset and Unbind undo those widenings, clear the loaded lists and selection state,
 * and unhook the handlers; Unbind also unlocks the camera.
 */
using UnityEngine;
using System.Collections.Generic;
using Fusion.Social;
using RenreTo.GUI;
using RenreTo.Gestures;

public class ContentShareController : IStateController
{
		
    /// <summary>
    /// Static initializer, so it is evaluated once when the type is first used and does not follow
    /// later screen changes. Pixel widths read from the lists are multiplied by it before being
    /// passed back to SetWidth.
    /// </summary>
    private static float SCALE_FACTOR_Y =  ((float) GUIManager.RelativeHeight / (float) GUIManager.GetScreenHeight());
		
	/// <summary>
	/// Set by Bind from the StateContext argument; it stays null when Bind receives a context of
	/// another type, and then no handlers are wired.
	/// </summary>
	private ContentContext context;
	private ISocialPlatform socialPlatform;
	/// <summary>
	/// Group whose Title label currently has the pressed style; OnFeatureSelected and Reset put the
	/// normal Feature style back on it.
	/// </summary>
	private Group currentFeatureGroup;
	/// <summary>
	/// Title label of the friend row that has the pressed style; OnFriendSelected restores the
	/// previous one before pressing the next.
	/// </summary>
	private Label currentFriendLabel;
	private Button currentFriendButton;
	/// <summary>
	/// Platform id of the leaderboard shown in the scores list. Empty means nothing is loaded, so
	/// the next LoadScores call with any name fetches.
	/// </summary>
	private string currentLeaderboard = string.Empty;
	/// <summary>
	/// Filled from LeaderboardDAO in Bind. OnFeatureSelected indexes it by the numeric suffix of
	/// the selected leaderboard group's name.
	/// </summary>
	private List<Leaderboard> leaderboards = new List<Leaderboard>();
	
	public ContentShareController(ISocialPlatform socialPlatform)
	{
		this.socialPlatform = socialPlatform;
	}
	
	/// <summary>
	/// Returns early on a null context or one that is not a ContentContext, leaving the controller
	/// unbound.
	/// </summary>
	public void Bind(StateContext context)
	{
		if(context == null) 
		{
			return;	
		}
		
		this.context = context as ContentContext;
		
		if(this.context == null) 
		{
			return;
		}
		// The camera lock set here is released in Unbind.
		OrbitalCamera orbitalCamera = (OrbitalCamera)UnityEngine.Object.FindObjectOfType(typeof(OrbitalCamera));
		// Bloqueamos a la cámara para que no se mueva
		orbitalCamera.Lock = true;
		
		// Paired with the Unsubscribe in Unbind so events stop reaching this controller after it
		// leaves.
		EventBus.Instance.Subscribe<ShareEvent>(this);
		
		// La cabecera
		this.context.GetSharePlatformIcon().SetImage("GuiFinal/Social/" + socialPlatform.Name);
		this.context.GetSharePlatformText().SetText(CapitalizeFirst(socialPlatform.Name));
		
		// Botones
		this.context.GetShareLogInOutButton().SetToggled(socialPlatform.IsLoggedIn());
		this.context.GetShareLogInOutButton().OnToggled += OnShareLogInOutButtonToggled;
		
		this.context.GetShareInviteButton().OnClick += OnShareInviteButtonClicked;
		
		this.context.GetShareFeaturesList().OnItemSelected += OnFeatureSelected;		
		this.context.GetShareFriendsList().OnItemSelected += OnFriendSelected;		
		
		
		// Cleared before repopulating so a second Bind does not duplicate the feature rows.
		this.context.GetShareFeaturesList().RemoveAll();
		
		leaderboards = new List<Leaderboard>();
		int leaderboardsCount = 0;
		
		if(socialPlatform.IsAvailable(SocialFeatures.Leaderboards))
		{
			LeaderboardDAO leaderboardDAO = new LeaderboardDAO();	
			leaderboards = leaderboardDAO.GetLeaderboards();
			// Takes the smaller of the platform limit and the stored count. For example, 5 stored
			// and a limit of 3 gives 3 rows.
			leaderboardsCount = socialPlatform.GetMaxLeaderboards() > leaderboards.Count ? leaderboards.Count :
					socialPlatform.GetMaxLeaderboards();
		}
		
		bool collapsed = true;
		// En caso de que no se reciban los metadatos no se comprueba con los límites
		if(socialPlatform.CanRetrieveLeaderboardMetadata()) 
		{
			// Estimates the list's content height: 58 per fixed row (Friends, plus Achievements
			// when available), then 50 per leaderboard row with 8 between rows. The Challenges row
			// is not counted. With achievements and 3 leaderboards: 116 + 150 + 16 = 282; in a 300
			// px list that is collapsed. Without metadata the estimate is skipped and collapsed
			// stays true.
			collapsed = 58 * ((socialPlatform.IsAvailable(SocialFeatures.Achievements)) ? 2 : 1) + 
						(leaderboardsCount * 50 + (leaderboardsCount - 1) * 8) 
						< this.context.GetShareFeaturesList().GetHeightInPixels();
		}
		
		// Si se puede colapsar modificamos los parámetros
		if(collapsed)
		{
			// Reset recognises exactly this anchor set and restores all anchors and a width of
			// 280.
			this.context.GetShareFeaturesList().SetAnchors(new Widget.Anchors(true, true, true, false));
			this.context.GetShareFeaturesList().SetWidth(288);
		}
		
		// Features
		this.context.GetShareFeaturesList().AddItem(new SocialFeatureListItem("FriendsFeature", 
															"GuiFinal/Social/friendicon", 
															"Friends", collapsed, false));
		
		if(socialPlatform.IsAvailable(SocialFeatures.Achievements))
		{
			this.context.GetShareFeaturesList().AddItem(new SocialFeatureListItem("AchievementsFeature", 
															"GuiFinal/Social/achievementicon", 
															"Achievements", collapsed, false));
		}
		
		if(socialPlatform.IsAvailable(SocialFeatures.Challenges))
		{
			this.context.GetShareFeaturesList().AddItem(new SocialFeatureListItem("ChallengesFeature", 
															"GuiFinal/Social/challengefriendpressed", 
															"Challenges", collapsed, false));
		}
		
		if(socialPlatform.CanRetrieveLeaderboardMetadata())
		{
			if(socialPlatform.IsAvailable(SocialFeatures.Leaderboards))
			{
				for(int i = 0; i < leaderboardsCount; i++) 
				{
					// The final argument is true only for the last leaderboard row, the same
					// last-row flag every other list passes.
					this.context.GetShareFeaturesList().AddItem(new SocialFeatureListItem("LeaderboardFeature", i, 
															"GuiFinal/Social/leaderboardicon", leaderboards[i].Name, collapsed,
															i == leaderboardsCount - 1));
				}
			}		
		}
		else if(socialPlatform.IsAvailable(SocialFeatures.Leaderboards))
		{
			// Without metadata there is one generic row with index 0. Selecting it reaches
			// LoadScores, which then opens the platform's own leaderboard UI.
			this.context.GetShareFeaturesList().AddItem(new SocialFeatureListItem("LeaderboardFeature", 0, 
															"GuiFinal/Social/leaderboardicon", "Leaderboards", collapsed, true));
		}
		
		// When logged out, invite and features stay disabled until LoginCallback enables them
		// after a successful login.
		if(!socialPlatform.IsLoggedIn())
		{
			this.context.GetShareInviteButton().SetEnabled(false);
			this.context.GetShareFeaturesList().SetEnabled(false);
		}
		else
		{
			this.context.GetShareFeaturesList().SetSelectedItem(0);
		}
	}
	
	/// <summary>
	/// Only the argument is null-checked; the cleanup works on the context stored by Bind.
	/// </summary>
	public void Unbind(StateContext context)
	{
		if(context == null) 
		{
			return;	
		}
		
		// Inlitializa la GUI
		Reset(0);
		
		OrbitalCamera orbitalCamera = (OrbitalCamera)UnityEngine.Object.FindObjectOfType(typeof(OrbitalCamera));
		// Desbloqueamos las cámara
		orbitalCamera.Lock = false;		
		
		EventBus.Instance.Unsubscribe<ShareEvent>(this);
		
		this.context.GetShareLogInOutButton().OnToggled -= OnShareLogInOutButtonToggled;
		this.context.GetShareInviteButton().OnClick -= OnShareInviteButtonClicked;
		this.context.GetShareFriendsList().OnItemSelected -= OnFriendSelected;
		// Removes the handler that OnShareEvent may have attached to the social panel. Removing a
		// handler that was never added leaves a C# event unchanged.
		this.context.GetSocialPanel().OnPlatformSelected -= HandleSocialPanelOnClick;
		this.context.GetShareFeaturesList().OnItemSelected -= OnFeatureSelected;		
	}

    public void OnChangeStateCancelled() 
	{
		
	}

    /// <summary>
    /// Returns true unconditionally, so this controller never vetoes a state change.
    /// </summary>
    public bool CanChangeToState() 
	{
        return true;
    }
	
	/// <summary>
	/// Puts the share GUI back into its unloaded state. State 0 (from Unbind) also empties the
	/// features list; any other value (logout passes 1) keeps the features. Each content list is
	/// emptied, and any list carrying the widened anchor set gets all anchors back and a narrower
	/// width.
	/// </summary>
	private void Reset(int state)
	{
		if(currentFeatureGroup != null)
		{
			currentFeatureGroup.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Feature"));
		}
		currentFeatureGroup = null;
		// Clearing this forces the next LoadScores to fetch again even for the same leaderboard.
		currentLeaderboard = string.Empty;
		
		if(state == 0)
		{
			context.GetShareFeaturesList().RemoveAll();
		}
		context.GetShareFriendsList().RemoveAll();
		context.GetShareAchievementsList().RemoveAll();
		context.GetShareScoresList().RemoveAll();
		context.GetShareChallengesList().RemoveAll();

		// Only a list that was collapsed in Bind, recognised by this exact anchor set, is
		// restored.
		if(context.GetShareFeaturesList().GetAnchors().Equals(new Widget.Anchors(true, true, true, false)))
		{
			context.GetShareFeaturesList().SetAllAnchors(true);
			context.GetShareFeaturesList().SetWidth(280);
		}
		
		if(context.GetShareFriendsList().GetAnchors().Equals(new Widget.Anchors(true, true, true, false)))
		{
			context.GetShareFriendsList().SetAllAnchors(true);
			// Subtracts the 8 pixels that LoadFriends adds when it widens the list, then rescales.
			context.GetShareFriendsList().SetWidth((context.GetShareFriendsList().GetWidthInPixels() - 8) * SCALE_FACTOR_Y);
		}
		
		if(context.GetShareAchievementsList().GetAnchors().Equals(new Widget.Anchors(true, true, true, false)))
		{
			context.GetShareAchievementsList().SetAllAnchors(true);
			context.GetShareAchievementsList().SetWidth((context.GetShareAchievementsList().GetWidthInPixels() - 8) * SCALE_FACTOR_Y);
		}
		
		// Shared with LoadScores, which also undoes the scores widening before loading a different
		// leaderboard.
		RestoreScoresListWidth();
		
		if(context.GetShareChallengesList().GetAnchors().Equals(new Widget.Anchors(true, true, true, false)))
		{
			context.GetShareChallengesList().SetAllAnchors(true);
			context.GetShareChallengesList().SetWidth((context.GetShareChallengesList().GetWidthInPixels() - 8) * SCALE_FACTOR_Y);
		}
	}
	
	// Deshace el ensanchado de la lista de puntuaciones al cargarla
	private void RestoreScoresListWidth()
	{
		if(context.GetShareScoresList().GetAnchors().Equals(new Widget.Anchors(true, true, true, false)))
		{
			context.GetShareScoresList().SetAllAnchors(true);
			context.GetShareScoresList().SetWidth((context.GetShareScoresList().GetWidthInPixels() - 8) * SCALE_FACTOR_Y);
		}
	}
	
	#region Utility
	/// <summary>
	/// Uppercases only the first character, for example "abc" gives "Abc"; null or empty input
	/// gives an empty string.
	/// </summary>
	private string CapitalizeFirst(string text)
	{
		if(string.IsNullOrEmpty(text)) 
		{
			return string.Empty;
		}

		return text.Substring(0, 1).ToUpper() + text.Substring(1);
	}
	
	#endregion

#region AreaListener
	
	// Escuchador para el botón de identificación
	private void OnShareLogInOutButtonToggled(Toggle source)
	{
		// The toggle is disabled while a login or logout runs so it cannot be pressed again.
		// Logout re-enables it at once, while login waits for LoginCallback.
		context.GetShareLogInOutButton().SetEnabled(false);
		if(socialPlatform.IsLoggedIn())
		{	
			// Passing 1 clears the loaded content lists but keeps the feature rows for the next
			// login.
			Reset(1);
			socialPlatform.Logout();
			context.GetShareLogInOutButton().SetEnabled(true);
		}
		else
		{
			socialPlatform.Login(LoginCallback);	
		}
	}
	
	/// <summary>
	/// On success it syncs achievements, enables invite and features, and selects the Friends row.
	/// On failure the toggle is set back off and the features stay disabled.
	/// </summary>
	private void LoginCallback(bool isLogged, string name)
	{
		if(isLogged)
		{
			Singleton<AchievementManager>.Instance.Synchronize();
			context.GetShareInviteButton().SetEnabled(true);	
			context.GetShareFeaturesList().SetEnabled(true);	
			context.GetShareFeaturesList().SetSelectedItem(0);	
		}
		// The handler is detached around SetToggled so that setting the visual state here cannot
		// call OnShareLogInOutButtonToggled and start another login or logout.
		context.GetShareLogInOutButton().OnToggled -= OnShareLogInOutButtonToggled;
		context.GetShareLogInOutButton().SetToggled(isLogged);
		context.GetShareLogInOutButton().OnToggled += OnShareLogInOutButtonToggled;
		context.GetShareLogInOutButton().SetEnabled(true);
	}
	
	// Escuchador para el botón de invitar
	private void OnShareInviteButtonClicked(Widget source)
	{
		Singleton<LeaderboardManager>.Instance.Increment(1, 10L);
		// Sent with a null callback, so the invite's result is not handled here.
		socialPlatform.Invite(Localize.Instance.LocalizeKey("@{Invitation.Title}"), 
			Localize.Instance.LocalizeKey("@{Invitation.Message}"), null);	
	}
	
	// Escuchador para cuando se selecciona una feature del panel
	private void OnFeatureSelected(ListItem source)
	{
		AudioManager.Instance.PlaySecondaryButton();
		
		// Obtenemos el botón que se ha pulsado para configurar la selección
		Button button = GUIManager.SharedInstance.ActiveWidget as Button;
		
		// Configuramos el identificador seleccionado al estado inicial
		if(currentFeatureGroup != null)
		{
			currentFeatureGroup.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Feature"));
		}
				
		// En caso de pulsar en un identificador o leaderboard se cambiar el fondo a la etiqueta
		if(button != null && button.GetParent() != null && ("AchievementsFeatureGroup").Equals(button.GetParent().GetName()))
		{
			currentFeatureGroup = button.GetParent() as Group;
		}
		else
		{
			IEnumerator<Widget> enumerator = 
				context.GetShareFeaturesList().GetSelectedItem().GetChildren().
				GetEnumerator();
			enumerator.MoveNext();
			currentFeatureGroup = enumerator.Current as Group;
		}
		
		// Actualizamos el borde del elemento select
		currentFeatureGroup.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:FeaturePress"));
		
		string uIDFeature = currentFeatureGroup.GetName();

		// Trailing digits are stripped so indexed groups match their case, for example
		// "LeaderboardFeatureGroup2" becomes "LeaderboardFeatureGroup".
		switch(uIDFeature.TrimEnd("0123456789".ToCharArray()))
		{
		case "FriendsFeatureGroup":
			LoadFriends();
			break;
		case "AchievementsFeatureGroup":
			LoadAchievements();
			break;
		case "LeaderboardFeatureGroup":
			// El identificador del leaderboard elegido en la plataforma (su propiedad del mismo nombre)
			Leaderboard leaderboard = leaderboards[int.Parse("0" + uIDFeature.Substring("LeaderboardFeatureGroup".Length))];
			// Reflection reads the Leaderboard property whose name equals the platform name, and
			// that value is the id passed to LoadScores.
			LoadScores(typeof(Leaderboard).GetProperty(socialPlatform.Name).GetValue(leaderboard, null) as string);
			break;
		case "ChallengesFeatureGroup":
			LoadChallenges();
			break;
		}
	}
	
	// Escuchador para cuando se selecciona un amigo
	private void OnFriendSelected(ListItem source)
	{
		AudioManager.Instance.PlaySecondaryButton();
		// Obtenemos el botón que se ha pulsado para configurar la selección
		currentFriendButton = GUIManager.SharedInstance.ActiveWidget as Button;
		
		// Configuramos el amigo seleccionado al estado inicial
		if(currentFriendLabel != null)
		{
			currentFriendLabel.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:OptionsTitle"));
		}
		
		// Configuramos le amigo seleccionado al estado press
		currentFriendLabel = (currentFriendButton.GetParent() as Group).Get<Label>("Title");
		currentFriendLabel.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:OptionsTitlePress"));
	}
	
#endregion
	
#region States	
	
	// Carga los amigos
	private void LoadFriends()
	{
		context.GetShareScoresList().SetVisibility(Visibility.Invisible);
		context.GetShareAchievementsList().SetVisibility(Visibility.Invisible);
		context.GetShareChallengesList().SetVisibility(Visibility.Invisible);
		context.GetShareFriendsList().SetVisibility(Visibility.Visible);
		
		// Friends are fetched only while the list is empty. A filled list is reused until Reset
		// clears it.
		if(context.GetShareFriendsList().GetChildCount() == 0) 
		{
			socialPlatform.GetFriends((SocialUser[] socialUsers) => 
			{
				
				context.GetShareFriendsList().SetWidth(context.GetShareFriendsList().GetWidthInPixels() * SCALE_FACTOR_Y);
							
				// Each row takes 50 with 10 between rows. For example, 4 friends need 200 + 30 =
				// 230, which fits a 300 px list, so it is widened. An empty result gives -10 and
				// also counts as fitting.
				bool collapsed = (50 * socialUsers.Length + 10 * (socialUsers.Length - 1)
					< context.GetShareFriendsList().GetHeightInPixels());
					
				if(collapsed) 
				{
					context.GetShareFriendsList().SetAnchors(new Widget.Anchors(true, true, true, false));
					// Adds 8 pixels when widening; Reset subtracts them again.
					context.GetShareFriendsList().SetWidth((context.GetShareFriendsList().GetWidthInPixels() + 8) * SCALE_FACTOR_Y);
				}
				for(int i = 0; i < socialUsers.Length; i++) 
				{
					if(i == socialUsers.Length - 1)
					{
						context.GetShareFriendsList().AddItem(new FriendListItem("Friend", i, socialUsers[i], collapsed, true));
					}
					else
					{
						context.GetShareFriendsList().AddItem(new FriendListItem("Friend", i, socialUsers[i], collapsed, false));
					}		
				}
			});
		}
		else
		{
			context.GetShareFriendsList().SetVisibility(Visibility.Visible);	
		}
	}
	
	// Carga los achivements
	private void LoadAchievements()
	{
		// Without metadata the platform's own achievements UI is shown instead of the list.
		if(socialPlatform.CanRetrieveLeaderboardMetadata())
		{
			context.GetShareFriendsList().SetVisibility(Visibility.Invisible);
			context.GetShareScoresList().SetVisibility(Visibility.Invisible);
			context.GetShareChallengesList().SetVisibility(Visibility.Invisible);
			context.GetShareAchievementsList().SetVisibility(Visibility.Visible);
			if(context.GetShareAchievementsList().GetChildCount() == 0) 
			{
				socialPlatform.GetAchievementDescriptions((AchievementDescription[] achievementDescription) => 
				{		
					context.GetShareAchievementsList().SetWidth(context.GetShareAchievementsList().GetWidthInPixels() * SCALE_FACTOR_Y);
								
					// Achievement rows take 70 each, with 10 between rows.
					bool expand = (70 * achievementDescription.Length + 10 * (achievementDescription.Length - 1)
					< context.GetShareAchievementsList().GetHeightInPixels());
					
					if(expand) 
					{
						context.GetShareAchievementsList().SetAnchors(new Widget.Anchors(true, true, true, false));
						context.GetShareAchievementsList().SetWidth((context.GetShareAchievementsList().GetWidthInPixels() + 8) * SCALE_FACTOR_Y);
					}
					
					// Progress is matched to descriptions by position: achievements[i] must belong
					// to achievementDescription[i], and that array must be at least as long.
					socialPlatform.GetAchievements((Achievement[] achievements) => 
					{
						for(int i = 0; i < achievementDescription.Length; i++) {
							if(i == achievementDescription.Length - 1)
							{
								context.GetShareAchievementsList().AddItem(new AchievementsListItem("Achievement", i, achievementDescription[i], 
									achievements[i].IsCompleted, expand, true));
							}
							else
							{
								context.GetShareAchievementsList().AddItem(new AchievementsListItem("Achievement", i, achievementDescription[i], 
									achievements[i].IsCompleted, expand, false));
							}
						}
					});
				});
			}
			else
			{
				context.GetShareAchievementsList().SetVisibility(Visibility.Visible);	
			}
		}
		else
		{
			socialPlatform.ShowAchievementsUI();
		}
	}
	
	// Carga las scores
	private void LoadScores(string leaderboardName)
	{
		if(socialPlatform.CanRetrieveLeaderboardMetadata())
		{
			context.GetShareFriendsList().SetVisibility(Visibility.Invisible);
			context.GetShareAchievementsList().SetVisibility(Visibility.Invisible);
			context.GetShareChallengesList().SetVisibility(Visibility.Invisible);
			context.GetShareScoresList().SetVisibility(Visibility.Visible);
			
			// Only a change of leaderboard triggers a fetch. Asking again for the leaderboard
			// already stored shows the list as it is.
			if(context.GetShareScoresList().GetChildCount() == 0 || !currentLeaderboard.Equals(leaderboardName))
			{
				if(!currentLeaderboard.Equals(leaderboardName))
				{
					// Stored before the asynchronous call, so selecting the same leaderboard again
					// while its scores are loading does not start a second fetch.
					currentLeaderboard = leaderboardName;
					context.GetShareScoresList().RemoveAll();
					// Undoes the previous leaderboard's widening before the new scores are
					// measured.
					RestoreScoresListWidth();
					socialPlatform.GetLeaderboard(leaderboardName, (Score[] scores) => 
					{
						context.GetShareScoresList().SetWidth(context.GetShareScoresList().GetWidthInPixels() * SCALE_FACTOR_Y);
						
						// Score rows take 50 each with 10 between rows; for example, 3 scores need
						// 170.
						bool expand = (50 * scores.Length + 10 * (scores.Length - 1)
							< context.GetShareScoresList().GetHeightInPixels());

						if(expand) 
						{
							context.GetShareScoresList().SetAnchors(new Widget.Anchors(true, true, true, false));
							context.GetShareScoresList().SetWidth((context.GetShareScoresList().GetWidthInPixels() + 8) * SCALE_FACTOR_Y);
						}
	
						for(int i = 0; i < scores.Length; i++) 
						{
							if(i == scores.Length - 1)
							{
								context.GetShareScoresList().AddItem(new ScoreListItem("Score", i, scores[i], expand, true));
							}
							else
							{
								context.GetShareScoresList().AddItem(new ScoreListItem("Score", i, scores[i], expand, false));
							}
						}
					});
				}
			}
			else
			{
				context.GetShareScoresList().SetVisibility(Visibility.Visible);	
			}
		
		}
		else
		{
			socialPlatform.ShowLeaderboardUI();
		}
	}
	
	// Carga los challenges
	private void LoadChallenges()
	{
		context.GetShareFriendsList().SetVisibility(Visibility.Invisible);
		context.GetShareAchievementsList().SetVisibility(Visibility.Invisible);
		context.GetShareScoresList().SetVisibility(Visibility.Invisible);
		context.GetShareChallengesList().SetVisibility(Visibility.Visible);
		// Challenges are fetched only while the list is empty.
		if(context.GetShareChallengesList().GetChildCount() == 0)
		{	
				socialPlatform.GetPendingChallenges(Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE, (AsyncChallenge[] challenges) =>
				{
					ScreenLog.Log("CHALLENGES: " + challenges.Length);
					
					context.GetShareChallengesList().SetWidth(context.GetShareScoresList().GetWidthInPixels() * SCALE_FACTOR_Y);
						
					bool expand = (50 * challenges.Length + 10 * (challenges.Length - 1)
						< context.GetShareScoresList().GetHeightInPixels());

					if(expand) 
					{
						context.GetShareChallengesList().SetAnchors(new Widget.Anchors(true, true, true, false));
						context.GetShareChallengesList().SetWidth((context.GetShareScoresList().GetWidthInPixels() + 8) * SCALE_FACTOR_Y);
					}
					
					for(int i = 0; i < challenges.Length; i++) 
					{
						if(i == challenges.Length - 1)
						{
							context.GetShareChallengesList().AddItem(new ChallengesListItem("Score", i, challenges[i], expand, true));
						}
						else
						{
							context.GetShareChallengesList().AddItem(new ChallengesListItem("Score", i, challenges[i], expand, false));
						}
					}
				});
		}
	}
#endregion
	
#region EventBus
	/// <summary>
	/// Positions the social panel with phone or tablet offsets, then rebuilds its platform entries
	/// from SocialManager. With more than one platform, each event toggles between the social panel
	/// and the player panel and subscribes or unsubscribes the selection handler to match. With
	/// exactly one platform, it switches straight to that platform's share state. With none, the
	/// panel is left filled but unchanged in visibility.
	/// </summary>
	private void OnShareEvent(object source, ShareEvent e)
	{
		// Configuración del socialpanel
		if(!MobileUtils.IsTablet())
		{
			context.GetSocialPanel().SetTopOffset(88);
			context.GetSocialPanel().SetRightOffset(191);
		}
		else
		{
			context.GetSocialPanel().SetRightOffset(111);
		}
		
		// Eliminamos las plataformas del panel de compartir
		context.GetSocialPanel().ClearPlatforms();
		context.GetSocialPanel().SetBackgroundVisible(true);
		context.GetSocialPanel().SetShankVisible(true);
		
		// Se comprueban las plataformas a mostrar
		ISocialPlatform[] socialPlatforms = Singleton<SocialManager>.Instance.GetPlatforms(false);
		
		// Añadimos las plataformas disponibles
		foreach(ISocialPlatform socialPlatform in socialPlatforms) 
		{
			context.GetSocialPanel().AddPlatform(socialPlatform);
		}
		
		// Si el número de plataformas es superior a uno mostramos las disponibles, si es igual a uno cambiamos
		// directamente al estado de compartir de dicha plataforma
		if(socialPlatforms.Length > 1)
		{
			if(context.GetSocialPanel().GetVisibility().Equals(Visibility.Invisible))
			{
				context.GetPlayerPanel().SetWidgetAnimation(new FadeOutAnimation(0), null);
				context.GetSocialPanel().SetWidgetAnimation(new FadeInAnimation(0.5f), null);
				context.GetSocialPanel().OnPlatformSelected += HandleSocialPanelOnClick;
			}
			else
			{
				context.GetPlayerPanel().SetWidgetAnimation(new FadeInAnimation(0.5f), null);
				context.GetSocialPanel().SetWidgetAnimation(new FadeOutAnimation(0), null);
				context.GetSocialPanel().OnPlatformSelected -= HandleSocialPanelOnClick;
			}
		}
		else if(socialPlatforms.Length == 1)
		{
			context.SetState(new ContentShareState(socialPlatforms[0]));
		}
	}
	
	/// <summary>
	/// Attached only while OnShareEvent has the social panel shown. It clears the current state,
	/// then enters a share state for the platform picked on the panel.
	/// </summary>
	private void HandleSocialPanelOnClick(ISocialPlatform socialPlatform)
	{
		context.SetState(null);
		context.SetState(new ContentShareState(socialPlatform));
	}
	#endregion
}
