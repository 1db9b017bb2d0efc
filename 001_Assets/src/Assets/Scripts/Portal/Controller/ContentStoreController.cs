/*
 * Runs the store screen: builds one panel per store-category item in a row that the user drags
 * sideways and that snaps to pages, keeps one panel selected, and answers share requests through
 * the social panel. Bind must run first, because the touch handlers and bus handlers all use
 * cContext, itemsGroup and the widths that LoadPacks sets. Unbind removes the subscriptions and
 * unlocks the camera.
 */
using Fusion.Social;
using RenreTo.Gestures;
using RenreTo.GUI;
using System.Collections.Generic;
using UnityEngine;

public class ContentStoreController : IStateController {

	/// <summary>
	/// Converts pixels to relative GUI units. Positions are computed in pixels and are scaled by
	/// this only when they are set on a widget.
	/// </summary>
	private float REVERSE_SCALE_FACTOR = (float) GUIManager.RelativeWidth / (float) GUIManager.GetScreenWidth();

	private OrbitalCamera cameraController;

	private ContentContext cContext;

	private StoreItemPanel currentPanel = null;

	private List<Item> items = new List<Item>();

	private Group itemsGroup = null;

	private float startOffset;

	private float totalWidth = 0;
	
	/// <summary>
	/// Gap between panels in pixels. It is computed from the first panel built and then kept across
	/// reloads while it is nonzero.
	/// </summary>
	private float offset = 0;

	public void Bind(StateContext context) {
		cContext = context as ContentContext;
		if (cContext == null) {
			return;
		}
		// Must be set before LoadPacks, which adds the panels to this group.
		itemsGroup = cContext.GetStoreItems ();
		LoadPacks ();
		cameraController = (OrbitalCamera) GameObject.FindObjectOfType(typeof(OrbitalCamera));
		cameraController.Lock = true;		
		itemsGroup.OnDrag += OnDrag;
		itemsGroup.OnTouchEnded += OnTouchEnded;
		itemsGroup.OnTouchBegan += OnTouchBegan;
		if (!MobileUtils.IsTablet()) {
			cContext.GetStorePageIndicator().SetBottomOffset (108);
		} else {
			cContext.GetStorePageIndicator().SetBottomOffset (75);
		}
		EventBus.Instance.Subscribe<ShareEvent> (this);
		EventBus.Instance.Subscribe<StoreItemBuyedEvent> (this);
		EventBus.Instance.Subscribe<StoreItemSelectedEvent> (this);
		if (!new GameInfoDAO ().GetGameInfo ().RemoveAdvertising) {
			GoogleAdMobPlugin.ShowInterstitial ();
		}
		//force show store story
		StoryDAO storyDAO = new StoryDAO ();
		// Story 15 is persisted only when the dialog callback gets a negative page index, so
		// otherwise the dialog shows again on the next Bind.
		Story storyStore = storyDAO.GetStory (15);
		if (storyStore == null) {
			NewStoryDialog.Show (15, 0.5f, delegate(int pageindex) {
				if (pageindex < 0) {
					Story story = new Story (15);
					storyDAO.Persist (story);
				}
			});
		}
	}
	
	public void Unbind(StateContext context) {
		cContext.GetStoreItems ().RemoveAll ();
		cameraController.Lock = false;
		cContext.GetStoreItems().OnDrag -= OnDrag;
		cContext.GetStoreItems().OnTouchEnded -= OnTouchEnded;
		cContext.GetStoreItems().OnTouchBegan -= OnTouchBegan;
		cContext.GetSocialPanel().OnPlatformSelected -= HandleSocialPanelOnClick;
		EventBus.Instance.Unsubscribe<ShareEvent>(this);
		EventBus.Instance.Unsubscribe<StoreItemBuyedEvent> (this);
		EventBus.Instance.Unsubscribe<StoreItemSelectedEvent> (this);
	}

	private void LoadPacks() {
		cContext.GetStoreItems ().RemoveAll ();
		int i = 1;
		totalWidth = 0;
		items = new ItemDAO().GetItems(new CategoryDAO().GetStoreCategory());
		foreach (Item item in items) {
			StoreItemPanel panel = new StoreItemPanel(item);
			if (offset == 0f) {
				// Fits three panels per screen with four equal gaps: a 1000-pixel screen with
				// 200-pixel panels gives (1000 - 600) * 0.25 = 100.
				offset = (GUIManager.GetScreenWidth () - panel.GetWidthInPixels () * 3) * 0.25f;
			}
			// Panel i starts after i gaps and i - 1 panels, so with those numbers panels 1 to 4
			// start at 100, 400, 700 and 1000.
			panel.SetLeftOffset ((offset * i + panel.GetWidthInPixels () * (i - 1)) * REVERSE_SCALE_FACTOR);
			i ++;			
			itemsGroup.Add(panel);
			// Always four page widths, here (1000 - 100) * 4 = 3600, whatever the item count; it
			// stays 0 when there are no items.
			totalWidth = (GUIManager.GetScreenWidth () - offset) * 4;
		}
		itemsGroup.SetWidth (totalWidth * REVERSE_SCALE_FACTOR);
	}
	
	private void OnDrag(DragEvent e) {
		Group group = cContext.GetStoreItems ();
		group.SetWidgetAnimation (null);
		float dragAcceleration = Time.deltaTime / (e.Touch.DeltaTime == 0f ? 1f : e.Touch.DeltaTime);
		// Keeps the left offset between screen width - totalWidth - 100 and 50; with the numbers
		// above that range is -2700 to 50.
		float dragOffset = Mathf.Max(Mathf.Min(group.GetLeftOffset() + (e.Touch.DeltaPosition.x) * dragAcceleration, 50), -totalWidth + GUIManager.GetScreenWidth() - 100);
		group.SetLeftOffset(dragOffset * REVERSE_SCALE_FACTOR);
	}

	private void OnTouchBegan(TouchBeganEvent e) {
		Group group = cContext.GetStoreItems ();
		startOffset = Mathf.Abs(group.GetLeftOffset());
	}
	
	private void OnTouchEnded(TouchEndedEvent e) {
		Group group = cContext.GetStoreItems ();		
		float width = GUIManager.GetScreenWidth () - offset;
		float fraction = width * 0.333f;
		// Adds a third of a page when the row moved back and two thirds when it moved forward,
		// then floors to a page of width screen - offset, so either way about a third of a page is
		// needed to change page. Dragging forward from 900 to 1250 gives (1250 + 599.4) / 900,
		// which floors to page 2.
		int page = Mathf.FloorToInt((Mathf.Abs(group.GetLeftOffset()) + (startOffset > Mathf.Abs(group.GetLeftOffset()) ? fraction : 2 * fraction )) / width);
		float dest = page * width;
		Widget.Offsets original = group.GetOffsets ();
		Widget.Offsets destination = new Widget.Offsets(original);
		destination.Left = new Widget.Measure(-dest * REVERSE_SCALE_FACTOR);
		group.SetWidgetAnimation(new OffsetsAnimation(original, destination, 0.35f));
		cContext.GetStorePageIndicator().SetCurrentPage(page);
	}

	private void OnStoreItemSelectedEvent(object source, StoreItemSelectedEvent e) {
		// Reselecting the current panel does nothing; otherwise the previous panel is cleared so
		// only one stays selected.
		if (currentPanel != null && currentPanel.Equals(source)) {
			return;
		}
		if (currentPanel != null) {
			currentPanel.Clear();		
		}
		currentPanel = source as StoreItemPanel;
	}

	private void OnStoreItemBuyedEvent(object source, StoreItemBuyedEvent e) {
		if (e.Reload) {
			LoadPacks();
			Messagebox.Close ();
		}
	}
	
	#region IStateController implementation

	public void OnChangeStateCancelled () {		
	}
	
	public bool CanChangeToState () {
		return true;
	}
	
	#endregion

	#region Social event handlers

	private void OnShareEvent (object source, ShareEvent e) {
		if (!MobileUtils.IsTablet()) {			
			cContext.GetSocialPanel ().SetTopOffset (88);
			cContext.GetSocialPanel ().SetRightOffset (191);
		} else {
			cContext.GetSocialPanel ().SetRightOffset (111);
		}						
		cContext.GetSocialPanel ().ClearPlatforms ();
		cContext.GetSocialPanel ().SetBackgroundVisible (true);
		cContext.GetSocialPanel ().SetShankVisible (true);
		ISocialPlatform[] platforms = SocialManager.Instance.GetPlatforms (false);
		foreach (ISocialPlatform platform in platforms) {
			cContext.GetSocialPanel ().AddPlatform (platform);
		}
		// With several platforms the share event toggles the social panel, and the platform
		// handler is attached only while the panel is shown. A single platform goes straight to
		// its share state.
		if (platforms.Length > 1) {
			if (cContext.GetSocialPanel ().GetVisibility ().Equals(Visibility.Invisible)) {
				cContext.GetPlayerPanel().SetWidgetAnimation(new FadeOutAnimation(0f));
				cContext.GetSocialPanel().SetWidgetAnimation(new FadeInAnimation(0.5f));
				cContext.GetSocialPanel().OnPlatformSelected += HandleSocialPanelOnClick;
			} else {
				cContext.GetPlayerPanel().SetWidgetAnimation(new FadeInAnimation(0.5f));
				cContext.GetSocialPanel().SetWidgetAnimation(new FadeOutAnimation(0f));
				cContext.GetSocialPanel().OnPlatformSelected -= HandleSocialPanelOnClick;
			}
		} else if (platforms.Length == 1) {
			cContext.SetState(new ContentShareState(platforms[0]));
		}
	}

	private void HandleSocialPanelOnClick (ISocialPlatform socialPlatform)
	{
		cContext.SetState(new ContentShareState(socialPlatform));
	}

	#endregion

}
