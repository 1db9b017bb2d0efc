/*
 * Keeps at most one modal box, built on demand by every Show overload through Build, which first
 * closes the previous box. EnableTitleBar, EnableWidthAdaptable and SetDelay only configure the
 * next Build, which resets them afterwards. The box is created invisible over a full-screen
 * container, and a timer makes it visible and brings it to the front after the delay. Each button
 * closes the box before running its callback, and Close also stops a pending timer.
 */
using UnityEngine;
using RenreTo.GUI;
using RenreTo.Concurrency;

// Modal message box: a title bar (when enabled), a message and up to two buttons over a dark filter.
public static class Messagebox {

    public delegate void ButtonOkClicked();
    public delegate void ButtonAcceptClicked();
    public delegate void ButtonCancelClicked();

    /// <summary>
    /// One-shot options: Build reads them and then resets titleBar and widthAdaptable to false and
    /// delay to 0, so they must be set right before each Show.
    /// </summary>
    private static bool titleBar = false;
    private static bool widthAdaptable = false;
    private static float delay = 0.0f;

    private static Group mainContainer = null;
    private static Group dialog = null;
    private static Timer showTimer = null;

    public static void EnableTitleBar(bool enable) {
        titleBar = enable;
    }

    public static void EnableWidthAdaptable(bool enable) {
        widthAdaptable = enable;
    }

    public static void SetDelay(float seconds) {
        delay = seconds;
    }

    /// <summary>
    /// Builds a box with no button, so it goes away only when code calls Close or shows another
    /// box.
    /// </summary>
    public static void Show(string title, string message) {
        Build(title, message, null, null, null, null);
    }

    public static void Show(string title, string message, string okText) {
        Show(title, message, okText, null);
    }

    public static void Show(string title, string message, string okText, ButtonOkClicked onOk) {
        // The OK button uses the accept slot with no cancel button, so it is centred; a null onOk
        // is allowed.
        Build(title, message, okText, null, delegate { if (onOk != null) onOk(); }, null);
    }

    /// <summary>
    /// Passes no title, so no title bar is drawn even after EnableTitleBar(true).
    /// </summary>
    public static void Show(string question, string acceptText, string cancelText, ButtonAcceptClicked onAccept, ButtonCancelClicked onCancel) {
        Build(null, question, acceptText, cancelText, onAccept, onCancel);
    }

    public static void Show(string title, string message, string acceptText, string cancelText, ButtonAcceptClicked onAccept, ButtonCancelClicked onCancel = null) {
        Build(title, message, acceptText, cancelText, onAccept, onCancel);
    }

    public static void Close() {
        if (showTimer != null)
            showTimer.Stop();
        showTimer = null;
        if (mainContainer == null)
            return;
        mainContainer.Detach();
        mainContainer.Destroy();
        mainContainer = null;
        dialog = null;
    }

    private static void Build(string title, string message, string acceptText, string cancelText, ButtonAcceptClicked onAccept, ButtonCancelClicked onCancel) {
        // Closing first keeps only one box alive and stops the previous box's pending show timer.
        Close();

        mainContainer = new Group("MessageboxContainer");
        mainContainer.SetAllAnchors(true);
        mainContainer.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
        mainContainer.OnTouchBegan += delegate {};
        mainContainer.OnTouchEnded += delegate {};

        float width = 600.0f;
        Label messageLabel = new Label("Message", message);
        messageLabel.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:StoryDialogMessage"));
        if (widthAdaptable) // no narrower than its buttons: two take 440 px in the middle
            width = Mathf.Clamp(messageLabel.GetPreferredSize().x + 80.0f, cancelText == null ? 300.0f : 480.0f, 900.0f);

        float top = 0.0f;
        dialog = new Group("Messagebox");
        dialog.SetAllAnchors(true);
        dialog.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black75"));
        if (titleBar && title != null) {
            Label titleLabel = new Label("Title", title);
            titleLabel.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));
            titleLabel.SetAnchors(new Widget.Anchors(true, true, false, true));
            titleLabel.SetHeight(60.0f);
            dialog.Add(titleLabel);
            top = 60.0f;
        }
        messageLabel.SetAnchors(new Widget.Anchors(true, true, false, true));
        messageLabel.SetTopOffset(top + 20.0f);
        messageLabel.SetHeight(120.0f);
        dialog.Add(messageLabel);

        if (acceptText != null)
            dialog.Add(NewButton("AcceptButton", acceptText, cancelText == null ? (width - 200.0f) / 2 : width / 2 - 220.0f, delegate {
                // Close runs before the callback so a callback that shows another box keeps it
                // instead of having it destroyed.
                Close();
                if (onAccept != null) onAccept();
            }));
        if (cancelText != null)
            dialog.Add(NewButton("CancelButton", cancelText, width / 2 + 20.0f, delegate {
                Close();
                if (onCancel != null) onCancel();
            }));

        dialog.SetWidth(width);
        // 20 px margin, 120 px message and the 60 px buttons 20 px from the bottom fit in 240 px,
        // plus 60 when a title bar is drawn.
        dialog.SetHeight(top + 240.0f);
        mainContainer.Add(dialog);
        mainContainer.SetVisibility(Visibility.Invisible);

        titleBar = false;
        widthAdaptable = false;
        // The delay is used once for this timer and then reset, so later boxes show without a
        // delay unless SetDelay is called again.
        showTimer = new Timer(OnShow, delay);
        delay = 0.0f;
        showTimer.Schedule();
    }

    private static Button NewButton(string name, string text, float left, ClickHandler onClick) {
        Button button = new Button(name, text);
        button.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButton"));
        button.SetAnchors(new Widget.Anchors(false, true, true, false));
        button.SetLeftOffset(left);
        button.SetBottomOffset(20.0f);
        button.SetWidth(200.0f);
        button.SetHeight(60.0f);
        button.OnClick += onClick;
        return button;
    }

    private static void OnShow(Timer timer) {
        // Cleared first so a later Close does not stop a timer that has already fired; if the box
        // was closed meanwhile, nothing is shown.
        showTimer = null;
        if (mainContainer == null)
            return;
        mainContainer.SetVisibility(Visibility.Visible);
        GUIManager.SharedInstance.BringToFront(mainContainer);
    }
}
