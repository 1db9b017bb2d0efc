/*
 * Builds one store row from an Item. The constructor binds a layout, hides or sizes the buy button
 * and price depending on ownership and device type, adjusts the phone layout, then calls SetItem.
 * SetItem fills the title, icon, description, price and optional amount labels from the item's
 * '|'-separated Icon string. SelectPanel and Clear switch the same widgets between a highlighted
 * "press" look and the normal look. Touching the buy button starts a purchase for the stored
 * inAppID, and SetState passes a successful result to StoreUtils.Buy.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using RenreTo;
using RenreTo.GUI;
using RenreTo.Gestures;
using UnityEngine;


public class StoreItemPanel : RenreTo.GUI.Group
{
	/// <summary>
	/// Shared by every panel. SetItem appends each panel's in-app ID, so building two panels for
	/// the same item adds that ID twice, and no code here removes entries.
	/// </summary>
	public static List<string> ALLINAPPIDS = new List<string>();
	/// <summary>
	/// Ratio of screen height to the GUI reference height, computed once for the class. Pixel sizes
	/// below are multiplied by it and rounded up; for example, 55 * 1.5 = 82.5 gives a font size of
	/// 83.
	/// </summary>
	private static float SCALE_FACTOR_Y = ((float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight);
	
    private Item storeItem;

    private RenreTo.GUI.Group iconContainer;
    private RenreTo.GUI.Image iconImage;
    private Button buy;
    private Label title;
    private Label description;
    private Label price;
	/// <summary>
	/// Second '|'-separated part of the item's Icon string. SetItem sets it and the buy handler
	/// passes it to the purchase call.
	/// </summary>
	private string inAppID;

    public StoreItemPanel(Item item) : base("Item_" + item.ID, new GUIContent())
    {
        Container panel = GUIBinder.BindUi(this, "GUI/Json/Interface/StoreItemPanel");
        storeItem = item;

        // Items already owned, and every item when IsBlack is true, show no buy button or price.
        if (new StoreDAO ().IsMy(item.Name) ||
            new StoreDAO ().IsBlack ()) {
			buy.SetVisibility(Visibility.GONE);
			price.SetVisibility(Visibility.GONE);
		}
        else
        {
            float minWidth = 0;
            float maxWidth = 0;
            GUIStyle buttonStyle = buy.GetStyle();
            if (! MobileUtils.IsTablet())
            {
                buttonStyle.fontSize = Mathf.CeilToInt(55 * SCALE_FACTOR_Y);
            }
            buttonStyle.padding.left = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
            buttonStyle.padding.right = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
            buttonStyle.padding.top = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
            buttonStyle.CalcMinMaxWidth(new GUIContent(buy.GetText()), out minWidth, out maxWidth);
            // The width comes from the text measured with the adjusted padding. Phones add four
            // times the left padding as extra room; tablets use the measured width as is.
            if (! MobileUtils.IsTablet())
            {
                buy.SetWidth(maxWidth + buttonStyle.padding.left * 4, true);
            }
            else
            {
                buy.SetWidth(maxWidth, true);
            }
        }

        // The group takes the bound layout's size before the layout is added to it.
        SetWidth(panel.GetWidth());
        SetHeight(panel.GetHeight());
        SetAnchors(new Widget.Anchors(true, true, true, false));
        Add(panel);

        // On phones the description row is collapsed and the price row is moved down into its
        // space with a larger, left-aligned font.
        if (! MobileUtils.IsTablet())
        {
            description.GetParent().GetParent().SetHeight(305);
            description.GetParent().SetVisibility(Visibility.GONE);
            price.GetParent().SetAnchors(new Widget.Anchors(true, true, false, true));
            price.GetParent().SetTopOffset(360);
            price.GetParent().SetHeight(95);
            price.SetHeight(90);
            price.GetStyle().fontSize = Mathf.CeilToInt(65 * SCALE_FACTOR_Y);
            price.GetStyle().alignment = TextAnchor.MiddleLeft;
            buy.SetHeight(70);
        }

        // item.Icon needs at least two '|' parts, or SetItem throws when it reads the in-app ID.
        SetItem(item);
    }

    /// <summary>
    /// Restores the unselected look that SelectPanel replaced: title, icon background, amount
    /// labels, icon tint, price and buy button. The font size, alignment and padding changes are
    /// applied again after each SetStyle.
    /// </summary>
    public void Clear()
	{
		title.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
        iconContainer.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
		// Text1 and Text2 exist only when SetItem found a third or fourth Icon part, hence the
		// null checks.
		if (iconContainer.Get<Label>("Text1") != null)
        {
			iconContainer.Get<Label>("Text1").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:StoreItemPanelAmountLabel"));	
		}
		if (iconContainer.Get<Label>("Text2") != null)
        {
			iconContainer.Get<Label>("Text2").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:StoreItemPanelAmountLabel"));	
		}

        Texture texture= iconImage.GetImage();
        if (texture != null)
        {
            // Small icons (under 512 on either side) and Millionaire items get the pink tint back.
            // XP and Combo items are left untouched.
            if(texture.width < 512 || texture.height < 512 || title.GetText ().Contains("Millionaire"))
            {
				// Exceptionally the Xp rewards have different size than other rewards
				
				if(!title.GetText ().Contains("XP") && !title.GetText ().Contains("Combo"))
				{
					iconImage.SetColor(Constants.COLOR_PINKGUM);
				}
			}
		}

        price.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:StoreItemPanelPriceLabel"));
	    if (! MobileUtils.IsTablet())
	    {
            price.GetStyle().fontSize = Mathf.CeilToInt(65 * SCALE_FACTOR_Y);
            price.GetStyle().alignment = TextAnchor.MiddleLeft;
	    }
                
        buy.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BuyButton"));
        GUIStyle buttonStyle = buy.GetStyle();
        if (! MobileUtils.IsTablet())
        {
    		buttonStyle.fontSize = Mathf.CeilToInt(55 * SCALE_FACTOR_Y);
        }
   		buttonStyle.padding.left = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
   		buttonStyle.padding.right = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
   		buttonStyle.padding.top = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
	}
	
    public Label GetDescriptions()
    {
        return description;
    }

    /// <summary>
    /// Reads item.Icon as image path, in-app ID and up to two amounts. For example, "a|b|500|10"
    /// gives image a, ID b, and the labels 500 and 10.
    /// </summary>
    private void SetItem(Item item)
    {
        title.SetText(item.Name);
        iconImage.SetImage(item.Icon.Split('|')[0]);
        Texture texture = iconImage.GetImage();
        // The texture is read without a null check, so the image path must load. A 256x256 texture
        // is shown at full size and tinted; others are shown at half size, so 512x512 becomes
        // 256x256.
        if (texture.width == 256 && texture.height == 256)
        {
            // Exceptionaly x pack has a change
            iconImage.SetSize(texture.width, texture.height);
            iconImage.SetColor(Constants.COLOR_PINKGUM);
        }
        else
        {
            iconImage.SetSize(texture.width * 0.5f, texture.height * 0.5f);
        }
		if (title.GetText().Contains("Materia") || title.GetText ().Contains("Millionaire"))
        {
			// The effect for the materia is taking the whole image and we need to inmediately show it
			iconImage.SetColor(Constants.COLOR_PINKGUM);
		}
		// XP and Combo icons are moved down 32 and re-anchored.
		if (title.GetText().Contains("XP") || title.GetText ().Contains("Combo"))
        {
			// Exceptionally the Xp rewards have different size than other rewards
			iconImage.SetTopOffset(32);
			iconImage.SetAnchors(new Widget.Anchors(true, true, false, true));
		}
        description.SetText(item.ItemPath);

        // Descriptions without '@' get smaller, left-aligned text with a small left padding.
        if (!item.ItemPath.Contains("@"))
        {
            GUIStyle style = description.GetStyle();
            style.fontSize = Mathf.CeilToInt(45 * SCALE_FACTOR_Y);
            style.padding.left = Mathf.CeilToInt(7 * SCALE_FACTOR_Y);
            style.alignment = TextAnchor.MiddleLeft;
        }
        price.SetText("$" + item.Price);
		
		inAppID = item.Icon.Split ('|') [1];
		
		ALLINAPPIDS.Add (inAppID);
        
		string[] characteristicValues = item.Icon.Split('|');
		
		// The optional third and fourth parts become labels on the icon, named so that Clear and
		// SelectPanel can find them.
		if (characteristicValues.Length > 2)
        {
			Label text1 = new Label("Text1", characteristicValues[2]);
			text1.SetTopOffset(174);
			text1.SetLeftOffset(20);
			text1.SetWidth(256);
			text1.SetHeight(64);
            text1.SetStretchMode(Widget.StretchMode.RightDown);
			text1.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:StoreItemPanelAmountLabel"));
			iconContainer.Add(text1);

			if (characteristicValues.Length > 3)
			{
				Label text2 = new Label("Text2", characteristicValues[3]);
				text2.SetTopOffset(230);
				text2.SetLeftOffset(16);
				text2.SetWidth(256);
				text2.SetHeight(64);
                text2.SetStretchMode(Widget.StretchMode.RightDown);
				text2.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:StoreItemPanelAmountLabel"));
				iconContainer.Add(text2);
			}
		}
    }

    /// <summary>
    /// Drag and touch events are passed up so the parent container still receives them.
    /// </summary>
    private void OnPanelDrag(DragEvent e)
    {
        if (parent != null)
        {
            parent.PerformDrag(e);
        }
    }

    private void OnPanelTouchBegan(TouchBeganEvent e)
    {
        AudioManager.Instance.PlaySecondaryButton();
        SelectPanel();
        if (parent != null)
        {
            parent.PerformTouchBegan(e);
        }
    }

    private void OnPanelTouchEnded(TouchEndedEvent e)
    {
        if (parent != null)
        {
            parent.PerformTouchEnded(e);
        }
    }

    /// <summary>
    /// The sound and the press look come first, then the purchase request. SetState is the callback
    /// that receives the success flag.
    /// </summary>
    private void OnBuyButtonTouchBegan(TouchBeganEvent e)
    {
		AudioManager.Instance.PlaySecondaryButton();
        SelectPanel();
        // Change the size of the Buy button to Default, depending on the device
        buy.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:BuyButtonPress"));

		
        if (! MobileUtils.IsTablet())
        {
    		buy.GetStyle().fontSize = Mathf.CeilToInt(55 * SCALE_FACTOR_Y);
        }


		RusherInAppPurchase.SharedInstance.Purchase (inAppID, SetState);


    }

	/// <summary>
	/// On success StoreUtils.Buy applies the item. Buy and price are hidden only for non-consumable
	/// packs, so consumables stay purchasable. On failure nothing changes here.
	/// </summary>
	private void SetState(bool state){
		if (state) {
						StoreUtils.Instance.Buy (storeItem);

						if (!new StoreDAO ().IsConsumablePack (storeItem.Name)) {
								buy.SetVisibility (Visibility.GONE);
								price.SetVisibility (Visibility.GONE);
						}
				}
	}

    private void OnBuyButtonTouchEnded(TouchEndedEvent e)
    {
        if (parent != null)
        {
            parent.PerformTouchEnded(e);
        }
    }

    /// <summary>
    /// Applies the highlighted look, then tells listeners through the event bus that this panel is
    /// selected.
    /// </summary>
    private void SelectPanel()
    {
		title.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:RacePanelTitle"));
        iconContainer.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Pinkgum"));
		
		if (iconContainer.Get<Label>("Text1") != null)
        {
			iconContainer.Get<Label>("Text1").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:StoreItemPanelAmountLabelPress"));	
		}
		if (iconContainer.Get<Label>("Text2") != null)
        {
			iconContainer.Get<Label>("Text2").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:StoreItemPanelAmountLabelPress"));	
		}
		
        Texture texture = iconImage.GetImage();
        // Small icons and Millionaire items turn white. XP and Combo items are skipped unless the
        // title also has Millionaire, because && binds before || in the inner test.
        if (texture.width < 512 || texture.height < 512 || title.GetText ().Contains("Millionaire"))
        {
			// Exceptionally the Xp rewards have different size than other rewards
			
			if(!title.GetText ().Contains("XP") && !title.GetText ().Contains("Combo")|| title.GetText ().Contains("Millionaire"))
			{
				iconImage.SetColor(Color.white);
			}
        }
		
        price.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:StoreItemPanelPriceLabelPress"));
		if (! MobileUtils.IsTablet())
		{
            price.GetStyle().fontSize = Mathf.CeilToInt(65 * SCALE_FACTOR_Y);
            price.GetStyle().alignment = TextAnchor.MiddleLeft;
		}

        EventBus.Instance.Dispacth(this, new StoreItemSelectedEvent());
    }
}
