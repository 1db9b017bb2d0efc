/*
 * Bottom bar controller for the store: it offers the remove-ads purchase and, on phones, shows the
 * description of the selected store item. Bind loads GameInfo and keeps both it and its DAO,
 * hooking the remove-ads button only while ads are not yet removed. Unbind relies on those fields,
 * so it needs a completed Bind first. A purchase callback with entries, or a StoreItemBuyedEvent,
 * leads to OnRemoveAdsSucces, which sets and persists the flag once.
 */
using System;
using System.Collections.Generic;
using RenreTo;
using RenreTo.GUI;
using UnityEngine;

public class BottombarStoreController : IStateController
{
    private BottombarContext btContext;
    private StoreItemPanel currentPanel;

    private GameInfoDAO gameInfoDAO;
    private GameInfo gameInfo;
    private static float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;

    public BottombarStoreController()
    {

    }

    public void Bind(StateContext context)
    {
        if (context == null)
        {
            return;
        }

        btContext = context as BottombarContext;
        if (btContext == null)
        {
            return;
        }

        gameInfoDAO = new GameInfoDAO();
        gameInfo = gameInfoDAO.GetGameInfo();
        if (!gameInfo.RemoveAdvertising)
        {
            btContext.GetRemoveAdsButton().OnClick += OnRemoveAdsButtonClicked;
        }
        // Font fitting runs even when the button is not hooked.
        ResizeFont(btContext.GetRemoveAdsButton());
        if (!MobileUtils.IsTablet())
        {
            EventBus.Instance.Subscribe<StoreItemSelectedEvent>(this);
        }
        EventBus.Instance.Subscribe<StoreItemBuyedEvent>(this);
    }

    public void Unbind(StateContext context)
    {
        btContext.GetItemPanelDescription().SetWidgetAnimation(new FadeOutAnimation(0.2f));

        if (!gameInfo.RemoveAdvertising)
        {
            btContext.GetRemoveAdsButton().OnClick -= OnRemoveAdsButtonClicked;
        }
        if (!MobileUtils.IsTablet())
        {
            EventBus.Instance.Unsubscribe<StoreItemSelectedEvent>(this);
        }
        EventBus.Instance.Unsubscribe<StoreItemBuyedEvent>(this);
        // Empties a static list on StoreItemPanel, so it holds nothing when the store is bound
        // again.
        StoreItemPanel.ALLINAPPIDS.Clear();
    }

    public void OnChangeStateCancelled()
    {

    }

    public bool CanChangeToState()
    {
        return true;
    }

    /// <summary>
    /// Fits the button text like the other bottom bar controllers, but with a 221 scaled-unit limit
    /// on phones. Example: ratio 1, font 20 and width 442 give ceil(221 × 20 / 442) = 10.
    /// </summary>
    private void ResizeFont(Button button)
    {
        float min = 0f, max = 0f;
        GUIStyle style = button.GetStyle();
        style.padding.left = Mathf.CeilToInt(4 * SCALE_FACTOR_Y);
        style.padding.right = Mathf.CeilToInt(7 * SCALE_FACTOR_Y);
        style.padding.top = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
        style.CalcMinMaxWidth(new GUIContent(button.GetText()), out min, out max);
        if (!MobileUtils.IsTablet())
        {
            if (max > 221 * SCALE_FACTOR_Y)
            {
                style.fontSize = Mathf.CeilToInt((221 * SCALE_FACTOR_Y * style.fontSize) / max);
            }
        }
        else
        {
            if (max > 160 * SCALE_FACTOR_Y)
            {
                style.fontSize = Mathf.CeilToInt((160 * SCALE_FACTOR_Y * style.fontSize) / max);
            }
        }
    }

    private void OnRemoveAdsButtonClicked(Widget source)
    {
        RusherInAppPurchase.SharedInstance.RemoveAds(RemoveAds);
    }

    /// <summary>
    /// Handles the purchase list: a null or empty list closes any open box and shows the localized
    /// remove-ads message, and anything else counts as success.
    /// </summary>
    private void RemoveAds(List<GooglePurchase> googlePurchasesList)
    {
        if (googlePurchasesList == null || googlePurchasesList.Count == 0)
        {
            Messagebox.Close();
            Messagebox.EnableTitleBar(true);
            Messagebox.Show("Northgate Studio", "@{Store.RemoveAds}", Localize.Instance.LocalizeKey("@{Strings.Ok}").ToUpper());
        }
        else
        {
            OnRemoveAdsSucces();
        }
    }

    /// <summary>
    /// The flag check makes repeated calls do nothing, so the button fades and the flag is saved
    /// only once.
    /// </summary>
    private void OnRemoveAdsSucces()
    {
        if (!gameInfo.RemoveAdvertising)
        {
            btContext.GetRemoveAdsButton().SetWidgetAnimation(new FadeOutAnimation(0.2f));
            btContext.GetRemoveAdsButton().OnClick -= OnRemoveAdsButtonClicked;

            gameInfo.RemoveAdvertising = true;
            gameInfoDAO.Persist(gameInfo);
        }
    }

    /// <summary>
    /// Searches store-category items for the one whose Icon's second '|'-separated part equals the
    /// id; for example, "x|id" matches "id". Each Icon needs a '|', and a null result means no
    /// match.
    /// </summary>
    private Item GetItemByProductIdentifier(string productIdentifier)
    {
        List<Item> items = new ItemDAO().GetItems(new CategoryDAO().GetStoreCategory());
        foreach (Item item in items)
        {
            string pId = item.Icon.Split('|')[1];
            if (pId.Equals(productIdentifier))
            {
                return item;
            }
        }
        return null;
    }

    private void OnStoreItemSelectedEvent(object source, StoreItemSelectedEvent e)
    {
        // A repeated selection from the current panel is ignored; a new panel clears the previous
        // one before taking its place and filling the description.
        if (currentPanel != null && currentPanel.Equals(source))
        {
            return;
        }

        if (currentPanel != null)
        {
            currentPanel.Clear();
        }
        currentPanel = source as StoreItemPanel;

        btContext.GetItemPanelDescription().GetStyle().fontSize = Mathf.CeilToInt(50 * SCALE_FACTOR_Y);
        btContext.GetItemPanelDescription().SetWidgetAnimation(new FadeInAnimation(0.2f));
        btContext.GetItemPanelDescription().SetText(currentPanel.GetDescriptions().GetText());
    }

    private void OnStoreItemBuyedEvent(object source, StoreItemBuyedEvent e)
    {
        OnRemoveAdsSucces();
    }
}
