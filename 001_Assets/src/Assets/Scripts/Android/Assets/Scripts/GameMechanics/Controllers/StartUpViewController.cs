/*
 * Chooses the startup path from stored story records. On first run it shows story 3, then asks for
 * a player name and creates that player's data. On later runs it loads the saved player and
 * vehicle. Awake loads the GUI skin and picks the path; ChooseName reaches LoadMainMenu through
 * the name dialog's callback. Both routes start the analytics session and load the player's
 * vehicle, adding random skins when no skin applies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RenreTo.Concurrency;
using RenreTo.GUI;
using RenreTo.Gestures;

public partial class StartUpViewController : MonoBehaviour
{
    void Awake()
    {
        GUIManager.SharedInstance.skin = Resources.Load("GuiFinal/Skin", typeof(GUISkin)) as GUISkin;
        StoryDAO storyDAO = new StoryDAO();
        // Story 3 stored without story 4 means an earlier run stopped before LoadMainMenu saved
        // story 4. Story 3 is removed so the whole intro runs again.
        if (storyDAO.GetStory(4) == null && storyDAO.GetStory(3) != null)
        {
            storyDAO.Remove(storyDAO.GetStory(3));
        }

        if (storyDAO.GetStory(3) == null)
        {
            NewStoryDialog.Show(3, 0.5f, delegate(int pageindex)
            {
                // Only a negative page index from the dialog saves story 3 and moves on to naming;
                // other values do nothing here.
                if (pageindex < 0)
                {
 					Story story = new Story(3);
                    storyDAO.Persist(story);
					ChooseName();
                }
            });
        }
        else
        {
            LoadUser();
        }
    }

    /// <summary>
    /// Applies the stored language, if any, before the name dialog; LoadMainMenu receives the
    /// entered name. Exceptions go to the screen log instead of propagating.
    /// </summary>
    private void ChooseName()
    {
        try
        {
            SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
            SystemInfo systemInfo = systemInfoDAO.GetSystemInfo();
            if (systemInfo != null)
            {
                Localize.Instance.CurrentLanguage = systemInfo.Language;
            }

            ChooseNameDialog.Show("PLAYER NAME", LoadMainMenu);
        }
        catch (Exception ex)
        {
            ScreenLog.Error(ex.Message);
            ScreenLog.Error(ex.StackTrace);
        }
    }

    /// <summary>
    /// Returning-player route. A missing player or game info throws inside the try and is only
    /// logged.
    /// </summary>
    private void LoadUser()
    {
        try
        {
            ItemDAO itemDAO = new ItemDAO();
            itemDAO.CheckLoanDeadlines();

            SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
            Player player = systemInfoDAO.GetPlayer();

            GameInfoDAO gameInfoDAO = new GameInfoDAO();
            GameInfo gameInfo = new GameInfoDAO().GetGameInfo();

            // On a device whose ID differs from the stored one, the ad-removal flag and daily
            // counter are reset, the session time is set to now, and the new ID is saved.
            if (!gameInfo.DeviceID.Equals(UnityEngine.SystemInfo.deviceUniqueIdentifier))
            {
                gameInfo.RemoveAdvertising = false;
                gameInfo.DeviceID = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                gameInfo.LastSession = DateTime.Now;
                gameInfo.Daily = 0;
                gameInfoDAO.Persist(gameInfo);
            }

            CategoryDAO categoryDAO = new CategoryDAO();
            Item appliedItem = new PlayerDAO().GetAppliedItemByCategory(player, player.Vehicle, categoryDAO.GetSkinCategory());
            RusherFlurry.SharedInstance.StartSession();

            GameObject body;
            GameObject car = VehicleLoader.LoadVehicle(player.Vehicle, out body);
            if (car != null)
            {
                VehicleLoader.LoadWheels(player, player.Vehicle, car);
                // With no applied skin item the car gets RandomSkins. Otherwise the skin is loaded
                // and GameStartEvent is sent, so that event is dispatched only on this branch.
                if (appliedItem == null)
                {
                    car.AddComponent<RandomSkins>();
                }
                else
                {
                    VehicleLoader.LoadVehicleSkin(appliedItem, true);
                    EventBus.Instance.Dispacth(this, new GameStartEvent());
                }
            }
        }
        catch (Exception ex)
        {
            ScreenLog.Error(ex.Message);
            ScreenLog.Error(ex.StackTrace);
        }
    }

    /// <summary>
    /// Creates a new player's data: the given name, 15000 money, the first vehicle, a SystemInfo
    /// record if none exists, and owned-item records for the vehicle and the first race.
    /// </summary>
    private void LoadMainMenu(string playerName)
    {
        RaceDAO raceDAO = new RaceDAO();
        PlayerDAO playerDAO = new PlayerDAO();
        VehicleDAO vehicleDAO = new VehicleDAO();
        SystemInfoDAO systemInfoDAO = new SystemInfoDAO();

        Player player = systemInfoDAO.GetPlayer();
        player.Name = playerName;
        player.Money = 15000;
        player.Vehicle = vehicleDAO.GetFirstVehicle();

        playerDAO.Persist(player);

        SystemInfo systemInfo = systemInfoDAO.GetSystemInfo();
        if (systemInfo == null)
        {
            systemInfo = new SystemInfo();
            systemInfo.Player = player;
            systemInfo.Language = Application.systemLanguage;
            systemInfoDAO.Persist(systemInfo);
        }

        GameInfoDAO gameInfoDAO = new GameInfoDAO();
        GameInfo gameInfo = gameInfoDAO.GetGameInfo();
        // LastSession is set to now only while it still equals the fixed value compared below.
        if (gameInfo != null)
        {
            // Daily bonus is granted only once for the first initial gameplay (not local cached versions)
            if (gameInfo.LastSession.Equals(DateTime.Parse("07/03/2014 11:30:46")))
            {
                gameInfo.LastSession = DateTime.Now;
                gameInfoDAO.Persist(gameInfo);
            }
        }

        PlayerItem playerItem = new PlayerItem(player, player.Vehicle);
        playerDAO.Persist(playerItem);

        Race race = raceDAO.GetFirstRace();
        if (race != null)
        {
            playerDAO.Persist(new PlayerItem(player, race));
        }

        // systemInfo is not null here, because it was either loaded or just created.
        Localize.Instance.CurrentLanguage = systemInfo.Language;
        RusherFlurry.SharedInstance.StartSession();

        GameObject body;
        GameObject car = VehicleLoader.LoadVehicle(player.Vehicle, out body);
        if (car != null)
        {
            StoryDAO storyDAO = new StoryDAO();
            // Saving story 4 after a negative page index stops Awake from removing story 3, so
            // later runs take the LoadUser route. Base wheels and random skins are applied at the
            // same point.
            if (storyDAO.GetStory(4) == null)
            {
                NewStoryDialog.Show(4, 0.5f, delegate(int pageindex)
                {
                    if (pageindex < 0)
                    {
                        Story story = new Story(4);
                        storyDAO.Persist(story);

                        VehicleLoader.LoadBaseWheels(player.Vehicle, car);
                        car.AddComponent<RandomSkins>();
                    }
                });
            }
        }
    }
}
