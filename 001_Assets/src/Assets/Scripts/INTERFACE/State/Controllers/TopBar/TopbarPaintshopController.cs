/*
 * Drives the top bar while the paint shop is shown. Bind hooks the back, help and screenshot
 * buttons, fills the money, XP and vehicle-name labels, subscribes to skin and vinyl purchase
 * events and may open a story dialog. Unbind undoes the hooks and subscriptions through the
 * tbContext that Bind stored. Back first closes the vinyl list, then may prompt to save the skin,
 * and otherwise leaves the state.
 */
using RenreTo.GUI;
using GUIWidget = RenreTo.GUI.Widget;

public class TopbarPaintshopController : IStateController
{
    private TopbarContext tbContext;
    /// <summary>
    /// Only Bind sets this, when it shows the story dialog; while true, accepting the save-skin
    /// prompt sets achievement 2 to 100.
    /// </summary>
    private bool canAchieveGoodBoy = false;

    // Cached values
    private float money = -1;
    /// <summary>
    /// Both start at -1 so the first UpdateMoney writes plain text; afterwards they hold the last
    /// values shown and become the start of each count-down.
    /// </summary>
    private float xp = -1;

    /// <summary>
    /// GUI relative height over screen height in pixels, turning pixel widths into offsets; a
    /// relative height of 768 on a 1536-pixel screen gives 0.5.
    /// </summary>
    static float REVERSE_SCALE_FACTOR_Y = (float)RenreTo.GUI.GUIManager.RelativeHeight / 
        (float)RenreTo.GUI.GUIManager.GetScreenHeight();

    public void Bind(StateContext context)
    {
        if (context == null) return;

        tbContext = context as TopbarContext;
        if (tbContext == null) return;

        // Bind screen buttons
        tbContext.GetBackButton().OnClick += OnBackButtonClicked;
        tbContext.GetHelpButton().OnClick += OnHelpButtonClicked;
        tbContext.GetScreenshotPublisherButton().OnClick += OnScreenshotPublisherButtonClicked;

        // Update money
        UpdateMoney();
        ResizeMoneyAndXpLabels();

        // Update Vehicle Name
        tbContext.GetVehicleNameLabel().SetText(new SystemInfoDAO().GetPlayer().Vehicle.Name.ToUpper());
        
        // Subscribe to events
        EventBus.Instance.Subscribe<SkinItemBuyedEvent>(this);
        EventBus.Instance.Subscribe<VinylItemBuyedEvent>(this);

        // Show Buddy Story
        var storyDAO = new StoryDAO();
        // Offered only while story 14 is not stored; the callback stores it when given a negative
        // page index, so until then the dialog reappears on each Bind.
        if (storyDAO.GetStory(14) == null)
        {
            canAchieveGoodBoy = true;

            NewStoryDialog.Show(14,
            0.5f,
            (pageindex) =>
            {
                if (pageindex < 0)
                {
                    var story = new Story(14);
                    storyDAO.Persist(story);
                }
            });
        }
    }

    public void OnChangeStateCancelled()
    {
    }

    public bool CanChangeToState()
    {
        return true;
    }

    public void Unbind(StateContext context)
    {
        if (context == null) return;

        // Unbind screen buttons
        tbContext.GetBackButton().OnClick -= OnBackButtonClicked;
        tbContext.GetHelpButton().OnClick -= OnHelpButtonClicked;
        tbContext.GetScreenshotPublisherButton().OnClick -= OnScreenshotPublisherButtonClicked;

        // Unsubscribe to events
        EventBus.Instance.Unsubscribe<SkinItemBuyedEvent>(this);
        EventBus.Instance.Unsubscribe<VinylItemBuyedEvent>(this);
    }

    private void UpdateMoney()
    {
        // Get money labels
        var moneyLabel = tbContext.GetMoneyLabel();
        var xpLabel = tbContext.GetXPLabel();


        if (moneyLabel != null && xpLabel != null)
        {
            // Get player
            SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
            Player player = systemInfoDAO.GetPlayer();

            if (player != null)
            {
                // Animates only when a cached value is above 0. For example, cached money 500 and
                // a player now at 300 counts from 500 down to 300, and ResizeMoneyAndXpLabels goes
                // to that animation so the layout can follow the changing width.
                if (money > 0 || xp > 0)
                {
                    // Set animation (count down)
                    moneyLabel.SetWidgetAnimation(
                            new CountDownAnimation((int)money, (int)player.Money, string.Empty, string.Empty, 2f, 0f, ResizeMoneyAndXpLabels),
                            null);
                        
                    xpLabel.SetWidgetAnimation(
                            new CountDownAnimation((int)xp, player.Xp), null);
                }
                else
                {
                    // Set text
                    moneyLabel.SetText(string.Empty + player.Money);
                    xpLabel.SetText(string.Empty + player.Xp);
                }

                // Cache values
                money = player.Money;
                xp = player.Xp;
            }
        }
    }

    private void ResizeMoneyAndXpLabels()
    {
        // Places XP 10 past the money label's right edge and the plus label 7 past XP's, scaling
        // each sum; with money width 200, left offset 40 and factor 0.5, XP's offset is
        // (200+40+10)*0.5 = 125.
        tbContext.GetXPLabel().SetLeftOffset((tbContext.GetMoneyLabel().GetWidthInPixels() + tbContext.GetMoneyLabel().GetLeftOffset() + 10) * REVERSE_SCALE_FACTOR_Y);
        tbContext.GetXPLabel().SetAnchors(new GUIWidget.Anchors(true, true, true, false));

        // XP unit position
        tbContext.GetXPUnitLabel().SetLeftOffset(tbContext.GetXPLabel().GetLeftOffset() * REVERSE_SCALE_FACTOR_Y);
        tbContext.GetXPUnitLabel().SetAnchors(new GUIWidget.Anchors(true, true, true, false));

        // Plus position
        tbContext.GetPlusLabel().SetLeftOffset((tbContext.GetXPLabel().GetWidthInPixels() + tbContext.GetXPLabel().GetLeftOffset() + 7) * REVERSE_SCALE_FACTOR_Y);
        tbContext.GetPlusLabel().SetTopOffset(4);
        
        tbContext.GetPlusLabel().SetAnchors(new GUIWidget.Anchors(true, true, true, false));
    }

    private void OnBackButtonClicked(GUIWidget source)
    {
        // Play back sound
        AudioManager.Instance.PlayBackButton();

        // If is visible, hide the vinyl list
        if (VinylsPanel.Instance.IsVisible)
        {
            // With the vinyl list open, back only swaps it for the layers panel; leaving takes a
            // further press.
            VinylsPanel.Instance.Hide(0);
            LayersPanel.Instance.Show();
        }
        // Check if can save skin
        else if (LayersPanel.Instance.SaveSkin())
        {
            // Cancel just goes back; accept updates achievements and dispatches SkinSavedEvent but
            // does not call GoBack itself.
            Messagebox.EnableTitleBar(true);
            Messagebox.Show(
                "@{Paintshop.SaveSkin.Title}",
                "@{Paintshop.SaveSkin.Message01}",
                Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(),
                Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(),
                OnMessageBoxSaveSkinAcceptClicked,
                OnMessageBoxSaveSkinCancelClicked);
        }
        else
        {
            // Back to previous state
            tbContext.GoBack();
        }
    }

    private void OnHelpButtonClicked(GUIWidget source)
    {
        Help.Show(tbContext.GetCurrentStateName());
    }

    private void OnScreenshotPublisherButtonClicked(GUIWidget source)
    {
        EventBus.Instance.Dispacth(this, new ScreenshotEvent());
    }

    private void OnMessageBoxSaveSkinAcceptClicked()
    {
        if (canAchieveGoodBoy)
        {
            AchievementManager.Instance.SetProgress(2, 100);
            AchievementManager.Instance.SetProgress(24, AchievementManager.Instance.GetProgress(24) + 3.44);
        }

        VehicleDAO vehicleDAO = new VehicleDAO();
        if (vehicleDAO.FirstSkin())
        {
            AchievementManager.Instance.SetProgress(3, 100);
            AchievementManager.Instance.SetProgress(24, AchievementManager.Instance.GetProgress(24) + 3.44);
        }

        var alreadyAchieved = AchievementManager.Instance.IsAchieved(4);
        if (!alreadyAchieved)
        {
            // Adds 10 per accepted save until achievement 4 is achieved; the save that crosses
            // over also adds 3.45 to achievement 24, which can gain 3.44 from each branch above in
            // the same accept.
            AchievementManager.Instance.SetProgress(4, AchievementManager.Instance.GetProgress(4) + 10);
            if (!alreadyAchieved && AchievementManager.Instance.IsAchieved(4))
            {
                AchievementManager.Instance.SetProgress(24, AchievementManager.Instance.GetProgress(24) + 3.45);
            }
        }

        // Notify skin saved to dispatcher
        EventBus.Instance.Dispacth(this, new SkinSavedEvent());
    }

    private void OnMessageBoxSaveSkinCancelClicked()
    {
        tbContext.GoBack();
    }

    /// <summary>
    /// Each purchase refreshes the money and XP labels, animating from the cached values toward the
    /// new totals.
    /// </summary>
    private void OnSkinItemBuyedEvent(object source, SkinItemBuyedEvent e)
    {
        // Update money
        UpdateMoney();
    }

    private void OnVinylItemBuyedEvent(object source, VinylItemBuyedEvent e)
    {
        // Update money
        UpdateMoney();
    }
}
