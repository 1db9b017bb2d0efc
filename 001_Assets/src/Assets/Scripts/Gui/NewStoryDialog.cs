/*
 * Shows a paged story message as a dimmed overlay with a pose image, wrapped text and one action
 * button. Its content comes from a JSON text resource chosen by number, or from a JSON string. The
 * dialog is built hidden and fades in when a Timer fires after an optional delay. Static fields
 * hold one open dialog and the latest timer, so showing a new message closes the old one, and a
 * timeout from an older timer is ignored. The button steps through pages, reporting each page
 * index to an optional callback, and on the last page it reports -1 and closes the dialog.
 */
using System;
using UnityEngine;
using RenreTo.Gestures;
using RenreTo.GUI;
using RenreTo.Concurrency;
using JsonFx.Json;

public class NewStoryDialog {

    /// <summary>
    /// Filled by JsonReader; girlpose is appended to "GuiFinal/RusherGirl/" to name the image, and
    /// message is shown as is or used as a localization key.
    /// </summary>
    [Serializable]
    private class Page {
        public string girlpose = null;
        public string message = null;
    }

    [Serializable]
    private class Message {
        public string title = null;
        public Page[] pages = null;
    }

    public delegate void PageChanged(int page);
    /// <summary>
    /// Called with 0 when the UI is built, with the new index on each advance, and with -1 just
    /// before closing; Destroy clears it.
    /// </summary>
    private PageChanged OnPageChanged = null;

    private Message message;
    private RenreTo.GUI.Group mainContainer;
    private RenreTo.GUI.Group newStoryDialog;
    private RenreTo.GUI.Group topBar;
    private RenreTo.GUI.Group bottomBar;
    private RenreTo.GUI.Image rusherGirl;
    private RenreTo.GUI.Label messageLabel;
    private RenreTo.GUI.Label actionButton;

    private int currentPage;
    private int rusherGirlPose;
    /// <summary>
    /// When not null, each page message is localized and then formatted with these values. Calling
    /// Show(7) with no extra arguments passes an empty array, not null, so that path is taken.
    /// </summary>
    private string[] parameters;
    
    private NewStoryDialog(Message message, PageChanged onPageChanged, params string[] parameters) {
        this.message = message;
        this.parameters = parameters;
        rusherGirlPose = 0;
        currentPage = 0;
        OnPageChanged = onPageChanged;
        BuildUi(parameters);
    }

    /// <summary>
    /// Converts relative GUI units to pixels. For example, a screen height twice the relative
    /// height gives 2.0, so 20 units of padding become 40 pixels. Both values are computed once,
    /// when the class is first used.
    /// </summary>
    private static float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;
    private static float REVERSE_SCALE_FACTOR_Y = (float)GUIManager.RelativeHeight / (float)GUIManager.GetScreenHeight();

    private void BuildUi(params string[] parameters) {
        mainContainer = new Group("NewStoryDialogContainer");
        mainContainer.SetAllAnchors(true);
        mainContainer.SetStretchMode(Widget.StretchMode.ALL);
        mainContainer.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
        mainContainer.OnTouchBegan += delegate {};
        mainContainer.OnTouchEnded += delegate {};

        newStoryDialog = new Group("NewStoryDialog");
        newStoryDialog.SetHeight(768.0f);
        newStoryDialog.SetBottomOffset(60.0f);
        newStoryDialog.SetAnchors(new Widget.Anchors(false, true, true, true));
        newStoryDialog.SetStretchMode(Widget.StretchMode.ALL);
        // Stays hidden until OnTimeout fades it in, so a delayed Show builds everything up front.
        newStoryDialog.SetVisibility(Visibility.INVISIBLE);

        topBar = new Group("TopBar");
        topBar.SetHeight(4.0f);
        topBar.SetAnchors(new Widget.Anchors(true, true, false, true));
        topBar.SetStretchMode(Widget.StretchMode.ALL);
        topBar.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));
        messageLabel = new Label("MessageLabel");
        // Text must be set before ResizeNewStoryDialog reads the label's wrapped height.
        SetPageText();
        messageLabel.SetAnchors(new Widget.Anchors(true, true, false, true));
        messageLabel.SetStretchMode(Widget.StretchMode.ALL);
        messageLabel.SetWrapContentHeight(true);
        messageLabel.SetTopOffset(4.0f);
        messageLabel.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:NewStoryDialogMessage"));
        // Padding is scaled and rounded up. For example, 20 at a factor of 1.5 gives 30 pixels.
        messageLabel.GetStyle().padding.top = Mathf.CeilToInt(20.0f * SCALE_FACTOR_Y);
        messageLabel.GetStyle().padding.right = Mathf.CeilToInt(20.0f * SCALE_FACTOR_Y);
        messageLabel.GetStyle().padding.left = Mathf.CeilToInt(303.0f * SCALE_FACTOR_Y);
        messageLabel.GetStyle().padding.bottom = Mathf.CeilToInt(20.0f * SCALE_FACTOR_Y);
        // Phones get a font size scaled from 50 units; tablets keep the size from the style.
        if (!MobileUtils.IsTablet())
            messageLabel.GetStyle().fontSize = Mathf.CeilToInt(50.0f * SCALE_FACTOR_Y);
        bottomBar = new Group("BottomBar");
        bottomBar.SetHeight(4.0f);
        bottomBar.SetAnchors(new Widget.Anchors(false, true, true, true));
        bottomBar.SetStretchMode(Widget.StretchMode.ALL);
        bottomBar.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));
        newStoryDialog.Add(topBar);
        newStoryDialog.Add(messageLabel);
        newStoryDialog.Add(bottomBar);

        // The dialog height follows the label's content height plus the two 4-unit bars.
        ResizeNewStoryDialog();

        string next = Localize.Instance.LocalizeKey("@{Strings.Next}");
        string ok = Localize.Instance.LocalizeKey("@{Strings.Ok}");
        // A one-page message shows Ok at once; longer ones start with Next.
        actionButton = new Label("ActionButton", message.pages.Length > 1 ? next : ok);
        actionButton.SetHeight(60.0f);
        actionButton.SetWidth(128.0f);
        actionButton.SetBottomOffset(30.0f);
        actionButton.SetRightOffset(40.0f);
        actionButton.SetStretchMode(Widget.StretchMode.ALL);
        actionButton.SetAnchors(new Widget.Anchors(false, false, true, true));
        actionButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButton"));
        actionButton.SetVisibility(Visibility.INVISIBLE);
        actionButton.OnTouchBegan += OnActionButtonTouchBegan;
        actionButton.OnTouchEnded += OnActionButtonTouchEnded;

        rusherGirl = new Image("RusherGirl", "GuiFinal/RusherGirl/" + message.pages[currentPage].girlpose);
        rusherGirl.SetAnchors(new Widget.Anchors(false, true, true, false));
        rusherGirl.SetStretchMode(Widget.StretchMode.ALL);
        rusherGirl.SetScaleMode(ScaleMode.StretchToFill);
        rusherGirl.SetVisibility(Visibility.INVISIBLE);
        rusherGirl.SetWidth(256.0f);
        rusherGirl.SetHeight(512.0f);

        mainContainer.Add(newStoryDialog);
        mainContainer.Add(actionButton);
        mainContainer.Add(rusherGirl);

        // The first page is reported during construction, before the dialog becomes visible.
        if (OnPageChanged != null)
            OnPageChanged(currentPage);

        Lock();
    }

    private static Button filterButton = null;

    /// <summary>
    /// Creates a full-screen button with no style and sends it to the back of the GUI. Only one is
    /// kept: a second call replaces the reference.
    /// </summary>
    private static void Lock() {
        filterButton = new Button("FilterButton");
        filterButton.SetAllAnchors(true);
        filterButton.SetStyle(GUIStyle.none);
        GUIManager.SharedInstance.SendToBack(filterButton);
    }

    private static void Unlock() {
        filterButton.Detach();
        filterButton = null;
    }

    /// <summary>
    /// Unhooking the handlers and the callback stops touches or page changes from reaching this
    /// closed instance. The overlay is then detached and the filter button removed.
    /// </summary>
    private void Destroy() {
        newStoryDialog.SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
        actionButton.OnTouchBegan -= OnActionButtonTouchBegan;
        actionButton.OnTouchEnded -= OnActionButtonTouchEnded;
        OnPageChanged = null;
        mainContainer.Detach();
        mainContainer = null;
        Unlock();
    }

    /// <summary>
    /// At most one dialog is open. currentTimer is the only timer whose timeout may reveal it.
    /// </summary>
    private static NewStoryDialog currentDialog = null;
    private static Timer currentTimer = null;

    public static void Show(int messageId, params string[] parameters) {
        Show(messageId, 0.0f, null, parameters);
    }

    public static void Show(int messageId, float delay, params string[] parameters) {
        Show(messageId, delay, null, parameters);
    }

    public static void Show(int messageId, PageChanged onPageChanged, params string[] parameters) {
        Show(messageId, 0.0f, onPageChanged, parameters);
    }

    public static void Show(int messageId, float delay, PageChanged onPageChanged, params string[] parameters) {
        Show(GetMessage(messageId), delay, onPageChanged, parameters);
    }

    /// <summary>
    /// Parses the given JSON directly and shows it with no delay.
    /// </summary>
    public static void Show(string message, PageChanged onPageChanged, params string[] parameters) {
        Show(JsonReader.Deserialize<Message>(message), 0.0f, onPageChanged, parameters);
    }

    /// <summary>
    /// A null message or one with no pages is ignored. Any open dialog is closed first. Replacing
    /// currentTimer makes timers still pending from earlier calls do nothing when they fire.
    /// </summary>
    private static void Show(Message message, float delay, PageChanged onPageChanged, params string[] parameters) {
        if (message == null || message.pages.Length == 0)
            return;
        if (currentDialog != null)
            Close();
        currentDialog = new NewStoryDialog(message, onPageChanged, parameters);
        Timer timer = new Timer(OnTimeout, delay);
        currentTimer = timer;
        timer.Schedule();
    }

    /// <summary>
    /// Does nothing when no dialog is open.
    /// </summary>
    public static void Close() {
        if (currentDialog == null)
            return;
        currentDialog.Destroy();
        currentDialog = null;
    }

    /// <summary>
    /// The resource is a TextAsset holding JSON. For example, id 12 loads "Story/StoryMessage12".
    /// </summary>
    private static Message GetMessage(int messageId) {
        string path = GetMessagePath(messageId);
        if (string.IsNullOrEmpty(path))
            return null;
        TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        return JsonReader.Deserialize<Message>(asset.text);
    }

    private static string GetMessagePath(int messageId) {
        return string.Format("Story/StoryMessage{0}", messageId);
    }

    /// <summary>
    /// A timeout from an older Show, or one that fires after Close, does nothing.
    /// </summary>
    private static void OnTimeout(Timer timer) {
        if (currentDialog == null || timer != currentTimer)
            return;
        currentDialog.newStoryDialog.SetWidgetAnimation(new FadeInAnimation(0.5f), null);
        currentDialog.actionButton.SetWidgetAnimation(new FadeInAnimation(0.5f), null);
        currentDialog.rusherGirl.SetWidgetAnimation(new FadeInAnimation(0.5f), null);
        // Raising the container puts the overlay above widgets added while it waited.
        GUIManager.SharedInstance.BringToFront(currentDialog.mainContainer);
    }

    private void ResizeNewStoryDialog() {
        newStoryDialog.SetHeight(messageLabel.GetHeight().Value + 8.0f);
    }

    /// <summary>
    /// Plays the click sound and shows the pressed style. The normal style is restored only when
    /// the dialog advances to another page.
    /// </summary>
    private void OnActionButtonTouchBegan(TouchBeganEvent source) {
        AudioManager.Instance.PlayPauseMenuButton();
        actionButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButtonPress"));
    }

    private void SetPageText() {
        if (parameters == null)
            messageLabel.SetText(message.pages[currentPage].message);
        else
            messageLabel.SetText(string.Format(Localize.Instance.LocalizeKey(message.pages[currentPage].message), parameters));
    }

    /// <summary>
    /// With 3 pages, a touch on page 1 gives newPage 2, which is at most 2, so the dialog advances
    /// and the button shows Ok because 2 + 1 equals 3. The next touch gives 3, which is past the
    /// last page, so the callback gets -1 and the dialog closes.
    /// </summary>
    private void OnActionButtonTouchEnded(TouchEndedEvent source) {
        int newPage = currentPage + 1;
        if (newPage <= message.pages.Length - 1) {
            currentPage = newPage;
            rusherGirl.Destroy();
            rusherGirl.SetImage("GuiFinal/RusherGirl/" + message.pages[newPage].girlpose);
            SetPageText();
            // The button caption is picked from the new page's position: Ok on the last page, Next
            // otherwise.
            actionButton.SetText(newPage + 1 == message.pages.Length ? "@{Strings.Ok}" : "@{Strings.Next}");
            if (OnPageChanged != null)
                OnPageChanged(currentPage);
            // Resized after the new text is set, so the height matches the new page.
            ResizeNewStoryDialog();
            actionButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButton"));
        } else {
            if (OnPageChanged != null)
                OnPageChanged(-1);
            Close();
        }
    }

}
