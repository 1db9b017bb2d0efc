/*
 * Reads and writes player data in the Constants.RUSHER_DB database through one DBManager: players,
 * the items they own, the items applied to each of their vehicles, their races and their loan
 * deadlines. Each method brackets its queries with Connect and Disconnect, and the early-return
 * branches disconnect as well, so callers never handle the connection. Several methods call other
 * lookups (GetPlayer, GetPlayerRaces, GetAppliedItemByCategory, VehicleDAO, CategoryDAO) that
 * connect and disconnect on their own. Filters and raw SQL are built by concatenating ids, and the
 * DB* rows returned are wrapped in model objects such as Player, Item, VehicleItem and Race.
 */
using System;
using System.Collections.Generic;
using RenreTo.Persistence;
using UnityEngine;

public class PlayerDAO
{
    /// <summary>
    /// Shared by every method of this DAO; it is connected and disconnected within each call rather
    /// than held open between calls.
    /// </summary>
    private DBManager db;

    public PlayerDAO()
    {
        db = new DBManager(Singleton<Updater>.Instance, false);
    }

	public List<Player> GetPlayers()
	{
		db.Connect(Constants.RUSHER_DB);

		var dbPlayers = db.FindAll<DBPlayer>();
		var players = new List<Player>();
		// A null result from FindAll is treated as no players, giving an empty list.
		if (dbPlayers != null)
		{
    		foreach (DBPlayer dbp in dbPlayers)
    		{
                // Each player is reloaded by id so that it also gets its vehicle; GetPlayer
                // connects and disconnects on its own for every player in this loop.
                players.Add(GetPlayer(dbp.Id));
    		}
		}
        db.Disconnect();
        return players;
	}

    public Player GetPlayer(int playerId)
    {
        db.Connect(Constants.RUSHER_DB);

        var dbPlayer = db.FindOne<DBPlayer>("id = " + playerId);
        if (dbPlayer == null)
        {
            db.Disconnect();
            return null;
        }

        // The vehicle row and its item row are both looked up by the player's VehicleId, so the
        // two share an id.
        var dbVehicle = db.FindOne<DBVehicle>("id = " + dbPlayer.VehicleId);
        var dbVehicleItem = db.FindOne<DBItem>("id = " + dbPlayer.VehicleId);

        var player = new Player(dbPlayer);
        // The Vehicle is attached only when both rows exist; otherwise the player is returned with
        // no vehicle.
        if (dbVehicle != null && dbVehicleItem != null)
        {
            player.Vehicle = new Vehicle(dbVehicle, dbVehicleItem);
        }
        
        db.Disconnect();

        return player;
    }

    public Player GetPlayerByNick(string playerNick)
    {
        // A null or empty nick returns null without touching the database.
        if (playerNick == null || playerNick.Equals(string.Empty))
        {
            return null;
        }

        db.Connect(Constants.RUSHER_DB);

        // Double quotes are doubled to fit inside the quoted SQL string, so a nick a"b becomes
        // name = "a""b".
        var dbPlayer = db.FindOne<DBPlayer>(@"name = """ + playerNick.Replace("\"", "\"\"") + @"""");
        if (dbPlayer == null)
        {
            db.Disconnect();
            return null;
        }
        
        db.Disconnect();

        return new Player(dbPlayer);
    }

    /// <summary>
    /// Picks up to count distinct players other than the given one and gives each a random vehicle
    /// near the given vehicle's position in the vehicle list.
    /// </summary>
    public List<Player> GetRandomPlayers(Player player, Vehicle vehicle, int minVehicleffset, int maxVehicleOffset, int count)
    {
        var vehicleDAO = new VehicleDAO();
        var players = GetPlayers();
        var vehicles = vehicleDAO.GetVehicles();
        // List.IndexOf returns -1 when the vehicle is not in the list, which moves the vehicle
        // window down to index 0.
        var currentVehicleIndex = vehicles.IndexOf(vehicle);
        
        var rndPlayers = new List<Player>();

        // The loop ends once count players are picked or only the given player is left; picked
        // players are removed, so none is chosen twice, and the given player is never removed.
        while (rndPlayers.Count < count && players.Exists(p => p.Id != player.Id))
        {
            var rndPlayer = players[UnityEngine.Random.Range(0, players.Count)];
            if (rndPlayer.Id != player.Id)
            {
                players.Remove(rndPlayer);
                rndPlayers.Add(rndPlayer);
                // Random.Range with ints excludes its upper bound; with index 3, offsets 1 and 2
                // and 10 vehicles the range is Max(3,0)=3 to Min(6,10)=6, so indexes 3 to 5.
                rndPlayer.Vehicle = vehicles[UnityEngine.Random.Range(Mathf.Max(currentVehicleIndex + minVehicleffset - 1, 0), Mathf.Min(currentVehicleIndex + maxVehicleOffset + 1, vehicles.Count))];
            } 
        }

        return rndPlayers;
    }

    public List<Item> GetPlayerItems(Player player, Category category)
    {
        if (player == null || category == null)
        {
            return new List<Item>();
        }

        db.Connect(Constants.RUSHER_DB);

        // EXISTS keeps only items of this category that the player has a DBPlayerItem row for.
        var dbItems = db.Find<DBItem>("SELECT DBItem.* FROM DBItem WHERE EXISTS (SELECT * FROM DBPlayerItem WHERE playerId = " + player.Id + " AND DBItem.id = DBPlayerItem.itemId) AND DBItem.categoryId = " + category.Id);
        // The category is converted to a row and back, so each item gets its own Category
        // instance.
        var dbCategory = new DBCategory(category);

        var items = new List<Item>();
        foreach (DBItem dbi in dbItems)
        {
            Item i = new Item(dbi);
            i.Category = new Category(dbCategory);
            items.Add(i);
        }

        db.Disconnect();

        return items;
    }

    public List<Item> GetNotPurchasedItems(Category category, Player player)
    {
        db.Connect(Constants.RUSHER_DB);

        // The NOT EXISTS form gives the category's items that the player has no DBPlayerItem row
        // for.
        var dbItems = db.Find<DBItem>("SELECT DBItem.* FROM DBItem WHERE NOT EXISTS (SELECT * FROM DBPlayerItem WHERE playerId = " + player.Id + " AND DBItem.id = DBPlayerItem.itemId) AND DBItem.categoryId = " + category.Id);
        var dbCategory = new DBCategory(category);

        var items = new List<Item>();
        foreach (DBItem dbi in dbItems)
        {
            Item i = new Item(dbi);
            i.Category = new Category(dbCategory);
            items.Add(i);
        }

        db.Disconnect();

        return items;
    }

    public List<VehicleItem> GetAppliedVehicleItems(Player player, Vehicle vehicle)
    {
        db.Connect(Constants.RUSHER_DB);

        // For each applied row the method follows vehicle item, then item, then category, and
        // skips the entry when any link is missing.
        var appliedItemList = db.FindAll<DBAppliedItem>("playerId = " + player.Id + " AND vehicleId = " + vehicle.ID);
        var vehicleItems = new List<VehicleItem>();


        if (appliedItemList == null)
        {
            db.Disconnect();
            return vehicleItems;
        }

        foreach (DBAppliedItem ai in appliedItemList)
        {
            DBVehicleItem vi = db.FindOne<DBVehicleItem>(" id = " + ai.ItemId);
            if (vi == null) {
                continue;
            }
            // The vehicle item and its item row share an id, so vi.Id selects the DBItem.
            DBItem i = db.FindOne<DBItem>(" id = " + vi.Id);
            if(i == null) {
                continue;
            }
            DBCategory c = db.FindOne<DBCategory>(" id = " + i.CategoryId);
            if(c == null) {
                continue;
            }

            VehicleItem vehicleItem = new VehicleItem(vi, i);
            vehicleItem.Category = new Category(c); //get from category
            vehicleItems.Add(vehicleItem);

        }

        db.Disconnect();

        return vehicleItems;
    }

    public List<VehicleItem> GetPlayerVehicleItems(Player player, Vehicle vehicle)
    {
        db.Connect(Constants.RUSHER_DB);

        // The join keeps only owned items that are vehicle items of this vehicle; each one is then
        // completed the same way as in GetAppliedVehicleItems.
        var appliedItemList = db.FindAll<DBPlayerItem>(" SELECT DBPlayerItem.* FROM DBPlayerItem INNER JOIN DBVehicleItem ON DBPlayerItem.itemId = DBVehicleItem.id WHERE DBPlayerItem.playerId = " + player.Id + " AND DBVehicleItem.vehicleId = " + vehicle.ID);
        var vehicleItems = new List<VehicleItem>();


        if (appliedItemList == null)
        {
            db.Disconnect();
            return vehicleItems;
        }

        foreach (DBPlayerItem ai in appliedItemList)
        {
            DBVehicleItem vi = db.FindOne<DBVehicleItem>(" id = " + ai.ItemId);
            if (vi == null)
            {
                continue;
            }
            DBItem i = db.FindOne<DBItem>(" id = " + ai.ItemId);
            if (i == null)
            {
                continue;
            }
            DBCategory c = db.FindOne<DBCategory>(" id = " + i.CategoryId);
            if (c == null)
            {
                continue;
            }

            VehicleItem vehicleItem = new VehicleItem(vi, i);
            vehicleItem.Category = new Category(c); //get from category
            vehicleItems.Add(vehicleItem);

        }

        db.Disconnect();

        return vehicleItems;
    }

    public List<AppliedItem> GetAppliedItems(Player player, Vehicle vehicle)
    {
        db.Connect(Constants.RUSHER_DB);

        var appliedItemList = db.FindAll<DBAppliedItem>("playerId = " + player.Id + " AND vehicleId = " + vehicle.ID);
        var appliedItems = new List<AppliedItem>();

        if (appliedItemList == null )
        {
            db.Disconnect();
            return appliedItems;
        }

        foreach (DBAppliedItem ai in appliedItemList)
        {
            AppliedItem appliedItem = new AppliedItem();
            appliedItem.Player = player;
            appliedItem.Vehicle = vehicle;

            DBItem item = db.FindOne<DBItem>("id = " + ai.ItemId);
            appliedItem.Item = new Item(item);
            // CategoryDAO uses its own DBManager, so this lookup does not touch this method's
            // connection.
            appliedItem.Item.Category = new CategoryDAO().GetCategory(item.CategoryId);
            
            appliedItems.Add(appliedItem);
        }

        db.Disconnect();

        return appliedItems;
    }

    public bool IsItemApplied(Player player, Vehicle vehicle, Item item)
    {
        db.Connect(Constants.RUSHER_DB);

        // An applied row matching player, item and vehicle at once means the item is applied.
        var appliedItem = db.FindOne<DBAppliedItem>("playerId = " + player.Id + " AND itemId = " + item.ID + " AND vehicleId = " + vehicle.ID);

        db.Disconnect();

        if (appliedItem == null)
        {
            return false;
        }
        
        return true;

    }

    public Skin GetAppliedSkin(Player player, Vehicle vehicle)
    {
        db.Connect(Constants.RUSHER_DB);

		// Skins are found through the category with this fixed name; if that category is absent,
		// no skin can be applied and null is returned.
		var dbCategory = db.FindOne<DBCategory>(@"name = ""LookAndFeel/Skins""");
        if (dbCategory == null)
        {
            db.Disconnect();
            return null;
        }

		var dbItem = db.FindOne<DBItem>("SELECT DBItem.* FROM DBAppliedItem INNER JOIN DBVehicle ON DBAppliedItem.vehicleId = DBVehicle.id INNER JOIN DBItem ON DBAppliedItem.itemId = DBItem.id WHERE DBItem.categoryId = " + dbCategory.Id + " AND DBVehicle.id = " + vehicle.ID + " AND DBAppliedItem.playerId = " + player.Id);
		if (dbItem == null)
		{
		    db.Disconnect();
		    return null;
		}

        // The skin row shares its id with the applied item, so dbItem.Id selects it.
        var dbSkin = db.FindOne<DBSkin>(" id = " + dbItem.Id);
        if (dbSkin == null)
        {
            db.Disconnect();
            return null;
        }

        var skin = new Skin(dbItem, dbSkin);
        skin.Vehicle = vehicle;

        db.Disconnect();

        return skin;
    }

    public Item GetAppliedItemByCategory(Player player, Vehicle vehicle, Category category)
    {
        if (category == null)
        {
            return null;
        }
        
        db.Connect(Constants.RUSHER_DB);

        // FindOne yields a single applied item of this category for this player and vehicle.
        var dbItem = db.FindOne<DBItem>("SELECT DBItem.* FROM DBAppliedItem INNER JOIN DBItem on DBAppliedItem.itemId = DBItem.id INNER JOIN DBVehicle on DBAppliedItem.vehicleId = DBVehicle.id WHERE DBItem.categoryId = " + category.Id + " AND DBVehicle.id = " + vehicle.ID + " AND DBAppliedItem.playerId = " + player.Id);
		if(dbItem == null)
		{
		    db.Disconnect();
            return null;
        }

        db.Disconnect();

        // The returned Item carries the category object passed in rather than one reloaded from
        // the database.
        return new Item(dbItem) { Category = category};
    }

    public List<Race> GetPlayerRaces(Player player)
    {
        if(player == null)
        {
            return new List<Race>();
        }
        
        db.Connect(Constants.RUSHER_DB);
        // Only owned races with a non-empty route are returned, in the order of their "order"
        // column; a race row shares its id with its item row.
        var dbRaces = db.Find<DBRace>("SELECT T.* FROM DBPlayerItem AS PI INNER JOIN DBRace AS T ON (PI.itemId = T.id) WHERE PI.playerId = " + player.Id + " AND  route != \"\" ORDER BY T.\"order\"");
        var races = new List<Race>();
        foreach (DBRace dbr in dbRaces)
        {
            DBItem dbi = db.FindOne<DBItem>("id = " + dbr.Id);
            DBPlace dbp = db.FindOne<DBPlace>("id = " + dbr.PlaceId);
            // Races without a place row are skipped; the item row is not checked.
            if (dbp == null) {
                continue;
            }
            Race race = new Race(dbi, dbr, new VehicleDAO().GetVehicle(dbr.VehicleId));
            race.Place = new Place(dbp);
            races.Add(race);
        }
        db.Disconnect();
        return races;
    }

    public float GetMoney(int playerId)
    {
        // GetPlayer loads the whole player, vehicle included; a missing player yields 0, the same
        // value as an empty balance.
        Player player = GetPlayer(playerId);
        if (player == null)
        {
            return 0;
        }

        return player.Money;
    }

    public bool IsMyOwn(Player player, Item item)
    {
        // A free item counts as owned without a database query.
        if (item.Price == 0)
        {
            return true;
        }
        
        db.Connect(Constants.RUSHER_DB);

        DBPlayerItem playerItem = db.FindOne<DBPlayerItem>("playerId = " + player.Id + " AND itemId = " + item.ID);
        
        db.Disconnect();

        return playerItem != null;
    }

    public void CleanLoans()
    {
        db.Connect(Constants.RUSHER_DB);
        // Clears loanDeadline on every DBPlayerItem row, for all players at once.
        db.ExecuteDDL("update DBPlayerItem set loanDeadline = '';");
        db.Disconnect();
    }

    public int GetRacesFlag (Player player)
    {
        var races = GetPlayerRaces(player);
        var flags = 0;

        // Each race sets the bit for its Order masked to 0 to 31; orders 0, 2 and 33 set bits 0, 2
        // and 1, giving 7.
        races.ForEach(r => flags |= 1 << (r.Order & 0x1f));

        return flags;
    }

    /***
     * PERSIST METHODS
     */

    public void Persist(Player player)
    {
        db.Connect(Constants.RUSHER_DB);
        try
        {
            var dbPlayer = new DBPlayer(player);
            db.InsertOrUpdate(dbPlayer);
            // The id is copied back from the row after InsertOrUpdate, so the model carries the
            // row's key.
            player.Id = dbPlayer.Id;
        }
        catch (Exception)
        {
            // Disconnects before rethrowing, so the caller still gets the exception.
            db.Disconnect();
            throw;
        }
        
        db.Disconnect();
    }

    public void Persist(PlayerItem playerItem)
    {
        db.Connect(Constants.RUSHER_DB);

        var dbPlayerItem = new DBPlayerItem(playerItem);

        try
        {
            db.InsertOrUpdate(dbPlayerItem);
        }
        finally
        {
            db.Disconnect();
        }
    }

    public void Persist(AppliedItem appliedItem, bool deleteOldItem = false)
    {
        if (appliedItem == null || appliedItem.Player == null || appliedItem.Item == null || appliedItem.Vehicle == null ||
            appliedItem.Item.Category == null)
        {
            return;
        }

        AppliedItem deletedItem = null;
        if (deleteOldItem)
        {
            deletedItem = new AppliedItem();
            // This lookup runs before Connect because GetAppliedItemByCategory connects and ends
            // with Disconnect on the same db, which would close this method's connection if called
            // inside it.
            deletedItem.Item = this.GetAppliedItemByCategory(appliedItem.Player, appliedItem.Vehicle, appliedItem.Item.Category);
            deletedItem.Player = appliedItem.Player;
            deletedItem.Vehicle = appliedItem.Vehicle;
        }

        db.Connect(Constants.RUSHER_DB);
        try
        {
            // The old applied item is deleted only when one was found in the same category; the
            // new one is inserted either way.
            if (deletedItem != null && deletedItem.Item != null)
            {
                db.Delete(new DBAppliedItem(deletedItem));
            }
            db.Insert(new DBAppliedItem(appliedItem));
        }
        finally
        {
            db.Disconnect();
        }
    }

    /***
     * DELETE METHODS
     */

    public void DeleteAppliedItem(AppliedItem appliedItem)
    {
        db.Connect(Constants.RUSHER_DB);
        try
        {
            db.Delete(new DBAppliedItem(appliedItem));
        }
        finally
        {
            db.Disconnect();
        }
    }

    public void DeleteAppliedItems(Player player, Item vehicle)
    {
        db.Connect(Constants.RUSHER_DB);
        try
        {
            // Despite its Item type, the vehicle argument supplies the vehicle id; every applied
            // item of the player on that vehicle is removed.
            db.Delete<DBAppliedItem>(" playerId = " + player.Id + " AND vehicleId = " + vehicle.ID);
        }
        finally
        {
            db.Disconnect();
        }
    }

    public void DeleteAppliedItem (Player player, Item vehicle, Category category)
    {
        db.Connect(Constants.RUSHER_DB);
        try
        {
            // Errors here are logged and swallowed instead of reaching the caller.
            db.ExecuteDDL("DELETE FROM DBAppliedItem WHERE itemId IN (SELECT id FROM DBAppliedItem inner join DBItem on DBAppliedItem.itemId = DBItem.id WHERE DBItem.categoryId = " + category.Id + " AND DBAppliedItem.vehicleId = " + vehicle.ID + " AND DBAppliedItem.playerId = " + player.Id + ")");
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        finally
        {
            db.Disconnect();
        }
    }

    public void DeleteAppliedItemByCategory(Category category)
    {
        db.Connect(Constants.RUSHER_DB);
        try
        {
            // Removes applied items of this category for all players and vehicles.
            db.ExecuteDDL("DELETE FROM DBAppliedItem WHERE itemId IN (SELECT id FROM DBItem WHERE categoryId = " + category.Id +" )");
        }
        finally
        {
            db.Disconnect();
        }
    }

    public void DeletePlayerItem(Player player, Item item)
    {
        db.Connect(Constants.RUSHER_DB);
        try
        {
            db.Delete<DBPlayerItem>(" playerId = " + player.Id + " AND itemId = " + item.ID);
        }
        finally
        {
            db.Disconnect();
        }
    }

    public void DeletePlayerItems(Player player)
    {
        db.Connect(Constants.RUSHER_DB);
        try
        {
            // Removes every owned-item row of the player.
            db.Delete<DBPlayerItem>(" playerId = " + player.Id);
        }
        finally
        {
            db.Disconnect();
        }
    }
}
