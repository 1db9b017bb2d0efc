/*
 * Shows a slide-in store panel that offers, for each improvement category of the current vehicle,
 * the next item the player does not yet own. LoadImprovements groups the vehicle's items by
 * category and counts owned ones; that count is the index of the item on offer. LoadValues then
 * fills each category group from that index. Touching a group or its buy button highlights it and
 * sends cart events, and a buy sets the two caches to null and reloads them so every index moves
 * on. Show reloads only when both caches are null, which happens after construction, after a
 * vehicle is selected and after a purchase.
 */
using System;
using System.Collections.Generic;
using RenreTo.Gestures;
using RenreTo.GUI;
using UnityEngine;

public class ImprovementsPanel{
    /// <summary>
    /// Worked out once, when the class is first used, as screen height over
    /// GUIManager.RelativeHeight; for example 1080 / 720 gives 1.5, and every pixel constant below
    /// is multiplied by it.
    /// </summary>
    private static float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;

    public static ImprovementsPanel instance = null;
    public static ImprovementsPanel Instance{
        get{
            if(instance == null){
                instance = new ImprovementsPanel();
            }
            return instance;
        }
    }

    private Dictionary<string, List<Item>> improvementsItems;
    private Dictionary<string, int> improvementsIndexes;

    private VehicleDAO vehicleDAO;
    private PlayerDAO playerDAO;

    private Player player;
    private Vehicle vehicle;

    private RenreTo.GUI.Container improvementsPanelContainer;
    private RenreTo.GUI.Group currentImprovementGroup;
    private RenreTo.GUI.Group nitroImprovement;
    private RenreTo.GUI.Group gearBoxImprovement;
    private RenreTo.GUI.Group suspensionImprovement;
    private RenreTo.GUI.Group wheelsImprovement;
    private RenreTo.GUI.Group engineImprovement;
    private RenreTo.GUI.Button currentBuyButton;
    private RenreTo.GUI.Button nitroBuyButton;
    private RenreTo.GUI.Button gearBoxBuyButton;
    private RenreTo.GUI.Button suspensionBuyButton;
    private RenreTo.GUI.Button wheelsBuyButton;
    private RenreTo.GUI.Button engineBuyButton;

    /// <summary>
    /// RecalculateBuyButtonFontSize has to run after BindUi, because this class never assigns the
    /// buy button fields it reads anywhere else.
    /// </summary>
    private ImprovementsPanel(){
        EventBus.Instance.Subscribe<VehicleSelectedEvent>(this);

        improvementsPanelContainer = GUIBinder.BindUi(this, "GUI/Json/Interface/ImprovementsPanel");
        RecalculateBuyButtonFontSize();

        vehicleDAO = new VehicleDAO();
        playerDAO = new PlayerDAO();

        // The player is read once here and the same object is kept; BuyItem changes its Money and
        // persists it.
        player = new SystemInfoDAO().GetPlayer();
    }

    /// <summary>
    /// Detaches and unsubscribes before destroying the container and clearing the singleton, so the
    /// next call to Instance builds a fresh panel and binds it again.
    /// </summary>
    public static void Destroy(){
        if(instance != null){
            instance.improvementsPanelContainer.Detach();
            EventBus.Instance.Unsubscribe<VehicleSelectedEvent>(instance);

            instance.improvementsItems = null;
            instance.improvementsIndexes = null;
            instance.improvementsPanelContainer.Destroy();
            instance = null;
        }
    }

    public bool IsVisible{
        get;
        set;
    }

    public bool IsShowing{
        get;
        set;
    }

    public void RecalculateBuyButtonFontSize(){
        ResizeFont(nitroBuyButton);
        ResizeFont(gearBoxBuyButton);
        ResizeFont(suspensionBuyButton);
        ResizeFont(wheelsBuyButton);
        ResizeFont(engineBuyButton);
    }

    /// <summary>
    /// IsVisible becomes true at once, while the slide animation moves the container's Right offset
    /// from where it is to 0 over 0.25 seconds.
    /// </summary>
    public void Show(){
        improvementsPanelContainer.SetVisibility(Visibility.Visible);

        // Both caches are null only before the first load, after OnVehicleSelectedEvent and during
        // BuyItem, so an open panel keeps its data between Show calls.
        if(improvementsItems == null && improvementsIndexes == null){
            LoadImprovements();
        }

        IsVisible = true;

        Widget.Offsets fromOffsets = improvementsPanelContainer.GetOffsets();
        Widget.Offsets toOffsets = new Widget.Offsets(fromOffsets);
        toOffsets.Right = new Widget.Measure(0, Widget.MeasureUnit.Value);

        improvementsPanelContainer.SetWidgetAnimation(new OffsetsAnimation(fromOffsets, toOffsets, 0.25f, delegate{
            IsShowing = false;
        }), null);
    }

    /// <summary>
    /// Slides the Right offset to minus the container width so the panel moves off screen, and only
    /// sets it Invisible when the animation ends; IsVisible is false from the start.
    /// </summary>
    public void Hide(){
        IsVisible = false;

        Widget.Offsets fromOffsets = improvementsPanelContainer.GetOffsets();
        Widget.Offsets toOffsets = new Widget.Offsets(fromOffsets);
        toOffsets.Right = new Widget.Measure(-improvementsPanelContainer.GetWidth().Value, Widget.MeasureUnit.Value);

        improvementsPanelContainer.SetWidgetAnimation(new OffsetsAnimation(fromOffsets, toOffsets, 0.25f, delegate{
            improvementsPanelContainer.SetVisibility(Visibility.Invisible);
        }), null);
    }

    /// <summary>
    /// Sets scaled padding, then shrinks the font in proportion if the text is wider than 70 scaled
    /// units. Example with scale 1.5: the cap is 105, so font 20 with a measured width of 140
    /// becomes ceil(105 * 20 / 140) = 15. Narrower text keeps its font size.
    /// </summary>
    private void ResizeFont(Button buyButton){
        float min;
        float max;

        GUIStyle style = buyButton.GetStyle();
        style.padding.left = Mathf.CeilToInt(4 * SCALE_FACTOR_Y);
        style.padding.right = Mathf.CeilToInt(7 * SCALE_FACTOR_Y);
        style.padding.top = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);

        style.CalcMinMaxWidth(new GUIContent(buyButton.GetText()), out min, out max);
        if(max > 70 * SCALE_FACTOR_Y){
            style.fontSize = Mathf.CeilToInt(70 * SCALE_FACTOR_Y * style.fontSize / max);
        }
    }

    /// <summary>
    /// Until a VehicleSelectedEvent arrives, the vehicle shown is the player's own vehicle.
    /// </summary>
    private void LoadImprovements(){
        improvementsItems = new Dictionary<string, List<Item>>();
        improvementsIndexes = new Dictionary<string, int>();

        if(vehicle == null){
            vehicle = player.Vehicle;
        }

        List< VehicleItem > vehicleItems = vehicleDAO.GetVehicleItemsByVehicle(vehicle);
        // Each category key maps to its items in DAO order, plus a count of the ones the player
        // owns. Example: 5 nitro items with 2 owned gives index 2, so item [2] is offered.
        foreach(VehicleItem item in vehicleItems){
            if(!improvementsItems.ContainsKey(item.Category.Name)){
                improvementsItems.Add(item.Category.Name, new List<Item>());
                improvementsIndexes.Add(item.Category.Name, 0);
            }

            improvementsItems[item.Category.Name].Add(item);

            if(playerDAO.IsMyOwn(player, item)){
                improvementsIndexes[item.Category.Name]++;
            }
        }

        // The string in each group's data must be a category key filled in above; a category with
        // no items here makes the dictionary lookup in LoadValues throw.
        LoadValues(nitroImprovement, nitroImprovement.GetData().ToString());
        LoadValues(gearBoxImprovement, gearBoxImprovement.GetData().ToString());
        LoadValues(suspensionImprovement, suspensionImprovement.GetData().ToString());
        LoadValues(wheelsImprovement, wheelsImprovement.GetData().ToString());
        LoadValues(engineImprovement, engineImprovement.GetData().ToString());

        // This has to follow the LoadValues calls, since it reads the buy button visibility they
        // set: when all five are hidden, every category is fully owned.
        if(!Singleton<AchievementManager>.Instance.IsAchieved(5)){
            if(nitroImprovement.Get<Button>(nitroImprovement.GetName().Replace("Improvement", string.Empty) + "BuyButton").GetVisibility().Equals(Visibility.Invisible) &&
                gearBoxImprovement.Get<Button>(gearBoxImprovement.GetName().Replace("Improvement", string.Empty) + "BuyButton").GetVisibility().Equals(Visibility.Invisible) &&
                suspensionImprovement.Get<Button>(suspensionImprovement.GetName().Replace("Improvement", string.Empty) + "BuyButton").GetVisibility().Equals(Visibility.Invisible) &&
                wheelsImprovement.Get<Button>(wheelsImprovement.GetName().Replace("Improvement", string.Empty) + "BuyButton").GetVisibility().Equals(Visibility.Invisible) &&
                engineImprovement.Get<Button>(engineImprovement.GetName().Replace("Improvement", string.Empty) + "BuyButton").GetVisibility().Equals(Visibility.Invisible)){

                Singleton<AchievementManager>.Instance.SetProgress(5, 100);
                Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
            }
        }
    }

    /// <summary>
    /// The buy button name comes from the group name with "Improvement" removed and "BuyButton"
    /// added, so a group named "NitroImprovement" would look for "NitroBuyButton".
    /// </summary>
    private void LoadValues(Group improvementGroup, string improvementeCategory){
        if(improvementsIndexes[improvementeCategory] < improvementsItems[improvementeCategory].Count){
            // Index 2 gives level icon ImprovLevel03, and the XP value is padded to two digits
            // with D2, so 5 shows as "05".
            improvementGroup.Get<Label>("Price").SetText("# " + improvementsItems[improvementeCategory][improvementsIndexes[improvementeCategory]].Price);
            improvementGroup.Get<Image>("LevelIcon").SetImage("GuiFinal/Shop/ImprovLevel0" + (improvementsIndexes[improvementeCategory] + 1));
            improvementGroup.Get<Group>("XPIcon").Get<Label>("Value").SetText(string.Format("{0:D2}", improvementsItems[improvementeCategory][improvementsIndexes[improvementeCategory]].Xp));
            improvementGroup.Get<Button>(improvementGroup.GetName().Replace("Improvement", string.Empty) + "BuyButton").SetVisibility(Visibility.Visible);

        } else{
            // When the player owns every item, the price is cleared, the last level icon is shown
            // and the buy button is hidden; the XP label keeps whatever it showed before.
            improvementGroup.Get<Label>("Price").SetText(string.Empty);
            improvementGroup.Get<Image>("LevelIcon").SetImage("GuiFinal/Shop/ImprovLevel05");
            improvementGroup.Get<Button>(improvementGroup.GetName().Replace("Improvement", string.Empty) + "BuyButton").SetVisibility(Visibility.Invisible);
        }
    }

    /// <summary>
    /// Only clears the caches; a panel that is already visible is not redrawn until the next Show.
    /// </summary>
    private void OnVehicleSelectedEvent(object source, VehicleSelectedEvent e) {
        vehicle = e.Vehicle;

        improvementsItems = null;
        improvementsIndexes = null;
    }

    /// <summary>
    /// Touching the group that is already selected does nothing, so no sound plays and no cart
    /// event is sent again.
    /// </summary>
    private void OnImprovementTouchBegan(TouchBeganEvent e){
        if(currentImprovementGroup != null && currentImprovementGroup.Equals(GUIManager.SharedInstance.ActiveWidget as Group)){
            return;
        } else{
            AudioManager.Instance.PlayMainButton();

            // The old group and its buy button get their normal styles back, and the font is
            // fitted again because the style has changed.
            if(currentImprovementGroup != null){
                currentImprovementGroup.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
                currentBuyButton = currentImprovementGroup.Get<Button>(currentImprovementGroup.GetName().Replace("Improvement", string.Empty) + "BuyButton");
                currentBuyButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BuyButton"));
                ResizeFont(currentBuyButton);
            }

            currentImprovementGroup = GUIManager.SharedInstance.ActiveWidget as Group;
            currentImprovementGroup.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));
            currentBuyButton = currentImprovementGroup.Get<Button>(currentImprovementGroup.GetName().Replace("Improvement", string.Empty) + "BuyButton");
            currentBuyButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ImprovementButtonTitle"));
            ResizeFont(currentBuyButton);

            string improvementeCategory = currentImprovementGroup.GetData().ToString();
            // With index + 1 below 5 the offered item is sent to the cart as added; otherwise the
            // cart gets a removal with no item.
            if(improvementsIndexes[improvementeCategory] + 1 < 5){
                EventBus.Instance.Dispacth(this, new ShoppingCartEvent(ShoppingCartEvent.CartAction.ItemAdded, improvementsItems[improvementeCategory][improvementsIndexes[improvementeCategory]]));
            } else{
                EventBus.Instance.Dispacth(this, new ShoppingCartEvent(ShoppingCartEvent.CartAction.ItemRemoved, null));
            }
        }
    }

    /// <summary>
    /// Does the same highlighting as a touch, but starts from the button and finds the category
    /// through the button's parent group.
    /// </summary>
    private void OnBuyButtonClicked(RenreTo.GUI.Widget source){
        AudioManager.Instance.PlayMainButton();

        if(currentBuyButton != null){
            currentBuyButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BuyButton"));
            ResizeFont(currentBuyButton);
        }

        currentBuyButton = GUIManager.SharedInstance.ActiveWidget as Button;
        currentBuyButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ImprovementButtonTitle"));
        ResizeFont(currentBuyButton);

        if(currentImprovementGroup != null){
            currentImprovementGroup.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
        }

        currentImprovementGroup = currentBuyButton.GetParent() as Group;
        currentImprovementGroup.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));

        BuyItem(currentImprovementGroup.GetData().ToString());
    }

    /// <summary>
    /// The XP check comes before the money check, so a player who is short of both sees only the XP
    /// message.
    /// </summary>
    private void BuyItem(string improvementeCategory){
        Item item = improvementsItems[improvementeCategory][improvementsIndexes[improvementeCategory]];
        if(player.Xp >= item.Xp){
            if(player.Money >= item.Price){
                // Money is taken off the in-memory player before it is persisted, along with the
                // ownership record and the applied record for the current vehicle.
                player.Money -= item.Price;

                playerDAO.Persist(player);
                playerDAO.Persist(new PlayerItem(player, item));
                playerDAO.Persist(new AppliedItem(player, item, vehicle), false);

                // Both caches are cleared and reloaded so that the index now counts the new
                // purchase; the lines after this read the new index.
                improvementsItems = null;
                improvementsIndexes = null;
                LoadImprovements();

                // Uses the index after the reload. Example: buying the item at index 1 on a
                // vehicle with Order 3 adds 10 * (2 + 3) = 50.
                Singleton<LeaderboardManager>.Instance.Increment(LeaderboardManager.Metric.EXP, 10 * (improvementsIndexes[improvementeCategory] + vehicle.Order));
                EventBus.Instance.Dispacth(this, new ItemBuyedEvent(item));

                if(improvementsIndexes[improvementeCategory] + 1 < 5){
                    EventBus.Instance.Dispacth(this, new ShoppingCartEvent(ShoppingCartEvent.CartAction.ItemAdded, improvementsItems[improvementeCategory][improvementsIndexes[improvementeCategory]]));
                } else{
                    EventBus.Instance.Dispacth(this, new ShoppingCartEvent(ShoppingCartEvent.CartAction.ItemRemoved, null));
                }
            } else{
                // In both failure cases, accepting the message box sends GoToStoreEvent through
                // OnMessageBoxAcceptButtonClicked.
                Messagebox.EnableTitleBar(true);
                Messagebox.Show("@{ImprovementsPanel.Buy.MoneyTitle}", "@{ImprovementsPanel.Buy.MoneyMessage}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), OnMessageBoxAcceptButtonClicked, null);
            }
        } else{
            Messagebox.EnableTitleBar(true);
            Messagebox.Show("@{ImprovementsPanel.Buy.XPTitle}", "@{ImprovementsPanel.Buy.XPMessage}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), OnMessageBoxAcceptButtonClicked, null);
        }
    }

    private void OnMessageBoxAcceptButtonClicked(){
        EventBus.Instance.Dispacth(this, new GoToStoreEvent());
    }
}
