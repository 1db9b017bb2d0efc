/*
 * Handles store packs: it finds pack items, checks which packs the player owns, and grants a
 * bought pack's contents through the other DAOs. MakeMeWithThepack picks a grant routine by pack
 * name. Each grant routine first updates achievements and the leaderboard, then grants the
 * contents only if the player does not yet own the pack. Higher packs call the lower ones first:
 * black calls platinum, platinum calls gold, and black also calls the car grant. The player is
 * always reloaded from SystemInfoDAO rather than passed in.
 */
using System.Collections.Generic;
public class StoreDAO
{
    private ItemDAO itemDAO;
    private static Dictionary<string, int> hs;
    public StoreDAO()
    {
        this.itemDAO = new ItemDAO();
    }
    /// <summary>
    /// Opens its own DBManager for this call. The pack item is the one whose icon value ends in a
    /// bar followed by the product id.
    /// </summary>
    public Item GetPack(string productId)
    {
        RenreTo.Persistence.DBManager dBManager = new RenreTo.Persistence.DBManager(Singleton<Updater>.Instance, false);
        dBManager.Connect(Constants.RUSHER_DB);
        // Doubles single quotes so the id can sit inside the single-quoted LIKE literal.
        string safeProductId = productId == null ? null : productId.Replace("'", "''");
        DBItem dBItem = dBManager.FindOne<DBItem>("icon like '%|" + safeProductId + "'");
        DBCategory dBCategory = dBManager.FindOne<DBCategory>("id = " + dBItem.CategoryId);
        Item result = new Item(dBItem)
        {
            Category = new Category(dBCategory)
        };
        dBManager.Disconnect();
        return result;
    }
    public Item GetPackByID(int id)
    {
        // Returns the item only when its category is the store category, and null otherwise.
        Item item = this.itemDAO.GetItem(id);
        if (item.Category.Id == new CategoryDAO().GetStoreCategory().Id)
        {
            return item;
        }
        return null;
    }
    public List<Item> GetAllPacks()
    {
        return this.itemDAO.GetItems(new CategoryDAO().GetStoreCategory());
    }
    public bool IsGold()
    {
        return this.IsMy("GOLD Experience");
    }
    public bool IsPlatinum()
    {
        return this.IsMy("PLATINUM Experience");
    }
    public bool IsBlack()
    {
        return this.IsMy("BLACK Experience");
    }
    public bool IsMy(string itemName)
    {
        // Loads the current player and checks whether the player owns the item with that name.
        PlayerDAO playerDAO = new PlayerDAO();
        Player player = new SystemInfoDAO().GetPlayer();
        return playerDAO.IsMyOwn(player, this.itemDAO.GetItemByName(itemName));
    }
    public void MakeMeWithThepack(string packName)
    {
        // Any other pack name does nothing.
        switch (packName)
        {
            case "GOLD Experience":
                this.MakeMeGold();
                break;
            case "PLATINUM Experience":
                this.MakeMePlatinum();
                break;
            case "BLACK Experience":
                this.MakeMeBlack();
                break;
            case "Silverback Materia":
                this.MakeMeWithTheCar();
                break;
        }
    }
    private void MakeMeGold()
    {
        // Achievement 17 is set to 100 and achievement 24 gains 3.45 only when 17 was not yet
        // achieved. The leaderboard gain below happens on every call.
        if (!Singleton<AchievementManager>.Instance.IsAchieved(17))
        {
            Singleton<AchievementManager>.Instance.SetProgress(17, 100.0);
            Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
        }
        Singleton<LeaderboardManager>.Instance.Increment(1, 2500L);
        // IsConsumablePack returns false for this name, so only ownership of the GOLD item decides
        // whether the pack is granted.
        if (!this.IsGold() && !this.IsConsumablePack("GOLD Experience"))
        {
            PlayerDAO playerDAO = new PlayerDAO();
            Player player = new SystemInfoDAO().GetPlayer();
            playerDAO.Persist(new PlayerItem(player, this.itemDAO.GetItemByName("GOLD Experience")));
        }
    }
    private void MakeMePlatinum()
    {
        // On each call the leaderboard grows by 5000. When gold is not yet owned, the nested
        // MakeMeGold adds its own 2500.
        if (!Singleton<AchievementManager>.Instance.IsAchieved(16))
        {
            Singleton<AchievementManager>.Instance.SetProgress(16, 100.0);
            Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
        }
        Singleton<LeaderboardManager>.Instance.Increment(1, 5000L);
        if (!this.IsPlatinum() && !this.IsConsumablePack("PLATINUM Experience"))
        {
            PlayerDAO playerDAO = new PlayerDAO();
            Player player = new SystemInfoDAO().GetPlayer();
            if (!this.IsGold())
            {
                this.MakeMeGold();
            }
            RaceDAO raceDAO = new RaceDAO();
            // Any race mode still at state 0 is raised to 1. Modes already above 0 keep their
            // value. This covers only the races that GetRaces returns, that is races with a route,
            // a place and a town.
            foreach (Race current in raceDAO.GetRaces())
            {
                if (current.SimpleRaceModeState == 0)
                {
                    current.SimpleRaceModeState = 1;
                }
                if (current.TimeTrialModeState == 0)
                {
                    current.TimeTrialModeState = 1;
                }
                if (current.EliminationModeState == 0)
                {
                    current.EliminationModeState = 1;
                }
                if (current.ChallengeModeState == 0)
                {
                    current.ChallengeModeState = 1;
                }
                raceDAO.Persist(current);
            }
            VehicleDAO vehicleDAO = new VehicleDAO();
            List<Vehicle> vehicles = vehicleDAO.GetVehicles();
            // Every vehicle is marked as buyable, and every town is then enabled.
            foreach (Vehicle current2 in vehicles)
            {
                current2.CanBeBuyed = true;
                vehicleDAO.Persist(current2);
            }
            this.EnableAllTowns();
            playerDAO.Persist(new PlayerItem(player, this.itemDAO.GetItemByName("PLATINUM Experience")));
            StoryDAO storyDAO = new StoryDAO();
            // Adds stories 10 to 15 where they do not exist yet and leaves existing ones
            // untouched.
            for (int i = 10; i <= 15; i++)
            {
                Story story = new Story(i);
                if (storyDAO.GetStory(i) == null)
                {
                    storyDAO.Persist(story);
                }
            }
            // Called last, after all the rows above have been written.
            Race.LoadAllAsync();
        }
    }
    private void EnableAllTowns()
    {
        TownDAO townDAO = new TownDAO();
        List<Town> towns = townDAO.GetTowns();
        foreach (Town current in towns)
        {
            current.Enabled = true;
            townDAO.Persist(current);
        }
    }
    private void MakeMeBlack()
    {
        // For a player with no packs, one call raises leaderboard 1 by 10000 + 5000 + 2500 = 17500
        // through the nested calls. Achievement 24 gains 3.45 for each of achievements 15, 16, 17
        // and 19, which is 13.8 in total.
        if (!Singleton<AchievementManager>.Instance.IsAchieved(15))
        {
            Singleton<AchievementManager>.Instance.SetProgress(15, 100.0);
            Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
        }
        Singleton<LeaderboardManager>.Instance.Increment(1, 10000L);
        if (!this.IsBlack() && !this.IsConsumablePack("BLACK Experience"))
        {
            PlayerDAO playerDAO = new PlayerDAO();
            Player player = new SystemInfoDAO().GetPlayer();
            if (!this.IsPlatinum())
            {
                this.MakeMePlatinum();
            }
            this.MakeMeWithTheCar();
            VehicleDAO vehicleDAO = new VehicleDAO();
            List<Vehicle> vehicles = vehicleDAO.GetVehicles();
            CategoryDAO categoryDAO = new CategoryDAO();
            // For each vehicle the player gets the vehicle itself, every item in the five
            // improvement categories, and every skin.
            foreach (Vehicle current in vehicles)
            {
                if (!playerDAO.IsMyOwn(player, current))
                {
                    playerDAO.Persist(new PlayerItem(player, current));
                }
                this.BuyAllImprovementsOfCategory(playerDAO, player, current, categoryDAO.GetNitroCategory());
                this.BuyAllImprovementsOfCategory(playerDAO, player, current, categoryDAO.GetGearboxCategory());
                this.BuyAllImprovementsOfCategory(playerDAO, player, current, categoryDAO.GetSuspensionCategory());
                this.BuyAllImprovementsOfCategory(playerDAO, player, current, categoryDAO.GetWheelCategory());
                this.BuyAllImprovementsOfCategory(playerDAO, player, current, categoryDAO.GetEngineCategory());
                this.BuyAllSkins(playerDAO, player, current);
            }
            this.BuyAllVinyls(playerDAO, player, categoryDAO.GetVinylsCategories());
            // After the items are granted, Xp is set to 99 and the player row is saved before the
            // BLACK item is recorded.
            player.Xp = 99;
            playerDAO.Persist(player);
            playerDAO.Persist(new PlayerItem(player, this.itemDAO.GetItemByName("BLACK Experience")));
            playerDAO.CleanLoans();
        }
    }
    /// <summary>
    /// Each improvement the player lacks is both recorded as owned and applied to the vehicle with
    /// the false flag. Items the player already owns are not re-applied.
    /// </summary>
    private void BuyAllImprovementsOfCategory(PlayerDAO playerDAO, Player player, Vehicle vehicle, Category category)
    {
        VehicleDAO vehicleDAO = new VehicleDAO();
        List<Item> itemsByVehicleAndCategory = vehicleDAO.GetItemsByVehicleAndCategory(vehicle, category);
        foreach (Item current in itemsByVehicleAndCategory)
        {
            if (!playerDAO.IsMyOwn(player, current))
            {
                playerDAO.Persist(new PlayerItem(player, current));
                playerDAO.Persist(new AppliedItem(player, current, vehicle), false);
            }
        }
    }
    private void BuyAllSkins(PlayerDAO playerDAO, Player player, Vehicle vehicle)
    {
        VehicleDAO vehicleDAO = new VehicleDAO();
        List<Skin> vehicleSkins = vehicleDAO.GetVehicleSkins(vehicle);
        foreach (Skin current in vehicleSkins)
        {
            if (!playerDAO.IsMyOwn(player, current))
            {
                playerDAO.Persist(new PlayerItem(player, current));
            }
        }
        // The first skin in the list is applied to the vehicle whether or not it was just granted.
        playerDAO.Persist(new AppliedItem(player, vehicleSkins[0], vehicle), true);
    }
    private void BuyAllVinyls(PlayerDAO playerDAO, Player player, List<Category> VinylsCategories)
    {
        // Grants every item in every vinyl category that the player does not already own.
        ItemDAO itemDAO = new ItemDAO();
        foreach (Category current in VinylsCategories)
        {
            List<Item> items = itemDAO.GetItems(current);
            foreach (Item current2 in items)
            {
                if (!playerDAO.IsMyOwn(player, current2))
                {
                    playerDAO.Persist(new PlayerItem(player, current2));
                }
            }
        }
    }
    private void MakeMeWithTheCar()
    {
        if (!Singleton<AchievementManager>.Instance.IsAchieved(19))
        {
            Singleton<AchievementManager>.Instance.SetProgress(19, 100.0);
            Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
        }
        PlayerDAO playerDAO = new PlayerDAO();
        Player player = new SystemInfoDAO().GetPlayer();
        // The check uses the Silverback Materia pack item, not the vehicle. Once it passes, the
        // vehicle named "Silverback Materia MG" is made buyable and granted along with the pack
        // item, and its first skin is granted and applied.
        if (!playerDAO.IsMyOwn(player, this.itemDAO.GetItemByName("Silverback Materia")) && !this.IsConsumablePack("Silverback Materia"))
        {
            VehicleDAO vehicleDAO = new VehicleDAO();
            Vehicle vehicleByName = vehicleDAO.GetVehicleByName("Silverback Materia MG");
            vehicleByName.CanBeBuyed = true;
            vehicleDAO.Persist(vehicleByName);
            playerDAO.Persist(new PlayerItem(player, vehicleByName));
            playerDAO.Persist(new PlayerItem(player, this.itemDAO.GetItemByName("Silverback Materia")));
            Skin skin = vehicleDAO.GetVehicleSkins(vehicleByName)[0];
            playerDAO.Persist(new PlayerItem(player, skin));
            playerDAO.Persist(new AppliedItem(player, skin, vehicleByName), true);
        }
    }
    public bool IsConsumablePack(string packName)
    {
        // Returns true for any name other than the four pack names handled above.
        return !packName.Equals("GOLD Experience") && !packName.Equals("PLATINUM Experience") && !packName.Equals("BLACK Experience") && !packName.Equals("Silverback Materia");
    }
}
