/*
 * Shows the skins of the player's current vehicle as a sliding side panel, with one row per skin
 * that can be bought, deleted or selected. SkinsPanel is a lazily created singleton built from a
 * JSON layout by GUIBinder.BindUi, and each Show call rebuilds the list from storage, then slides
 * the container in by animating its right offset. Each SkinListItem builds its own row in a phone
 * or tablet layout and decides from ownership and the skin name whether to show a price with a buy
 * button, a delete button or neither. Buying and deleting go through a confirmation message box
 * and report the result through EventBus events. OnSkinSelected highlights the chosen row's group
 * and restyles its button, putting the previously highlighted row back to its normal styles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RenreTo;
using RenreTo.GUI;

/// <summary>
/// Skins panel.
/// </summary>
public class SkinsPanel
{
    /// <summary>
    /// List item to show the Skin item.
    /// </summary>
    public class SkinListItem : ListItem
    {
        /// <summary>
        /// Only this style's fixedWidth is used, in SetParent, to keep the row narrower than its
        /// parent by a margin sized from the scrollbar width.
        /// </summary>
        private static GUIStyle SCROLL_STYLE = GUIBinder.ParseStyle("GUIFinal/Skin:Scroll");        
        /// <summary>
        /// Ratio of the real screen height to the GUI reference height, used to scale fonts and
        /// padding; with a screen twice the reference height it is 2.0, so the phone title's 35
        /// becomes a font size of 70.
        /// </summary>
        private static float SCALE_FACTOR_Y = (((float) GUIManager.GetScreenHeight()) / ((float) GUIManager.RelativeHeight));
        /// <summary>
        /// Gets the Skin.
        /// </summary>
        /// <value>The skin.</value>
        public Skin Skin
        {
            // Set once in the constructor and read later by the buy, delete and selection
            // handlers.
            get;
            private set;
        }

        /// <summary>
        /// buyButton and price are only created for skins the player does not own, and stay null
        /// otherwise.
        /// </summary>
        private Button buyButton;
        /// <summary>
        /// Only created for owned skins whose name contains "Custom".
        /// </summary>
        private Button deleteButton;
        private Label price;

        /// <summary>
        /// Initializes a new instance of the <see cref="SkinListItem"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="skin">Skin.</param>
        /// <param name="isLast">If set to <c>true</c>, this instance is last.</param>
        public SkinListItem(string name, Skin skin, bool isLast) : base(name)
        {
            // Ownership is read once here; the row is not rebuilt after a purchase, so the buy
            // controls are hidden in place instead.
            Player player = new SystemInfoDAO().GetPlayer();
            PlayerDAO playerDao = new PlayerDAO();
            bool isMyOwn = playerDao.IsMyOwn(player, skin);

            this.Skin = skin;

            // Phone rows are 410 by 89 with title and price fonts scaled by SCALE_FACTOR_Y; the
            // tablet branch uses a smaller 320 by 64 layout and leaves those two font sizes to
            // their styles.
            if (!MobileUtils.IsTablet())
            {
                Group itemGroup = new Group(name + "Group");
                itemGroup.SetAnchors(new Widget.Anchors(true, true, false, true));
                itemGroup.SetWidth(410.0f);
                itemGroup.SetHeight(89);
                itemGroup.SetStretchMode(Widget.StretchMode.ALWAYS);
                itemGroup.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:Black50"));

                // A transparent button stretched over the whole row, so a tap anywhere on it goes
                // to the list item's click handling.
                Button flashButton = new Button("Button");
                flashButton.SetAllAnchors(true);
                flashButton.SetStretchMode(Widget.StretchMode.ALWAYS);
                flashButton.SetStyle(GUIStyle.none);
                // The buttons' parent is itemGroup, which OnSkinSelected reads back from the
                // active widget to find the row to highlight.
                flashButton.OnClick += base.OnClicked;

                Image icon = new Image("Icon", "GuiFinal/Paint/SkinsButtonPress");
                icon.SetAnchors(new Widget.Anchors(true, true, true, false));
                icon.SetTopOffset(2);
                icon.SetLeftOffset(8);
                icon.SetWidth(146);
                icon.SetStretchMode(Widget.StretchMode.ALWAYS);
                

                Label title = new Label("Title", "@{SkinsPanel.Title}");
                title.SetTopOffset(4);
                title.SetLeftOffset(157);
                title.SetWrapContentWidth(true);
                title.SetWrapContentHeight(true);
                title.SetStretchMode(Widget.StretchMode.ALWAYS);
                title.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:SkinTitle"));
                // CeilToInt rounds up, so with a scale of 1.5 the size 52.5 becomes 53.
                title.GetStyle().fontSize = Mathf.CeilToInt(35f * SCALE_FACTOR_Y);

                // Three cases: not owned shows price and buy, owned custom skins show delete, and
                // any other owned skin shows neither.
                if (!isMyOwn)
                {
                    this.price = new Label("Price", "# " + skin.Price);
                    price.SetAnchors(new Widget.Anchors(false, false, true, true));
                    price.SetBottomOffset(-6);
                    price.SetRightOffset(86);
                    price.SetWrapContentWidth(true);
                    price.SetWrapContentHeight(true);
                    price.SetStretchMode(Widget.StretchMode.ALWAYS);
                    price.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:SkinPrice"));
                    price.GetStyle().fontSize = Mathf.CeilToInt(55f * SCALE_FACTOR_Y);

                    this.buyButton = new Button("BuyButton", "@{ImprovementsPanel.Buy}");
                    this.buyButton.SetAnchors(new Widget.Anchors(true, false, true, true));
                    this.buyButton.SetTopOffset(2);
                    this.buyButton.SetRightOffset(8);
                    this.buyButton.SetWidth(70);
                    this.buyButton.SetHeight(69);
                    this.buyButton.SetStretchMode(Widget.StretchMode.ALWAYS);
                    this.buyButton.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:BuyButton"));
                    // The row's click handling is subscribed before BuyItem, so a tap on buy both
                    // selects the row and opens the purchase prompt.
                    this.buyButton.OnClick += base.OnClicked;
                    this.buyButton.OnClick += BuyItem;

                    // Shrinks the button's font if its text does not fit the phone width limit.
                    ResizeFont(buyButton);
                }
                else if (skin.Name.Contains("Custom"))
                {
                    this.deleteButton = new Button("DeleteButton", "@{SkinsPanel.Delete}");
                    this.deleteButton.SetAnchors(new Widget.Anchors(true, false, true, true));
                    this.deleteButton.SetTopOffset(2);
                    this.deleteButton.SetRightOffset(8);
                    this.deleteButton.SetWidth(70);
                    this.deleteButton.SetHeight(69);
                    this.deleteButton.SetStretchMode(Widget.StretchMode.ALWAYS);
                    this.deleteButton.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:BuyButton"));
                    this.deleteButton.OnClick += base.OnClicked;
                    this.deleteButton.OnClick += DeleteItem;

                    ResizeFont(deleteButton);
                }
                
                // Children are added under the same conditions that created them, so price,
                // buyButton and deleteButton are never added while null.
                itemGroup.Add(icon);
                itemGroup.Add(title);

                if (!isMyOwn)
                {
                    itemGroup.Add(price);
                    itemGroup.Add(buyButton);
                }
                else if (skin.Name.Contains("Custom"))
                {
                    itemGroup.Add(deleteButton);
                }

                // Added after the other children so the full-row button is part of the group along
                // with them.
                itemGroup.Add(flashButton);
                
                base.Add(itemGroup);

                this.CellSpacing = 10;
                // isLast is passed on so the list can treat the final row differently.
                this.SetItemHeight(89.0f, isLast);
                this.SetStretchMode(Widget.StretchMode.ALWAYS);
            }else
            {
                // Tablet layout, same structure as the phone branch with smaller sizes and
                // offsets.
                Group itemGroup = new Group(name + "Group");
                itemGroup.SetAnchors(new Widget.Anchors(true, true, false, true));
                itemGroup.SetWidth(320.0f);
                itemGroup.SetHeight(64);
                itemGroup.SetStretchMode(Widget.StretchMode.ALWAYS);
                itemGroup.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:Black50"));

                Button flashButton = new Button("Button");
                flashButton.SetAllAnchors(true);
                flashButton.SetStretchMode(Widget.StretchMode.ALWAYS);
                flashButton.SetStyle(GUIStyle.none);
                flashButton.OnClick += base.OnClicked;

                Image icon = new Image("Icon", "GuiFinal/Paint/SkinsButtonPress");
                icon.SetAnchors(new Widget.Anchors(true, true, true, false));
                icon.SetLeftOffset(7);
                icon.SetWidth(100);
                icon.SetHeight(54);
                icon.SetStretchMode(Widget.StretchMode.ALWAYS);
                

                Label title = new Label("Title", "@{SkinsPanel.Title}");
                title.SetTopOffset(4);
                title.SetLeftOffset(110);
                title.SetWrapContentWidth(true);
                title.SetWrapContentHeight(true);
                title.SetStretchMode(Widget.StretchMode.ALWAYS);
                // No fontSize override here, unlike the phone branch, so the title keeps the
                // style's own size.
                title.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:SkinTitle"));

                if (!isMyOwn)
                {
                    this.price = new Label("Price", "# " + skin.Price);
                    price.SetAnchors(new Widget.Anchors(false, false, true, true));
                    price.SetBottomOffset(-5);
                    price.SetRightOffset(65);
                    price.SetWrapContentWidth(true);
                    price.SetWrapContentHeight(true);
                    price.SetStretchMode(Widget.StretchMode.ALWAYS);
                    price.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:SkinPrice"));

                    this.buyButton = new Button("BuyButton", "@{ImprovementsPanel.Buy}");
                    this.buyButton.SetAnchors(new Widget.Anchors(true, false, true, true));
                    this.buyButton.SetRightOffset(7);
                    this.buyButton.SetWidth(50);
                    this.buyButton.SetHeight(50);
                    this.buyButton.SetStretchMode(Widget.StretchMode.ALWAYS);
                    this.buyButton.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:BuyButton"));
                    this.buyButton.OnClick += base.OnClicked;
                    this.buyButton.OnClick += BuyItem;

                    ResizeFont(buyButton);
                }
                else if (skin.Name.Contains("Custom"))
                {
                    this.deleteButton = new Button("DeleteButton", "@{SkinsPanel.Delete}");
                    this.deleteButton.SetAnchors(new Widget.Anchors(true, false, true, true));
                    this.deleteButton.SetRightOffset(7);
                    this.deleteButton.SetWidth(50);
                    this.deleteButton.SetHeight(50);
                    this.deleteButton.SetStretchMode(Widget.StretchMode.ALWAYS);
                    this.deleteButton.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:BuyButton"));
                    this.deleteButton.OnClick += base.OnClicked;
                    this.deleteButton.OnClick += DeleteItem;

                    ResizeFont(deleteButton);
                }
                
                itemGroup.Add(icon);
                itemGroup.Add(title);

                if (!isMyOwn)
                {
                    itemGroup.Add(price);
                    itemGroup.Add(buyButton);
                }
                else if (skin.Name.Contains("Custom"))
                {
                    itemGroup.Add(deleteButton);
                }

                itemGroup.Add(flashButton);
                
                base.Add(itemGroup);

                this.CellSpacing = 10;
                this.SetItemHeight(64, isLast);
                this.SetStretchMode(Widget.StretchMode.ALWAYS);
            }            
        }

        /// <summary>
        /// Selections the change.
        /// </summary>
        /// <param name="selected">If set to <c>true</c> selected.</param>
        protected override void SelectionChange(bool selected)
        {
        }

        /// <summary>
        /// Sets the parent.
        /// </summary>
        /// <param name="widget">Widget.</param>
        public override void SetParent(Widget widget)
        {
            // The base call runs first so that this.parent is set before its width is read.
            base.SetParent(widget);

            if (widget != null)
            {
                // Example: parent width 436 and a scrollbar fixedWidth of 20 give 436 - 22 = 414;
                // a null parent leaves the width unchanged.
                this.SetWidth(this.parent.GetWidth().Value - (SCROLL_STYLE.fixedWidth*1.1f));
            }
        }

        private void BuyItem(Widget source)
		{
            Messagebox.EnableWidthAdaptable(true);
			// Only the accept button has a callback; cancel passes null, so declining does
			// nothing.
			Messagebox.Show("@{SkinsPanel.Buy.Question}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), OnMessageBoxBuyAcceptClicked, null);
		}

        private void OnMessageBoxBuyAcceptClicked()
        {
            // The player is read again at accept time, so the balance check uses the stored money
            // rather than the copy from construction.
            Player player = new SystemInfoDAO().GetPlayer();
            PlayerDAO playerDao = new PlayerDAO();

            // Equal money is enough: with 100 money and a price of 100 the purchase goes through
            // and leaves 0.
            if (player.Money >= this.Skin.Price)
            {
                // Money is deducted and saved first, then the ownership record for the skin is
                // saved as a separate persist.
                player.Money -= this.Skin.Price;
                playerDao.Persist(player);
                
                playerDao.Persist(new PlayerItem(player, (Item) this.Skin));
                // The row stays in the list with price and buy hidden; no delete button appears
                // until Show rebuilds the list.
                this.price.SetVisibility(Visibility.GONE);
                this.buyButton.SetVisibility(Visibility.GONE);

				StoryDAO storyDAO = new StoryDAO();

				// Story 25 is offered only when story 24 exists and 25 has not been stored yet; it
				// is stored only when the dialog's callback gets a negative page index, so
				// otherwise the condition still holds on the next purchase.
				if (storyDAO.GetStory(24) != null && storyDAO.GetStory(25) == null)
				{
					NewStoryDialog.Show(25, 0.5f, delegate(int pageindex) {
						
						if (pageindex < 0)
						{
							Story story = new Story(25);
							storyDAO.Persist(story);
						}
                        
						
					}, new string[0]);
				}
                
				// The second argument grows with the vehicle's Order; an Order of 3 gives 15.
				Singleton<LeaderboardManager>.Instance.Increment(1, 5 * player.Vehicle.Order);

                // The bought event is sent before the selected event, so listeners see the
                // purchase before the skin becomes the selected one.
                EventBus.Instance.Dispacth(this, new SkinItemBuyedEvent(this.Skin));
                EventBus.Instance.Dispacth(this, new SkinSelectedEvent(this.Skin));
            }
            else
            {
                // Not enough money: a titled message box whose accept button sends the player to
                // the store through a GoToStoreEvent.
                Messagebox.EnableTitleBar(true);
                Messagebox.Show("@{SkinsPanel.Buy.SkinTitle}", "@{SkinsPanel.Buy.SkinMessage}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), OnMessageBoxNoMoneyAcceptClicked, null);
            }
        }

        private void OnMessageBoxNoMoneyAcceptClicked()
        {
            EventBus.Instance.Dispacth(this, new GoToStoreEvent());
        }

        /// <summary>
        /// Same confirmation pattern as BuyItem; only accepting sends the delete event.
        /// </summary>
        private void DeleteItem(Widget source)
        {
            Messagebox.EnableWidthAdaptable(true);
            Messagebox.Show("@{SkinsPanel.Delete.Question}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), OnMessageBoxDeleteAcceptClicked, null);
        }

        private void OnMessageBoxDeleteAcceptClicked()
        {
            // Only raises the event; this row does not remove itself from the list.
            EventBus.Instance.Dispacth(this, new SkinItemDeleteEvent(this.Skin));
        }

        /// <summary>
        /// Sets padding scaled by SCALE_FACTOR_Y, measures the text's widest width and, if it is
        /// over the limit, scales the font down in proportion. Example at scale 1 on a phone:
        /// fontSize 20 and a measured width of 100 give ceil(70 * 20 / 100) = 14. The style
        /// returned by GetStyle is changed directly.
        /// </summary>
        private void ResizeFont(Button buyButton)
        {
            float minWidth = 0;
            float maxWidth = 0;

            GUIStyle style = buyButton.GetStyle();
            style.padding.left = Mathf.CeilToInt(4 * SCALE_FACTOR_Y);
            style.padding.right = Mathf.CeilToInt(7 * SCALE_FACTOR_Y);
            style.padding.top = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
            style.CalcMinMaxWidth(new GUIContent(buyButton.GetText()), out minWidth, out maxWidth);

            if (!MobileUtils.IsTablet())
            {
                if (maxWidth > 70 * SCALE_FACTOR_Y)
                {
                    style.fontSize = Mathf.CeilToInt(((70 * SCALE_FACTOR_Y) * style.fontSize) / maxWidth);
                }
            }
            else
            {
                if (maxWidth > 45 * SCALE_FACTOR_Y)
                {
                    style.fontSize = Mathf.CeilToInt(((45 * SCALE_FACTOR_Y) * style.fontSize) / maxWidth);
                }
            }            
        }
    }

    /// <summary>
    /// Skins panel container.
    /// </summary>
    private Container skinsPanelContainer;
    /// <summary>
    /// Skins List.
    /// </summary>
    private List skins;    
    /// <summary>
    /// Current group.
    /// </summary>
    private Group currentSkinGroup;
    /// <summary>
    /// Current buy button.
    /// </summary>
    private Button currentBuyOrDeleteButton;

	/// <summary>
	/// Initializes a new instance of the <see cref="SkinsPanel"/> class.
	/// </summary>
	private SkinsPanel()
	{
        // The skins field must be non-null after this call, because the phone branch uses it
        // straight away and nothing else in this class assigns it first.
        this.skinsPanelContainer = GUIBinder.BindUi(this, "GUI/Json/Interface/SkinsPanel");
        
        // Only phones override the layout's sizes; tablets keep the values from the JSON file.
        if (!MobileUtils.IsTablet())
        {
            this.skinsPanelContainer.SetWidth(440.0f);
            this.skins.SetWidth(436.0f);
            this.skins.SetHeight(490.0f);
            this.skins.SetTopOffset(90.0f);
            this.skins.SetRightOffset(10.0f);
        }
	}

    /// <summary>
    /// The same screen-to-reference height ratio as in SkinListItem, used by this class's own
    /// ResizeFont.
    /// </summary>
    private static float SCALE_FACTOR_Y = (((float) GUIManager.GetScreenHeight()) / ((float) GUIManager.RelativeHeight));
    
	/// <summary>
	/// The instance.
	/// </summary>
	public static SkinsPanel instance = null;
	/// <summary>
	/// Gets or sets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static SkinsPanel Instance
	{
		get
		{
			// Built on first access; after Destroy, the next access builds a new panel from the
			// layout file.
			if (instance == null)
			{
				instance = new SkinsPanel();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Destroy and release memory for SkinsPanel singleton
	/// </summary>
	public static void Destroy()
	{
		// References are cleared and the container is destroyed before instance is reset to null.
		if (instance != null)
		{
            instance.skinsPanelContainer.Detach();
            instance.skins = null;
            instance.currentSkinGroup = null;
            instance.currentBuyOrDeleteButton = null;
            instance.skinsPanelContainer.Destroy();
			instance = null;
		}
	}

    /// <summary>
    /// Gets or sets the <c>true</c> if is visible.
    /// </summary>
    /// <value><c>true</c> if is visible; otherwise, <c>false</c>.</value>
    public bool IsVisible
    {
        get;
        set;
    }

    /// <summary>
    /// Show the SkinsPanel.
    /// </summary>
    public void Show()
    {
        // The container is made visible before the slide-in starts.
        this.skinsPanelContainer.SetVisibility(Visibility.VISIBLE);
        this.IsVisible = true;

        // The list is emptied and refilled on every Show, so ownership and prices reflect the
        // current stored data.
        this.skins.RemoveAll();
        // Only the skins of the player's current vehicle are listed.
        List<Skin> skins = new VehicleDAO().GetVehicleSkins(new SystemInfoDAO().GetPlayer().Vehicle);

        for (int i = 0; i < skins.Count; i++)
        {
            // Only the final row is created with isLast set.
            if (i == skins.Count - 1)
            {
                this.skins.AddItem(new SkinListItem("Skin_" + i, skins[i], true));
            }
            else
            {
                this.skins.AddItem(new SkinListItem("Skin_" + i, skins[i], false));
            }
        }

        // The current offsets are taken as the start, and the end is the same offsets with the
        // right offset set to 0 pixels; after Hide the start is minus the width, so the panel
        // slides over its full width in 0.25 s.
        Widget.Offsets offsetsHidden = this.skinsPanelContainer.GetOffsets();
        Widget.Offsets offsetsVisible = new Widget.Offsets(offsetsHidden);
        offsetsVisible.Right = new Widget.Measure(0.0f, Widget.MeasureUnit.PIXEL);
        
        this.skinsPanelContainer.SetWidgetAnimation(new OffsetsAnimation(offsetsHidden, offsetsVisible, 0.25f), null);
    }

    /// <summary>
    /// Hide the SkinsPanel.
    /// </summary>
    public void Hide()
    {
        Hide(0.25f);
    }

    /// <summary>
    /// Hide the SkinsPanel with the specific duration
    /// </summary>
    /// <param name="duration">Duration, must be greter than 0.</param>
    public void Hide(float duration)
    {
        // IsVisible turns false at once, while the container only becomes GONE in the animation's
        // completion callback.
        this.IsVisible = false;

        Widget.Offsets offsetsVisible = this.skinsPanelContainer.GetOffsets();
        Widget.Offsets offsetsHidden = new Widget.Offsets(offsetsVisible);
        // The right offset is set to minus the panel width; with a phone width of 440 it becomes
        // -440 pixels.
        offsetsHidden.Right = new Widget.Measure(-this.skinsPanelContainer.GetWidth().Value, Widget.MeasureUnit.PIXEL);

        this.skinsPanelContainer.SetWidgetAnimation(new OffsetsAnimation(offsetsVisible, offsetsHidden, duration, delegate() {
            this.skinsPanelContainer.SetVisibility(Visibility.GONE);
        }), null);
    }

    /// <summary>
    /// Same fitting as SkinListItem.ResizeFont; OnSkinSelected calls it again after it swaps in a
    /// newly parsed button style.
    /// </summary>
    private void ResizeFont(Button buyButton)
    {
        float minWidth = 0;
        float maxWidth = 0;

        GUIStyle style = buyButton.GetStyle();
        style.padding.left = Mathf.CeilToInt(4 * SCALE_FACTOR_Y);
        style.padding.right = Mathf.CeilToInt(7 * SCALE_FACTOR_Y);
        style.padding.top = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
        style.CalcMinMaxWidth(new GUIContent(buyButton.GetText()), out minWidth, out maxWidth);

        if (!MobileUtils.IsTablet())
        {
            if (maxWidth > 70 * SCALE_FACTOR_Y)
            {
                style.fontSize = Mathf.CeilToInt(((70 * SCALE_FACTOR_Y) * style.fontSize) / maxWidth);
            }
        }
        else
        {
            if (maxWidth > 45 * SCALE_FACTOR_Y)
            {
                style.fontSize = Mathf.CeilToInt(((45 * SCALE_FACTOR_Y) * style.fontSize) / maxWidth);
            }
        }
    }
    
    private void OnSkinSelected(ListItem source)
    {
        AudioManager.Instance.PlaySecondaryButton();

        // The clicked button is taken from the GUI manager's active widget, and its parent group
        // is treated as the selected row.
        Button newButton = GUIManager.SharedInstance.ActiveWidget as Button;

        // Before the new row is highlighted, the previously highlighted row goes back to the
        // Black50 style and its button to the BuyButton style.
        if (this.currentSkinGroup != null)
        {
            this.currentSkinGroup.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
            // A row has at most one of these buttons: the buy button is looked up first, then the
            // delete button, and owned non-custom rows have neither.
            this.currentBuyOrDeleteButton = this.currentSkinGroup.Get<Button>("BuyButton") ?? this.currentSkinGroup.Get<Button>("DeleteButton");
            if (this.currentBuyOrDeleteButton != null)
            {
                this.currentBuyOrDeleteButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BuyButton"));
                ResizeFont(this.currentBuyOrDeleteButton);
            }
        }

        this.currentSkinGroup = newButton.GetParent() as Group;
        // The newly selected row is highlighted with the Pinkgum style.
        this.currentSkinGroup.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));

        this.currentBuyOrDeleteButton = this.currentSkinGroup.Get<Button>("BuyButton") ?? this.currentSkinGroup.Get<Button>("DeleteButton");
        if (this.currentBuyOrDeleteButton != null)
        {
            // The selected row's button gets a different style, and the font is fitted again for
            // that style.
            this.currentBuyOrDeleteButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ImprovementButtonTitle"));
            ResizeFont(this.currentBuyOrDeleteButton);
        }
              
        // The skin comes from the list item passed in, not from the active widget.
        EventBus.Instance.Dispacth(this, new SkinSelectedEvent((source as SkinListItem).Skin));
    }
}
