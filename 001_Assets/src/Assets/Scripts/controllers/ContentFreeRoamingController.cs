/*
 * Drives a horizontally scrolling strip of town panels. Bind loads the towns, places one panel per
 * town in the free-roaming group, sizes the group and wires the touch handlers; Unbind detaches
 * the handlers and empties the group. Dragging moves the group within clamped bounds. Ending a
 * touch snaps the group to a page with an animation and updates the page indicator. Clip hides
 * panels lying off screen after every move, and a ShareEvent opens or closes the social panel,
 * whose selection updates achievement progress before switching to ContentShareState.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ContentFreeRoamingController : IStateController
{
	protected ContentContext cContext;
	/// <summary>
	/// Converts pixels into the GUI's relative width units; every offset computed here in pixels is
	/// multiplied by it before SetLeftOffset or SetWidth.
	/// </summary>
	private float REVERSE_SCALE_FACTOR = (float)RenreTo.GUI.GUIManager.RelativeWidth / (float)RenreTo.GUI.GUIManager.GetScreenWidth();
	/// <summary>
	/// Absolute left offset of the group in pixels when a touch begins; OnTouchEnded compares it
	/// with the final offset to tell the drag direction.
	/// </summary>
	private float startOffset;
	private float totalWidth;
	/// <summary>
	/// Gap in pixels before the first panel, chosen so that panel is centred; the page stride is
	/// the screen width minus this gap. It is only computed while still zero, so it keeps its value
	/// across later Bind calls on the same instance.
	/// </summary>
	private float offset;
	protected List<Town> towns = new List<Town>();
	
	#region IStateController implementation

	public void Bind (StateContext context)
	{
		// Binding to any context that is not a ContentContext does nothing.
		cContext = context as ContentContext;
		if (cContext == null) {
			return;
		}		
		
		EventBus.Instance.Subscribe<ShareEvent> (this);
		cContext.GetFreeRoamingTowns ().OnDrag += OnDrag;
		cContext.GetFreeRoamingTowns ().OnTouchBegan += OnTouchBegan;
		cContext.GetFreeRoamingTowns ().OnTouchEnded += OnTouchEnded;
		
		RenreTo.GUI.Group towns_ = cContext.GetFreeRoamingTowns ();
		int index = 1;
		totalWidth = 0.0f;
		towns = new TownDAO().GetTowns();
		foreach (Town town in towns) {
			TownPanel townPanel = new TownPanel (town);
			// Panel i (1-based) starts at offset*i plus i-1 panel widths: with a 1000 px screen
			// and 600 px panels, offset is 200 and panels start at 200, 1000 and 1800 px, 800 px
			// apart, matching the stride used in OnTouchEnded.
			if (offset == 0.0f) {
				offset = (RenreTo.GUI.GUIManager.GetScreenWidth() - townPanel.GetWidthInPixels()) * 0.5f;
			}
			townPanel.SetLeftOffset ((offset * index + townPanel.GetWidthInPixels() * (index -1))  * REVERSE_SCALE_FACTOR);
			index++;
			towns_.Add (townPanel);
			// The width is four strides no matter how many towns were loaded; in the example above
			// it is (1000 - 200) * 4 = 3200 px.
			totalWidth = ((RenreTo.GUI.GUIManager.GetScreenWidth () - offset) * 4);
		}
		
		towns_.SetWidth (totalWidth * REVERSE_SCALE_FACTOR);
		// Hides off-screen panels before the first drag.
		Clip(towns_);
		
		if (!MobileUtils.IsTablet()) {
			cContext.GetFreeRoamingPageIndicator ().SetBottomOffset (92.0f);
		} else {
			cContext.GetFreeRoamingPageIndicator ().SetBottomOffset (79.0f);
		}
		
		StoryDAO storyDAO = new StoryDAO ();
		// The dialog appears while no story 17 is stored; the callback persists it only for a
		// negative page index, so any other result shows the dialog again on the next Bind.
		if (storyDAO.GetStory (17) == null) {
			NewStoryDialog.Show (17, 0.5f, pageindex => {
				if (pageindex < 0) {
					Story story = new Story (17);
					storyDAO.Persist (story);
				}
			});
		}
	}

	public void Unbind (StateContext context)
	{
		EventBus.Instance.Unsubscribe<ShareEvent> (this);		
		cContext.GetFreeRoamingTowns ().OnDrag -= OnDrag;
		cContext.GetFreeRoamingTowns ().OnTouchBegan -= OnTouchBegan;
		cContext.GetFreeRoamingTowns ().OnTouchEnded -= OnTouchEnded;
		cContext.GetFreeRoamingTowns ().RemoveAll ();
		// Also drops the social panel handler, which is still attached if the panel was open when
		// the state changed.
		cContext.GetSocialPanel ().OnPlatformSelected -= HandleSocialPanelOnClick;
	}

	public void OnChangeStateCancelled ()
	{

	}
	
	public bool CanChangeToState ()
	{
		return true;
	}

	#endregion

	/// <summary>
	/// A panel stays visible when its left or right edge, shifted by the group's left offset, lies
	/// in [0, screen width); panels with both edges outside that range are hidden.
	/// </summary>
	private void Clip(RenreTo.GUI.Group townsGroup)
	{
		float offset = townsGroup.GetLeftOffset();
		
		foreach (RenreTo.GUI.Widget paneltown in townsGroup.GetChildren ()) {
			float a = paneltown.GetLeftOffset () + offset;
			float b = a + paneltown.GetWidthInPixels ();
			
			paneltown.SetVisibility (
				(a >= 0.0f && a < RenreTo.GUI.GUIManager.GetScreenWidth ()) || (b >= 0.0f && b < RenreTo.GUI.GUIManager.GetScreenWidth ())
				? RenreTo.GUI.Visibility.Visible
				: RenreTo.GUI.Visibility.Hidden
			);
		}
	}
	
	private void OnDrag (RenreTo.Gestures.DragEvent e)
	{		
		RenreTo.GUI.Group group = cContext.GetFreeRoamingTowns ();
		// Clears any running snap animation so it does not fight the drag.
		group.SetWidgetAnimation(null);		
		// Scales the touch movement by this frame's time over the touch's own delta time, dividing
		// by 1 when the touch reports zero.
		float deltaTimeRatio = Time.deltaTime / (e.Touch.DeltaTime == 0.0f ? 1.0f : e.Touch.DeltaTime);
		// Clamps between 50 px past the start and 100 px short of the far end; a 3200 px strip on
		// a 1000 px screen allows -2300 to 50.
		float leftOffset = Mathf.Max(Mathf.Min(group.GetLeftOffset() + e.Touch.DeltaPosition.x * deltaTimeRatio, 50), -totalWidth + RenreTo.GUI.GUIManager.GetScreenWidth () - 100);
		group.SetLeftOffset (leftOffset * REVERSE_SCALE_FACTOR);
		Clip(group);
	}
	
	private void OnTouchBegan (RenreTo.Gestures.TouchBeganEvent e)
	{
		RenreTo.GUI.Group group = cContext.GetFreeRoamingTowns ();		
		startOffset = Mathf.Abs (group.GetLeftOffset());
	}
	
	private void OnTouchEnded (RenreTo.Gestures.TouchEndedEvent e)
	{
		RenreTo.GUI.Group townsGroup = cContext.GetFreeRoamingTowns ();
		float screenWidth = RenreTo.GUI.GUIManager.GetScreenWidth () - offset;
		float treshold = screenWidth * 0.333f;
		// Dragging back adds a third of the stride before flooring, dragging forward adds two
		// thirds, so either way the drag must pass about a third of a stride. With stride 800, 0
		// to 300 gives floor(832.8 / 800) = 1, while 800 back to 600 gives floor(866.4 / 800) = 1
		// and stays.
		int page = Mathf.FloorToInt ((Mathf.Abs (townsGroup.GetLeftOffset()) + (startOffset > Mathf.Abs(townsGroup.GetLeftOffset()) ? treshold : treshold * 2)) / screenWidth);
		float newOffset = page * screenWidth;
		
		RenreTo.GUI.Widget.Offsets oldOffsets = townsGroup.GetOffsets ();
		RenreTo.GUI.Widget.Offsets newOffsets = new RenreTo.GUI.Widget.Offsets (oldOffsets);
		newOffsets.Left = new RenreTo.GUI.Widget.Measure (-newOffset * REVERSE_SCALE_FACTOR);
		
		// Both callbacks given to the animation rerun Clip so visibility matches the offset the
		// group ends at.
		townsGroup.SetWidgetAnimation(new RenreTo.GUI.OffsetsAnimation(oldOffsets, newOffsets, 0.35f, delegate () {
			Clip(townsGroup);
		}, delegate() {
			Clip(townsGroup);
		}));
		cContext.GetFreeRoamingPageIndicator ().SetCurrentPage (page);
	}


	private void OnShareEvent (object source, ShareEvent e)
	{		
		// Phone and tablet place the social panel differently; only phones set a top offset.
		if (!MobileUtils.IsTablet ()) {
			cContext.GetSocialPanel ().SetTopOffset (88.0f);
			cContext.GetSocialPanel ().SetRightOffset (191.0f);
		} else {
			cContext.GetSocialPanel ().SetRightOffset (111.0f);
		}

		cContext.GetSocialPanel ().ClearPlatforms ();
		cContext.GetSocialPanel ().SetBackgroundVisible (true);
		cContext.GetSocialPanel ().SetShankVisible (true);


		Fusion.Social.ISocialPlatform[] platforms = Singleton<Fusion.Social.SocialManager>.Instance.GetPlatforms ();
		foreach (Fusion.Social.ISocialPlatform platform in platforms) {
			cContext.GetSocialPanel ().AddPlatform (platform);
		}

		// With several platforms each ShareEvent toggles the panel: when hidden it fades in over
		// the player panel and the handler is attached, otherwise it fades out and the handler is
		// removed. One platform skips the panel; with none only the list is refilled.
		if (platforms.Length > 1) {
			if (cContext.GetSocialPanel ().GetVisibility ().Equals(RenreTo.GUI.Visibility.Hidden)) {
				cContext.GetPlayerPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeOutAnimation (0.0f));
				cContext.GetSocialPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeInAnimation (0.5f));

				cContext.GetSocialPanel ().OnPlatformSelected += HandleSocialPanelOnClick;
			} else {
				cContext.GetPlayerPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeInAnimation (0.5f));
				cContext.GetSocialPanel ().SetWidgetAnimation (new RenreTo.GUI.FadeOutAnimation (0.0f));
				
				cContext.GetSocialPanel ().OnPlatformSelected -= HandleSocialPanelOnClick;			
			}
		} else if (platforms.Length == 1) {
			cContext.SetState (new ContentShareState(platforms [0]));
		}
	}

	private void HandleSocialPanelOnClick (Fusion.Social.ISocialPlatform socialPlatform)
	{
		// Id 26 is completed once, and that first completion adds 3.45 to the progress of id 24.
		if (!Singleton<AchievementManager>.Instance.IsAchieved (26)) {
			Singleton<AchievementManager>.Instance.SetProgress (26, 100.00f);
			Singleton<AchievementManager>.Instance.SetProgress (24, Singleton<AchievementManager>.Instance.GetProgress (24) + 3.45);
		}
		
		// Read before the 6.7 increment, so the extra 3.45 on id 24 is added only when this
		// increment is the one that makes id 27 achieved.
		bool achievedFollowOnFacebookAchievement = Singleton<AchievementManager>.Instance.IsAchieved (27);
		if (!achievedFollowOnFacebookAchievement) {
			Singleton<AchievementManager>.Instance.SetProgress (27, Singleton<AchievementManager>.Instance.GetProgress (27) + 6.7);
			if (!achievedFollowOnFacebookAchievement && Singleton<AchievementManager>.Instance.IsAchieved (27)) {
				Singleton<AchievementManager>.Instance.SetProgress (24, Singleton<AchievementManager>.Instance.GetProgress (24) + 3.45);
			}
		}
		
		cContext.SetState (new ContentShareState(socialPlatform));
	}
}
