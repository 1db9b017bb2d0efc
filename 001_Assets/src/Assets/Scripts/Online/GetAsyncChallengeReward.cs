/*
 * Settles a finished asynchronous challenge as background Work. DoInternalWork asks the challenge
 * to fetch its string metadata, then hands control to the Unity main thread, where DoInUnityThread
 * compares the two recorded times and calls Win or Lose. Both change the stored player's money by
 * twice the prize and persist it. When the challenge was played for pink slips, Win also copies
 * the vehicle and skin recorded for one side into the player's items, and Lose deletes the other
 * side's vehicle ownership and any custom skin.
 */
using Fusion;
using Fusion.Concurrency;
using Fusion.Social;
using System;
using System.IO;
using UnityEngine;

public class GetAsyncChallengeReward : Work
{
	private AsyncChallenge challenge;

	private Action callback;

	public GetAsyncChallengeReward(AsyncChallenge challenge, Action callback = null) {
		this.challenge = challenge;
		this.callback = callback;
	}

	// Runs concurrently (do NOT manipulate UnityObjects!)
	override protected void DoInternalWork()
	{
		// DoInUnityThread reads these keys, so it runs only from this completion callback. The
		// callback is moved to the main thread because the reward code calls Unity APIs such as
		// Application.persistentDataPath. The skin images are stream metadata and are fetched
		// separately.
		challenge.EnsureStringMetadata(new string[] {
			Constants.ASYNC_CHALLENGE_CHALLENGED_TIME,
			Constants.ASYNC_CHALLENGE_CHALLENGER_TIME,
			Constants.ASYNC_CHALLENGE_PINKSLIPS,
			Constants.ASYNC_CHALLENGE_CHALLENGED_SKIN_ID,
			Constants.ASYNC_CHALLENGE_CHALLENGER_SKIN_ID,
			Constants.ASYNC_CHALLENGE_CHALLENGED_VEHICLE,
			Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE },
			()=>
			UnityThreading.RunInMainThread( ()=> DoInUnityThread() )
		);
    }

	// Runs on Unity's main thread (safe to manipulate UnityObjects)
	private void DoInUnityThread()
	{
		string ownSkinKey = null;
		string opponentSkinKey = null;
		string ownSkinIdKey = null;
		string opponentSkinIdKey = null;
		string ownVehicleIdKey = null;
		string opponentVehicleIdKey = null;
		// When IsChallenger is true, the own* keys name the challenged side's metadata and the
		// opponent* keys name the challenger side's; otherwise it is the reverse. Win always
		// receives the own* set and Lose the opponent* set.
		if (this.challenge.IsChallenger) {
			ownSkinKey = Constants.ASYNC_CHALLENGE_CHALLENGED_SKIN;
			ownSkinIdKey = Constants.ASYNC_CHALLENGE_CHALLENGED_SKIN_ID;
			ownVehicleIdKey = Constants.ASYNC_CHALLENGE_CHALLENGED_VEHICLE;
			opponentSkinKey = Constants.ASYNC_CHALLENGE_CHALLENGER_SKIN;
			opponentSkinIdKey = Constants.ASYNC_CHALLENGE_CHALLENGER_SKIN_ID;
			opponentVehicleIdKey = Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE;
		} else {
			ownSkinKey = Constants.ASYNC_CHALLENGE_CHALLENGER_SKIN;
			ownSkinIdKey = Constants.ASYNC_CHALLENGE_CHALLENGER_SKIN_ID;
			ownVehicleIdKey = Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE;
			opponentSkinKey = Constants.ASYNC_CHALLENGE_CHALLENGED_SKIN;
			opponentSkinIdKey = Constants.ASYNC_CHALLENGE_CHALLENGED_SKIN_ID;
			opponentVehicleIdKey = Constants.ASYNC_CHALLENGE_CHALLENGED_VEHICLE;
		}
		SocialUser opponent = Singleton<SocialManager>.Instance.GetPlatform(this.challenge.Challenger.PlatformName).GetUser();
		// The times are read by role name, not through the key swap above: ownTime is always the
		// challenger's time. A challenger wins only with a strictly lower time. A challenged
		// player wins on a tie; for example, 61.2 against 61.2 goes to the challenged side.
		float ownTime = float.Parse(this.challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGER_TIME));
		float opponentTime = float.Parse(this.challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGED_TIME));
    	if ((this.challenge.IsChallenger == true && ownTime < opponentTime) || (this.challenge.IsChallenger == false && ownTime >= opponentTime)) {
			Win(ownSkinKey, ownSkinIdKey, ownVehicleIdKey);
		} else {
			Lose(opponentSkinKey, opponentSkinIdKey, opponentVehicleIdKey);
		}
        // Runs once Win or Lose returns; in the pink-slip Win case that is before the skin stream
        // has finished downloading.
        if (this.callback != null) {
            this.callback();
		}
	}

	private void Win(string skinKey, string skinIdKey, string vehicleKey) {
		ScreenLog.Log("WIN REWARD!");
        PlayerDAO playerDAO = new PlayerDAO();
        Player player = new SystemInfoDAO().GetPlayer();
        // Adds twice the prize, so a Prize of 500 adds 1000, and then signals the change with an
        // item event carrying no item.
        player.Money += 2 * challenge.Prize;
        playerDAO.Persist(player);
        EventBus.Instance.Dispacth(this, new ItemBuyedEvent(null));
		// Check prize
		bool pinkSlips = bool.Parse(challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_PINKSLIPS));
        if (!pinkSlips)
        {
            return;   // Work complete
		}
		int vehicleId = -1;
		byte[] skinData = null;
		// Everything in this delegate runs when the skin stream metadata arrives, after Win has
		// already returned.
		challenge.EnsureStreamMetadata(
			skinKey,
			delegate ()
			{
                vehicleId = Int32.Parse(challenge.GetMetadata<string>(vehicleKey));
				skinData = challenge.GetMetadata<byte[]>(skinKey);    // stream metadata
				Skin skin = null;
				VehicleDAO dao = new VehicleDAO();
				// A non-empty image means a custom skin. It is written to persistentDataPath as
				// Challenge<Id>.png and saved as a new zero-price Skin whose ItemPath is the part
				// of the path from "Vehicles/LookAndFeel/" on. Otherwise the stored skin id is
				// looked up, and that skin is granted only if the player does not already own it.
				if (skinData != null && skinData.Length > 0)
				{
					string skinPath = Path.Combine(Application.persistentDataPath, "Vehicles/LookAndFeel/Skins/Challenge" + challenge.Id + ".png");
					File.WriteAllBytes(skinPath, skinData);
					CategoryDAO categoryDAO = new CategoryDAO();
                    skin = new Skin()
                    {
                        Name = "Challenge" + challenge.Id + "Custom",
                        Icon = null,
                        ItemPath = skinPath.Substring(skinPath.IndexOf("Vehicles/LookAndFeel/")),
                        PublishingDate = DateTime.Now,
                        Price = 0f,
                        Category = categoryDAO.GetSkinCategory(),
                        Vehicle = dao.GetVehicle(vehicleId)
                    };
					dao.Persist(skin);
					playerDAO.Persist(new PlayerItem(player, skin));
				}
				else
				{
					int skinId = Int32.Parse(challenge.GetMetadata<string>(skinIdKey));
					skin = dao.GetSkin(skinId);
					if (!playerDAO.IsMyOwn(player, skin))
					{
						playerDAO.Persist(new PlayerItem(player, skin));
					}
				}
				var vehicleItems = dao.GetVehicleItemsByVehicle(skin.Vehicle);
				var newVehicle = skin.Vehicle;
				// The skin's vehicle and each of its items get ID 0 before Persist, and the items
				// are repointed at that vehicle. The player is then given the vehicle with the
				// skin applied.
				newVehicle.ID = 0;
				dao.Persist(newVehicle);
				foreach (var vehicleItem in vehicleItems)
				{
					vehicleItem.ID = 0;
					vehicleItem.Vehicle = newVehicle;
					dao.Persist(vehicleItem);
				}
				playerDAO.Persist(new PlayerItem(player, newVehicle));
				AppliedItem item = new AppliedItem(player, skin, newVehicle);
				playerDAO.Persist(item, false);
			}
		);
	}
	
	private void Lose(string skinKey, string skinIdKey, string vehicleKey) {
		ScreenLog.Log("LOSE REWARD!");
        PlayerDAO playerDAO = new PlayerDAO();
        Player player = new SystemInfoDAO().GetPlayer();
        // Mirrors Win and subtracts twice the prize with no lower bound here; for example, Prize
        // 500 taken from 800 leaves -200.
        player.Money -= 2 * challenge.Prize;
        playerDAO.Persist(player);
        EventBus.Instance.Dispacth(this, new ItemBuyedEvent(null));
		// Check prize
		bool pinkSlips = bool.Parse(challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_PINKSLIPS));
        if (!pinkSlips)
        {
            return;   // Work complete
        }
        VehicleDAO dao = new VehicleDAO();
		int skinId = Int32.Parse(challenge.GetMetadata<string>(skinIdKey));
		Skin skin = dao.GetSkin(skinId);
		// Only skins whose name contains "Custom", as Win creates them, have an image file; the
		// file, the player's ownership and the skin record are all removed. Stock skins are kept,
		// and the staked vehicle's ownership is removed below.
		if (skin.Name.Contains("Custom")) {
			string customSkin = Path.Combine(Application.persistentDataPath, skin.ItemPath);
			File.Delete(customSkin);
			playerDAO.DeletePlayerItem(player, skin);
			dao.Delete(skin);
		}
		int vehicleId = Int32.Parse(challenge.GetMetadata<string>(vehicleKey));
		playerDAO.DeletePlayerItem(player, dao.GetVehicle(vehicleId));
	}
}
