/*
 * Top bar state for the main menu, which lays out and fades in the full row of buttons and the
 * money and XP readouts. The screenshot publisher is enabled only when a social platform supports
 * posting. Most layout and fade-in is skipped when returning from states that keep those widgets
 * on screen. Once story 14 exists, Enter enables the store, plus and share widgets. It then asks
 * every platform for pending challenges and makes the share button pulse when one arrives. Exit
 * fades out only the publisher and exit button.
 */
using RenreTo.GUI;
using Fusion.Social;
using UnityEngine;
/// <summary>
/// Top bar main state.
/// </summary>
public class TopbarMainState : IState
{
	/// <summary>
	/// Static, so the factor is computed once when the class is first used and later screen height
	/// changes are not seen. If the screen height is twice RelativeHeight, the factor is 2 and a
	/// 52f font size becomes 104.
	/// </summary>
	private static float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;

	public TopbarMainState ()
	{
	}
	
	public void Enter(StateContext context, IState fromState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}

		FadeInAnimation fadeInAnimation = new FadeInAnimation (.2f);
		Button exit = tbContext.GetExitButton ();
		Button screenshotPublisher = tbContext.GetScreenshotPublisherButton();
		// The publisher starts disabled and is enabled only if at least one platform is returned
		// for Post.
		screenshotPublisher.SetEnabled(false);

		ISocialPlatform[] platforms = SocialManager.Instance.GetPlatforms(SocialFeatures.Post, true);
		if(platforms.Length > 0) {
			screenshotPublisher.SetEnabled(true);
		}
 		if (exit != null) {
			exit.SetWidgetAnimation (fadeInAnimation);
		}
	
		// A null fromState matches none of these types, so the first entry gets the full layout
		// and fade-in. Arriving from rush, store, garage, options or multiplayer connection modes
		// skips that block.
		if( !(fromState is TopbarRushState) && !(fromState is TopBarStoreState) && !(fromState is TopbarGarageState) 
		   		&& !(fromState is TopbarOptionsState) && !(fromState is TopbarMultiplayerConnectionModesState)) {
			Button credits = tbContext.GetCreditsButton ();
			Button store = tbContext.GetStoreButton ();
			// This local holds the share button; the name only reflects its use as the challenges
			// entry.
			Button challenges = tbContext.GetShareButton ();
			Button option = tbContext.GetOptionButton ();
			Button help = tbContext.GetHelpButton ();
			Image money = tbContext.GetMoneyUnit ();
			Label moneyLabel = tbContext.GetMoneyLabel ();
			Label xpLabel = tbContext.GetXPLabel ();
			Label xpUnitLabel = tbContext.GetXPUnitLabel ();
			Label plusLabel = tbContext.GetPlusLabel();
			
			// On phones the 120-wide buttons sit at right offsets spaced 105 apart. These are help
			// -5, option 100, challenges 205, store 310, credits 415 and publisher 520. Tablets
			// only move the money icon and label.
			if(!MobileUtils.IsTablet()) {
				tbContext.GetTopBar().SetHeight(89);
				exit.SetWidth(84);
				exit.SetHeight(74);
				tbContext.GetBackButton().SetWidth(89);
				tbContext.GetBackButton().SetHeight(89);
				moneyLabel.SetHeight(56);
				moneyLabel.SetLeftOffset(90);
				money.SetWidth(89);
				money.SetHeight(89);
				money.SetLeftOffset(73);
				money.SetBottomOffset(3);
				xpLabel.SetHeight(56);
				xpUnitLabel.SetWidth(42);
				xpUnitLabel.SetHeight(56);
				plusLabel.SetWidth(89);
				plusLabel.SetHeight(89);
				screenshotPublisher.SetWidth(120);
				screenshotPublisher.SetHeight(120);
				screenshotPublisher.SetRightOffset(520);
				screenshotPublisher.SetAnchors(new Widget.Anchors( true, false,  true, true));
				credits.SetWidth(120);
				credits.SetHeight(120);
				credits.SetRightOffset(415);
				credits.SetAnchors(new Widget.Anchors( true, false,  true, true));
				store.SetWidth(120);
				store.SetHeight(120);
				store.SetRightOffset(310);
				store.SetAnchors(new Widget.Anchors( true, false,  true, true));
				challenges.SetWidth(120);
				challenges.SetHeight(120);
				challenges.SetRightOffset(205);
				challenges.SetAnchors(new Widget.Anchors( true, false,  true, true));
				option.SetWidth(120);
				option.SetHeight(120);
				option.SetRightOffset(100);
				option.SetAnchors(new Widget.Anchors( true, false,  true, true));
				help.SetWidth(120);
				help.SetHeight(120);
				help.SetRightOffset(-5);
				help.SetAnchors(new Widget.Anchors( true, false,  true, true));
			} else {
				moneyLabel.SetLeftOffset(64);
				money.SetLeftOffset(52);
			}
	
			if (moneyLabel != null && money != null) {
				moneyLabel.SetWidgetAnimation (fadeInAnimation);
				money.SetWidgetAnimation (fadeInAnimation);
				if(!MobileUtils.IsTablet()) {
					// Paddings and font sizes are design values scaled by SCALE_FACTOR_Y and
					// rounded up. At a factor of 1.5, a padding of 56 becomes 84 and -5 becomes
					// -7.5, which ceils to -7.
					moneyLabel.GetStyle().padding.left = Mathf.CeilToInt(56f * SCALE_FACTOR_Y);
					moneyLabel.GetStyle().padding.right = Mathf.CeilToInt( 7f * SCALE_FACTOR_Y);
					moneyLabel.GetStyle().padding.bottom = Mathf.CeilToInt(-5f * SCALE_FACTOR_Y);
					moneyLabel.GetStyle().alignment = TextAnchor.MiddleLeft;
					moneyLabel.GetStyle().fontSize = Mathf.CeilToInt(52f * SCALE_FACTOR_Y);
				} else {
					moneyLabel.GetStyle().padding.left = Mathf.CeilToInt(40f * SCALE_FACTOR_Y);
					moneyLabel.GetStyle().padding.right = Mathf.CeilToInt( 5f * SCALE_FACTOR_Y);
				}
			}
			if (xpLabel != null && xpUnitLabel != null) {
				xpLabel.SetWidgetAnimation (fadeInAnimation);
				xpUnitLabel.SetWidgetAnimation (fadeInAnimation);

				if(!MobileUtils.IsTablet()) {
					xpLabel.GetStyle().padding.left = Mathf.CeilToInt(48f * SCALE_FACTOR_Y);
					xpLabel.GetStyle().padding.right = Mathf.CeilToInt( 7f * SCALE_FACTOR_Y);
					xpLabel.GetStyle().padding.bottom = Mathf.CeilToInt(-5f * SCALE_FACTOR_Y);
					xpLabel.GetStyle().alignment = TextAnchor.MiddleLeft;
					xpLabel.GetStyle().fontSize = Mathf.CeilToInt(52f * SCALE_FACTOR_Y);
					
					xpUnitLabel.GetStyle().padding.left = Mathf.CeilToInt(8f * SCALE_FACTOR_Y);
					xpUnitLabel.GetStyle().padding.bottom = Mathf.CeilToInt(-5f * SCALE_FACTOR_Y);
					xpUnitLabel.GetStyle().alignment = TextAnchor.MiddleLeft;
					xpUnitLabel.GetStyle().fontSize = Mathf.CeilToInt(52f * SCALE_FACTOR_Y);
				} else {			
					xpLabel.GetStyle().padding.left = Mathf.CeilToInt(35f * SCALE_FACTOR_Y);
					xpLabel.GetStyle().padding.right = Mathf.CeilToInt( 5f * SCALE_FACTOR_Y);
					
					xpUnitLabel.GetStyle().padding.left = Mathf.CeilToInt(6f * SCALE_FACTOR_Y);
					xpUnitLabel.GetStyle().padding.top = Mathf.CeilToInt(1f * SCALE_FACTOR_Y);
				}
			}
			if (plusLabel != null) {
				plusLabel.SetWidgetAnimation (fadeInAnimation);
				if(!MobileUtils.IsTablet()) {
					plusLabel.GetStyle().fontSize = Mathf.CeilToInt(80f * SCALE_FACTOR_Y);
				}
			}
			if (credits != null) {
				credits.SetWidgetAnimation (fadeInAnimation);
			}
			if (store != null) {
				store.SetWidgetAnimation (fadeInAnimation);
			}
			if (challenges != null) {
				challenges.SetWidgetAnimation (fadeInAnimation);
			}
			if (option != null) {
				option.SetWidgetAnimation (fadeInAnimation);
			}
			if (help != null) {
				help.SetWidgetAnimation (fadeInAnimation);
			}
		}
		if (screenshotPublisher != null) {
			screenshotPublisher.SetWidgetAnimation (fadeInAnimation);
		}

		// Story 14 gates the store, plus and share widgets. None of them are disabled here when
		// the story is missing.
		StoryDAO storyDAO = new StoryDAO();
		if(storyDAO.GetStory(14) != null) {
			tbContext.GetStoreButton().SetEnabled(true);
			tbContext.GetPlusLabel().SetEnabled(true);
			tbContext.GetShareButton().SetEnabled(true);

			ISocialPlatform[] platformsPlayingMe = SocialManager.Instance.GetPlatforms(true);
			foreach(ISocialPlatform platform in platformsPlayingMe) {
				// The result arrives in a callback, once per platform, and may come after Enter
				// has returned.
				platform.GetPendingChallenges(Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE, (AsyncChallenge[] challenges) => {
					bool pendingChallenges = false;
					// Only a challenge where the player is not the challenger counts as pending. A
					// null or empty array leaves the flag false.
					if(challenges != null && challenges.Length > 0) {
						foreach(AsyncChallenge challenge in challenges) {
							if(!challenge.IsChallenger) {
								pendingChallenges = true;
								break;
							}
						}
					}
					if(pendingChallenges) {
						// The share button is set to pulse between white and gray once for each
						// platform that reports a pending challenge.
						tbContext.GetShareButton().SetWidgetAnimation(new ColorBouncingAnimation(Color.white,Color.gray,0.5f));
					}
				});
			}
		}
	}
	
	/// <summary>
	/// Only the publisher and exit button fade out here. The other top bar buttons are left to the
	/// next state's Enter.
	/// </summary>
	public void Exit(StateContext context, IState toState)
	{
		TopbarContext tbContext = context as TopbarContext;
		if( tbContext == null) {
			return;
		}

		if (tbContext.GetScreenshotPublisherButton () != null) {
			tbContext.GetScreenshotPublisherButton ().SetWidgetAnimation (new FadeOutAnimation (.2f));
		}

		Button exit = tbContext.GetExitButton ();
		if (exit != null) {
			exit.SetWidgetAnimation (new FadeOutAnimation (.2f));
		}
	}
	
	public IStateController GetController()
	{
		return new TopbarController(); 
	}
	
}
