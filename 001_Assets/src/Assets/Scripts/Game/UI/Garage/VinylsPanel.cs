/*
 * Shows the paint shop's vinyls as a sliding list panel, kept as a lazily built singleton that
 * Destroy releases. Show rebuilds the list from every vinyl category, one row per item, and
 * animates the container's right offset to zero; Hide animates it back out by the panel's width
 * and sets it GONE once the slide ends. Each row checks ownership when built: unowned rows show a
 * price and a buy button whose confirmed purchase debits and persists the player, or offers the
 * store when money is short. Tapping an owned row dispatches VinylSelectedEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RenreTo.GUI;

/// <summary>
/// Vinyls panel: the vinyls of the paint shop, to buy with game money or to put on the selected layer.
/// </summary>
public class VinylsPanel
{
    /// <summary>
    /// List item to show a vinyl.
    /// </summary>
    public class VinylListItem : ListItem
    {
        public Item Vinyl
        {
            get;
            private set;
        }

        /// <summary>
        /// Used only for the scroll bar's fixed width, which SetParent subtracts from the row
        /// width.
        /// </summary>
        private static GUIStyle SCROLL_STYLE = GUIBinder.ParseStyle("GUIFinal/Skin:Scroll");

        private Button buyButton;
        private Label price;

        public VinylListItem(string name, Item vinyl, bool isLast) : base(name)
        {
            // Ownership is read once, here; after a purchase the row hides its price and buy
            // button itself instead of being rebuilt.
            Player player = new SystemInfoDAO().GetPlayer();
            bool isMyOwn = new PlayerDAO().IsMyOwn(player, vinyl);

            this.Vinyl = vinyl;

            Group itemGroup = new Group(name + "Group");
            itemGroup.SetAnchors(new Widget.Anchors(true, true, false, true));
            itemGroup.SetWidth(320.0f);
            itemGroup.SetHeight(64);
            itemGroup.SetStretchMode(Widget.StretchMode.ALWAYS);
            itemGroup.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:Black50"));

            // A transparent button covering the whole row, so a tap anywhere on it runs the list
            // item's click handling.
            Button flashButton = new Button("Button");
            flashButton.SetAllAnchors(true);
            flashButton.SetStretchMode(Widget.StretchMode.ALWAYS);
            flashButton.SetStyle(GUIStyle.none);
            flashButton.OnClick += base.OnClicked;

            Image icon = new Image("Icon", vinyl.Icon);
            icon.SetAnchors(new Widget.Anchors(true, true, true, false));
            icon.SetLeftOffset(7);
            icon.SetWidth(54);
            icon.SetHeight(54);
            icon.SetStretchMode(Widget.StretchMode.ALWAYS);

            Label title = new Label("Title", vinyl.Name);
            title.SetTopOffset(4);
            title.SetLeftOffset(70);
            title.SetWrapContentWidth(true);
            title.SetWrapContentHeight(true);
            title.SetStretchMode(Widget.StretchMode.ALWAYS);
            title.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:SkinTitle"));

            itemGroup.Add(icon);
            itemGroup.Add(title);

            // price and buyButton stay null for owned vinyls, so only rows built as unowned can
            // reach OnMessageBoxBuyAcceptClicked, which hides them.
            if (!isMyOwn)
            {
                // Shows the price after a "# " prefix, e.g. a price of 500 reads "# 500".
                this.price = new Label("Price", "# " + vinyl.Price);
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
                this.buyButton.OnClick += BuyItem;

                itemGroup.Add(price);
                itemGroup.Add(buyButton);
            }

            itemGroup.Add(flashButton);
            base.Add(itemGroup);

            this.CellSpacing = 10;
            this.SetItemHeight(64, isLast);
            this.SetStretchMode(Widget.StretchMode.ALWAYS);
        }

        protected override void SelectionChange(bool selected)
        {
        }

        public override void SetParent(Widget widget)
        {
            base.SetParent(widget);

            if (widget != null)
            {
                // Row width is the parent's width minus 1.1 scroll bar widths, e.g. a 400 px
                // parent with a 20 px scroll bar gives 378 px.
                this.SetWidth(this.parent.GetWidth().Value - (SCROLL_STYLE.fixedWidth * 1.1f));
            }
        }

        private void BuyItem(Widget source)
        {
            // Width adaptation is a one-shot Messagebox option that Build resets, so it is enabled
            // just before this Show.
            Messagebox.EnableWidthAdaptable(true);
            Messagebox.Show("@{VinylsPanel.Buy.Question}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), OnMessageBoxBuyAcceptClicked, null);
        }

        private void OnMessageBoxBuyAcceptClicked()
        {
            Player player = new SystemInfoDAO().GetPlayer();
            PlayerDAO playerDao = new PlayerDAO();

            // Money is read again when the purchase is confirmed, not when the row was built;
            // equal amounts are enough, e.g. 500 money buys a 500 vinyl and leaves 0.
            if (player.Money >= this.Vinyl.Price)
            {
                player.Money -= this.Vinyl.Price;
                // The debited player is stored before the ownership record, and the bought event
                // is dispatched only after both are persisted.
                playerDao.Persist(player);
                playerDao.Persist(new PlayerItem(player, this.Vinyl));
                this.price.SetVisibility(Visibility.GONE);
                this.buyButton.SetVisibility(Visibility.GONE);

                EventBus.Instance.Dispacth(this, new VinylItemBuyedEvent(this.Vinyl));
            }
            else
            {
                // One-shot option so this second box shows its title bar.
                Messagebox.EnableTitleBar(true);
                // Shown from inside the confirmation box's accept callback; Messagebox closes that
                // box before running the callback, so this new box is not destroyed by it.
                Messagebox.Show("@{SkinsPanel.Buy.SkinTitle}", "@{SkinsPanel.Buy.SkinMessage}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(), OnMessageBoxNoMoneyAcceptClicked, null);
            }
        }

        private void OnMessageBoxNoMoneyAcceptClicked()
        {
            EventBus.Instance.Dispacth(this, new GoToStoreEvent());
        }
    }

    /// <summary>
    /// Created on the first Instance access and cleared by Destroy, after which Instance builds a
    /// new panel.
    /// </summary>
    private static VinylsPanel instance = null;

    private Container vinylsPanelContainer;

    private List vinyls;

    private VinylsPanel()
    {
        // The panel starts hidden; Show makes it visible and slides it in.
        this.vinylsPanelContainer = GUIBinder.BindUi(this, "GUI/Json/Interface/VinylsPanel");
        this.vinylsPanelContainer.SetVisibility(Visibility.GONE);
    }

    public static VinylsPanel Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new VinylsPanel();
            }
            return instance;
        }
    }

    /// <summary>
    /// Destroy and release memory for the VinylsPanel singleton.
    /// </summary>
    public static void Destroy()
    {
        if (instance != null)
        {
            // Detached and destroyed, then the static is cleared so a later Instance call loads
            // the layout again.
            instance.vinylsPanelContainer.Detach();
            instance.vinyls = null;
            instance.vinylsPanelContainer.Destroy();
            instance = null;
        }
    }

    /// <summary>
    /// Set true at the start of Show and false at the start of Hide, before either slide animation
    /// finishes.
    /// </summary>
    public bool IsVisible
    {
        get;
        set;
    }

    public void Show()
    {
        this.vinylsPanelContainer.SetVisibility(Visibility.VISIBLE);
        this.IsVisible = true;

        // The list is rebuilt on every Show, so rows reflect purchases made since the last time.
        this.vinyls.RemoveAll();
        List<Item> items = new List<Item>();
        // Items come category by category in the order returned, each category's items ordered by
        // ID, and rows are numbered over the combined list.
        foreach (Category category in new CategoryDAO().GetVinylsCategories())
        {
            items.AddRange(new ItemDAO().GetItems(category));
        }
        for (int i = 0; i < items.Count; i++)
        {
            // Only the final row is flagged, e.g. with 5 items only Vinyl_4 gets true.
            this.vinyls.AddItem(new VinylListItem("Vinyl_" + i, items[i], i == items.Count - 1));
        }

        // The current offsets are taken as the hidden position, i.e. where Hide left the panel;
        // only Right changes, to 0, over 0.25 seconds.
        Widget.Offsets offsetsHidden = this.vinylsPanelContainer.GetOffsets();
        Widget.Offsets offsetsVisible = new Widget.Offsets(offsetsHidden);
        offsetsVisible.Right = new Widget.Measure(0.0f, Widget.MeasureUnit.PIXEL);

        this.vinylsPanelContainer.SetWidgetAnimation(new OffsetsAnimation(offsetsHidden, offsetsVisible, 0.25f), null);
    }

    public void Hide()
    {
        Hide(0.25f);
    }

    public void Hide(float duration)
    {
        this.IsVisible = false;

        Widget.Offsets offsetsVisible = this.vinylsPanelContainer.GetOffsets();
        Widget.Offsets offsetsHidden = new Widget.Offsets(offsetsVisible);
        // Right becomes minus the panel's width, e.g. -320 for a 320 px panel; visibility turns
        // GONE only in the animation's end callback.
        offsetsHidden.Right = new Widget.Measure(-this.vinylsPanelContainer.GetWidth().Value, Widget.MeasureUnit.PIXEL);

        this.vinylsPanelContainer.SetWidgetAnimation(new OffsetsAnimation(offsetsVisible, offsetsHidden, duration, delegate() {
            this.vinylsPanelContainer.SetVisibility(Visibility.GONE);
        }), null);
    }

    // An owned vinyl goes on the selected layer.
    private void OnVinylSelected(ListItem source)
    {
        AudioManager.Instance.PlaySecondaryButton();

        // Unowned vinyls only play the click sound; they are bought through the row's buy button.
        Item vinyl = (source as VinylListItem).Vinyl;
        if (new PlayerDAO().IsMyOwn(new SystemInfoDAO().GetPlayer(), vinyl))
        {
            EventBus.Instance.Dispacth(this, new VinylSelectedEvent(vinyl));
        }
    }
}

/// <summary>
/// An owned vinyl was chosen for the selected layer.
/// </summary>
public class VinylSelectedEvent
{
    public Item Item { get; private set; }

    public VinylSelectedEvent(Item item)
    {
        this.Item = item;
    }
}

/// <summary>
/// A vinyl was bought with game money.
/// </summary>
public class VinylItemBuyedEvent
{
    public Item Item { get; private set; }

    public VinylItemBuyedEvent(Item item)
    {
        this.Item = item;
    }
}
