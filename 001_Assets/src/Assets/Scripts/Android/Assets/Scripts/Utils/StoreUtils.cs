/*
 * Applies a bought store item. Consumable packs add money or XP, read from the item's text,
 * straight to the player, save the player and dispatch StoreItemBuyedEvent with false. Other items
 * show a message box; when the timer expires, the pack is marked as owned and the event is sent
 * with true. The purchase is then logged to analytics with its name and price.
 */
using System;
using System.Collections.Generic;
using RenreTo.Concurrency;
using UnityEngine;


[InstantiableSingleton]
public class StoreUtils : SingletonBehaviour<StoreUtils>
{
    /// <summary>
    /// Kept so the timer callback knows which item to mark as owned. A second Buy before the timer
    /// fires replaces it.
    /// </summary>
    private Item storeItem;

    public void Buy(Item storeItem)
    {
		if (storeItem == null)
		{
			return;
		}

        this.storeItem = storeItem;
        StoreDAO storeDAO = new StoreDAO();

		if (storeDAO.IsConsumablePack(storeItem.Name))
        {
			PlayerDAO playerDAO = new PlayerDAO ();
			Player playerTemp = new SystemInfoDAO().GetPlayer ();
			
			// The amount text comes from Icon parts 3 and 4 joined by " - ", or from ItemPath when
			// Icon has no third part.
			String amountInfoPackage;
			if (storeItem.Icon.Split ('|').Length > 2)
			{
				amountInfoPackage = storeItem.Icon.Split ('|') [2];

				if (storeItem.Icon.Split('|').Length > 3)
				{
					amountInfoPackage = amountInfoPackage + " - " + storeItem.Icon.Split ('|') [3];
				}
			}
			else
			{
				amountInfoPackage = storeItem.ItemPath;
			}
         
			// Words split on single spaces are picked by position. For "A 1.000 - B 50", word 1 is
			// "1.000" (money) and word 4 is "50" (XP).
			if (storeItem.Icon.Contains("#") && storeItem.ItemPath.Contains("XP"))
            {
				//purchase any XP pack
				string money =  System.Text.RegularExpressions.Regex.Split (amountInfoPackage, " ")[1];
				string XP =  System.Text.RegularExpressions.Regex.Split (amountInfoPackage, " ")[4];
				// Dots are removed before parsing, so "1.000" counts as 1000.
				playerTemp.Money += float.Parse (money.Replace(".",string.Empty));
				playerTemp.Xp += int.Parse(XP);

			}
			else if (storeItem.ItemPath.Contains("#"))
            {
				string money =  System.Text.RegularExpressions.Regex.Split (amountInfoPackage, " ")[1];
				playerTemp.Money += float.Parse (money.Replace(".",string.Empty));
				// Achievement progress changes only while achievement 18 is not yet achieved.
				if(! Singleton<AchievementManager>.Instance.IsAchieved(18))
				{
					Singleton<AchievementManager>.Instance.SetProgress(18, 100);	
					Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24)+3.45);	// Achievement Millionaire
				}
			}
			else
			{
				//purchase any XP pack
				string XP =  System.Text.RegularExpressions.Regex.Split (amountInfoPackage, " ")[1];
				playerTemp.Xp += int.Parse(XP);
			}

			// XP is capped at 99 before saving.
			if (playerTemp.Xp > 99)
			{
				playerTemp.Xp = 99;
			}
			
			playerDAO.Persist(playerTemp);
			
			if (storeDAO.IsConsumablePack(storeItem.Name))
            {
				//  Dispatches event to show alert
				EventBus.Instance.Dispacth(this, new StoreItemBuyedEvent(storeItem, false));
			}
		}
		else
        {
            // For other items the message box opens now; ownership and the event follow in
            // ExecuteBuyTimerExpired.
            Messagebox.Close();
            Messagebox.EnableWidthAdaptable(true);
            Messagebox.Show("@{Store.Buy.Message01}", "...");
            Timer timer = new Timer(ExecuteBuyTimerExpired, 1);
            timer.Schedule();
		}
        
    	//save Event on Flurry Analytics
		Dictionary<string, string> configParamenter = new Dictionary<string, string>();
        configParamenter["Parameter 1"] = storeItem.Name.ToString ();
        configParamenter["Parameter 2"] = storeItem.Price.ToString ();
		RusherFlurry.SharedInstance.LogEventWithParameters (storeItem.Name.ToUpper () + "_BUY_COUNT", configParamenter, false);
    }

    private void ExecuteBuyTimerExpired(Timer timer)
    {
        //Marked as Mine
        StoreDAO storeDAO = new StoreDAO();
        storeDAO.MakeMeWithThepack(storeItem.Name);

        //Dispatches event, for show alert
        EventBus.Instance.Dispacth(this, new StoreItemBuyedEvent(storeItem, true));
    }
}
