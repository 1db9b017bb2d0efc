/*
 * Shows a modal, multi-page story message with a character image beside it and an arrow pointing
 * at a named on-screen widget. The public Show overloads all lead to the private Show(Message,
 * ...), which reads the message either from a JSON text resource or from a JSON string, closes any
 * dialog already open, builds the new one invisibly and schedules a timer. OnTimeout then fades
 * the dialog in, places the highlight arrow and brings both to the front. The static currentDialog
 * and currentTimer hold the single active dialog. The action button steps through the pages,
 * reports each new index to the callback, and on the last page reports -1 and closes.
 */
using System;
using RenreTo;
using RenreTo.GUI;
using RenreTo.Concurrency;
using RenreTo.Gestures;
using UnityEngine;
using JsonFx.Json;

public class StoryDialog
{
	/// <summary>
	/// Receives the zero-based index of the page now shown: 0 when the UI is built, each later
	/// index as the user advances, and -1 just before the dialog closes.
	/// </summary>
	public delegate void PageChanged(int page);
	private PageChanged OnPageChanged;

	/// <summary>
	/// Computed once, when the type is initialised, as screen height over relative height; on
	/// non-tablets, font sizes are multiplied by it, so with a ratio of 2 the title's 45 becomes
	/// 90.
	/// </summary>
	private static float SCALE_FACTOR_Y = (float) RenreTo.GUI.GUIManager.GetScreenHeight() / (float) RenreTo.GUI.GUIManager.RelativeHeight;
	/// <summary>
	/// Inverse of SCALE_FACTOR_Y, used to convert the 256 pixel image width into an offset in
	/// relative units.
	/// </summary>
	private static float REVERSE_SCALE_FACTOR_Y = (float) RenreTo.GUI.GUIManager.RelativeHeight / (float) RenreTo.GUI.GUIManager.GetScreenHeight();
	
	private Message message;
	
	// Widgets
	private Group mainContainer;
	private Group storyDialog;
	private Group topBar;
	private Group bottomBar;
	private Image topBarIcon;
	private Image rusherGirl;
	private Image highlightArrow;
	private Label title;
	private Label messageLabel;
	private Label bottomBarBackground;
	private Label actionButton;
	
	private int rusherGirlPose;
	/// <summary>
	/// Index into message.pages of the page on screen; it only moves forward.
	/// </summary>
	private int currentPage;
	/// <summary>
	/// When not null, each page's message is localized and used as a format string filled with
	/// these values.
	/// </summary>
	private string[] parameters;
	
	/// <summary>
	/// Filled by JsonReader from JSON keys of the same names; girlpose names an image under
	/// GuiFinal/RusherGirl/ and highlight names a widget searched for in the GUI roots.
	/// </summary>
	[Serializable]
	private class Page
	{
		public string girlpose;
		public string message;
		public string highlight;
	}
	
	[Serializable]
	private class Message
	{
		public string title;
		public Page[] pages;
	}
	
	/// <summary>
	/// Private, so dialogs are only created through Show; the whole widget tree is built here but
	/// stays invisible until the timer fires.
	/// </summary>
	private StoryDialog(Message message, PageChanged onPageChanged, params string[] parameters)
	{
		this.message = message;
		this.rusherGirlPose = 0;
		this.currentPage = 0;
		this.parameters = parameters;
		this.OnPageChanged = onPageChanged;
		
		BuildUi(parameters);
	}
	
	private void BuildUi(params string[] parameters)
	{
		mainContainer = new Group("StoryDialogContainer");
		mainContainer.SetAllAnchors(true);
		mainContainer.SetStretchMode(Widget.StretchMode.BOTH);
		mainContainer.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
		mainContainer.OnTouchBegan += delegate(TouchBeganEvent e) {};
		mainContainer.OnTouchEnded += delegate(TouchEndedEvent e) {};
		
		storyDialog = new Group("StoryDialog");
		storyDialog.SetAllAnchors(true);
		storyDialog.SetStretchMode(Widget.StretchMode.BOTH);
		// Starts invisible so that the fade-in in OnTimeout reveals it after the delay.
		storyDialog.SetVisibility(Visibility.INVISIBLE);
		storyDialog.SetWidth(512f);
		
		topBar = new Group("TopBar");
		topBar.SetAnchors(new Widget.Anchors(true, true, false, true));
		topBar.SetStretchMode(Widget.StretchMode.BOTH);
		topBar.SetHeight(54f);
		
		topBarIcon = new Image("Icon", "GuiFinal/MainMenu/InfoIcon");
		topBarIcon.SetAnchors(new Widget.Anchors(true, true, true, false));
		topBarIcon.SetStretchMode(Widget.StretchMode.BOTH);
		topBarIcon.SetWidth(64f);
		topBarIcon.SetHeight(64f);
		
		title = new Label("TitleLabel");
		title.SetText(message.title);
		title.SetAnchors(new Widget.Anchors(true, false, true, true));
		title.SetStretchMode(Widget.StretchMode.BOTH);
		title.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:PanelTitle"));
		if (!MobileUtils.IsTablet())
		{
			title.GetStyle().fontSize = Mathf.CeilToInt(45f * SCALE_FACTOR_Y);
		}
		title.SetWidth(512f);
		
		topBar.Add(title);
		topBar.Add(topBarIcon);
		
		messageLabel = new Label("MessageLabel");
		// Relies on message, currentPage and parameters, which the constructor assigns before
		// calling BuildUi.
		SetPageText();
		messageLabel.SetAnchors(new Widget.Anchors(true, true, false, true));
		messageLabel.SetStretchMode(Widget.StretchMode.BOTH);
		messageLabel.SetWrapContentHeight(true);
		messageLabel.SetTopOffset(56f);
		messageLabel.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:StoryDialogMessage"));
		if (!MobileUtils.IsTablet())
		{
			messageLabel.GetStyle().fontSize = Mathf.CeilToInt(50f * SCALE_FACTOR_Y);
		}
		
		bottomBar = new Group("BottomBar");
		bottomBar.SetAnchors(new Widget.Anchors(false, true, true, true));
		bottomBar.SetStretchMode(Widget.StretchMode.BOTH);
		bottomBar.SetHeight(54f);
		
		bottomBarBackground = new Label("BottomBarBackground");
		bottomBarBackground.SetAnchors(new Widget.Anchors(true, true, true, false));
		bottomBarBackground.SetStretchMode(Widget.StretchMode.BOTH);
		bottomBarBackground.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));
		bottomBarBackground.SetWidth(381f);
		
		string localizedNext = Localize.Instance.LocalizeKey("@{Strings.Next}");
		string localizedOk = Localize.Instance.LocalizeKey("@{Strings.Ok}");
			
		// A single-page message shows Ok straight away; otherwise Next, which
		// OnActionButtonTouchEnded changes once the last page is reached.
		actionButton = new Label("ActionButton", message.pages.Length > 1 ? localizedNext : localizedOk);
		actionButton.SetStretchMode(Widget.StretchMode.BOTH);
		actionButton.SetAnchors(new Widget.Anchors(true, false, true, true));
		actionButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButton"));
		actionButton.SetWidth(128f);
		actionButton.OnTouchBegan += OnActionButtonTouchBegan;
		actionButton.OnTouchEnded += OnActionButtonTouchEnded;
		
		bottomBar.Add(bottomBarBackground);
		bottomBar.Add(actionButton);
		
		storyDialog.Add(topBar);
		storyDialog.Add(messageLabel);
		storyDialog.Add(bottomBar);
		
		// Must run after messageLabel has its text and wrap-content height, since the dialog's
		// height is derived from it.
		ResizeStoryDialog();
		
		rusherGirl = new Image("RusherGirl", "GuiFinal/RusherGirl/" + message.pages[currentPage].girlpose);
		rusherGirl.SetAnchors(new Widget.Anchors(true, true, true, true));
		rusherGirl.SetStretchMode(Widget.StretchMode.BOTH);
		rusherGirl.SetScaleMode(ScaleMode.StretchToFill);
		rusherGirl.SetVisibility(Visibility.INVISIBLE);
		rusherGirl.SetWidth(256f);
		rusherGirl.SetHeight(512f);
		// Moves the image left of the dialog: back by half the dialog's width, then by 256 pixels
		// converted to relative units.
		rusherGirl.SetLeftOffset(- storyDialog.GetWidthInPixels() * 0.5f - 256f * REVERSE_SCALE_FACTOR_Y);
		
		mainContainer.Add(rusherGirl);
		mainContainer.Add(storyDialog);
		
		// The first page is reported at build time, before the delay has run out.
		if (OnPageChanged != null)
		{
			OnPageChanged(this.currentPage);
		}

		Lock();
	}

	/// <summary>
	/// Shared by whichever dialog is active: Lock creates it and sends it to the back, and Unlock
	/// detaches it.
	/// </summary>
	private static Button filterButton = null;
	private static void Lock()
	{
		filterButton = new Button("FilterButton");
		filterButton.SetAllAnchors(true);
		filterButton.SetStyle(GUIStyle.none);
		GUIManager.SharedInstance.SendToBack(filterButton);
	}

	private static void Unlock()
	{
		filterButton.Detach();
		filterButton = null;
	}
	
	/// <summary>
	/// Unhooks the button handlers and clears the callback so no more page events fire, then
	/// detaches the arrow, which lives outside mainContainer, and the whole tree.
	/// </summary>
	private void Destroy()
	{
		storyDialog.SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
		if (this.highlightArrow != null)
		{
			this.highlightArrow.Detach();
		}
		this.highlightArrow = null;
		actionButton.OnTouchBegan -= OnActionButtonTouchBegan;
		actionButton.OnTouchEnded -= OnActionButtonTouchEnded;
		this.OnPageChanged = null;
		mainContainer.Detach();
		mainContainer = null;

		Unlock();
	}
	
// BEGGIN Static functions to manage the story dialog in code

	public static void Show(int messageId, params string[] parameters)
	{
		Show(messageId, 0f, null, parameters);
	}
	
	public static void Show(int messageId, float delay, params string[] parameters)
	{
		Show(messageId, delay, null, parameters);
	}
	
	public static void Show(int messageId, PageChanged onPageChanged, params string[] parameters)
	{
		Show(messageId, 0f, onPageChanged, parameters);
	}
	
	/// <summary>
	/// Loads the message from the resource Story/StoryMessage{messageId}; a delay of 0 still goes
	/// through the timer.
	/// </summary>
	public static void Show(int messageId, float delay, PageChanged onPageChanged, params string[] parameters)
	{
		Show(GetMessage(messageId), delay, onPageChanged, parameters);
	}

	/// <summary>
	/// Parses the JSON string directly and shows it with no delay.
	/// </summary>
	public static void Show(string message, PageChanged onPageChanged, params string[] parameters)
	{
		Show(JsonReader.Deserialize<Message>(message), 0f, onPageChanged, parameters);
	}
	
	private static void Show(Message message, float delay, PageChanged onPageChanged, params string[] parameters)
	{
		// A null message or one with no pages shows nothing and leaves any current dialog open.
		if (message == null || message.pages.Length == 0)
		{
			return;
		}
		
		// Only one dialog exists at a time; the old one is torn down without its callback
		// receiving -1.
		if (currentDialog != null)
		{
			Close();
		}
		
		currentDialog = new StoryDialog(message, onPageChanged, parameters);
		
		Timer t = new Timer(OnTimeout, delay);
		// Recorded so that OnTimeout can ignore a timer belonging to a dialog that has since been
		// replaced.
		currentTimer = t;
		t.Schedule();
	}
	
		// Close currentDialog on screen without executing any callback
	public static void Close()
	{
		if (currentDialog == null)
		{
			return;
		}

		currentDialog.Destroy();
		currentDialog = null;
	}

	/// <summary>
	/// For messageId 3, the path is "Story/StoryMessage3", loaded as a TextAsset and deserialized
	/// as a Message.
	/// </summary>
	private static StoryDialog.Message GetMessage(int messageId)
	{
		string messageStr = GetMessagePath(messageId);
		if (string.IsNullOrEmpty(messageStr))
		{
			return null;
		}
		
		TextAsset messageAsset = Resources.Load(messageStr, typeof(TextAsset)) as TextAsset;
		return JsonReader.Deserialize<Message>(messageAsset.text);
	}
	
	private static string GetMessagePath(int messageId)
	{
		return string.Format("Story/StoryMessage{0}", messageId);
	}
	
	/// <summary>
	/// Looks the name up in each root container in turn, skips roots that are not containers, and
	/// returns the first match or null.
	/// </summary>
	private static Widget GetHighlightWidget(string highlight)
	{
		foreach (Widget root in GUIManager.SharedInstance.Roots)
		{
			Container containerRoot = root as Container;
			if (containerRoot == null)
			{
				continue;
			}
			
			Widget child = containerRoot.Get(highlight);
			if (child != null)
			{
				return child;
			}
		}

		return null;
	}
	
	/// <summary>
	/// Fades the character in on the first call only, removes any previous arrow, and adds a new
	/// arrow only if the current page names a widget that can be found.
	/// </summary>
	private void Highlight()
	{
		if (rusherGirl.GetVisibility().Equals(Visibility.INVISIBLE))
		{
			rusherGirl.SetWidgetAnimation(new FadeInAnimation(0.5f), null);
		}
		
		if (highlightArrow != null)
		{
			highlightArrow.Detach();
			highlightArrow = null;
		}
		
		Widget highlightObject = GetHighlightWidget(message.pages[currentPage].highlight);
		if (highlightObject != null)
		{
			Rect absoluteRect = highlightObject.GetAbsoluteRect();
			// A widget whose top is in the upper half of the screen gets an up arrow below it,
			// overlapping by 16 pixels; for example, with y=100 and height 80, the arrow's top is
			// at 164. Otherwise a down arrow sits above the widget.
			bool smallWidget = absoluteRect.y < GUIManager.GetScreenHeight() * 0.5f;
			
			highlightArrow = new Image("HighlightArrow", "GuiFinal/MainMenu/Arrow" + (smallWidget ? "Up" : "Down"));
			highlightArrow.SetStretchMode(Widget.StretchMode.BOTH);
			highlightArrow.SetSize(64f, 128f);
			float halfWidth = highlightArrow.GetWidthInPixels() * 0.5f;
			// Absolute measures let the screen-pixel rect from GetAbsoluteRect be used directly as
			// offsets.
			highlightArrow.GetOffsets().SetAllMeasuresAbsolute(true);
			highlightArrow.SetLeftOffset(absoluteRect.x + absoluteRect.width * 0.5f - halfWidth);
			highlightArrow.SetTopOffset(absoluteRect.y + (smallWidget ? (absoluteRect.height - 16f) : (16f - highlightArrow.GetHeightInPixels())));
		}
	}
	
	private static void OnTimeout(Timer timer)
	{
		// A stale timer, or one firing after Close, does nothing.
		if (currentDialog == null || timer != currentTimer)
		{
			return;
		}
		currentDialog.storyDialog.SetWidgetAnimation(new FadeInAnimation(0.5f), null);
	
		currentDialog.Highlight();
		// The container is raised first and the arrow second, so the arrow ends up above the
		// dialog.
		GUIManager.SharedInstance.BringToFront(currentDialog.mainContainer);
		GUIManager.SharedInstance.BringToFront(currentDialog.highlightArrow);
	}
	
	private static StoryDialog currentDialog = null;
	private static Timer currentTimer = null;
	
	private void ResizeStoryDialog()
	{
		storyDialog.SetHeight(messageLabel.GetHeight().Value + 112f);
	}
	
	/// <summary>
	/// Gives press feedback with a sound and the pressed style; the normal style comes back in
	/// TouchEnded when the page advances.
	/// </summary>
	private void OnActionButtonTouchBegan(TouchBeganEvent source)
	{
		AudioManager.Instance.PlayPauseMenuButton();
		actionButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButtonPress"));
	}
	
	private void SetPageText()
	{
		if (parameters == null)
		{
			messageLabel.SetText(message.pages[currentPage].message);
		}
		else
		{
			// With parameters {"5"} and a localized text of "Win {0} races", the label shows "Win
			// 5 races".
			messageLabel.SetText(string.Format(Localize.Instance.LocalizeKey(message.pages[currentPage].message), parameters));
		}
	}
	
	private void OnActionButtonTouchEnded(TouchEndedEvent source)
	{
		int nextPage = currentPage + 1;
		// With 3 pages: a press on page 0 moves to 1, a press on page 1 moves to 2 and shows Ok,
		// and a press on page 2 gives nextPage 3, which fails this test and closes.
		if (nextPage <= message.pages.Length - 1)
		{
			currentPage = nextPage;
			
			rusherGirl.SetImage("GuiFinal/RusherGirl/" + message.pages[nextPage].girlpose);
			SetPageText();
			actionButton.SetText(nextPage + 1 == message.pages.Length ? "@{Strings.Ok}" : "@{Strings.Next}");
			
			Highlight();
			if (highlightArrow != null)
			{
				GUIManager.SharedInstance.BringToFront(highlightArrow);
			}
			
			// The new index is reported after the text and arrow have been updated and before the
			// dialog is resized.
			if (OnPageChanged != null)
			{
				OnPageChanged(currentPage);
			}
			ResizeStoryDialog();
			actionButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButton"));
		}
		else
		{
			// -1 is sent before Close, because Destroy clears the callback.
			if (OnPageChanged != null)
			{
				OnPageChanged(-1);
			}
		
			Close();
		}
	}
}
