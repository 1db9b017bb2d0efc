using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RenreTo.Persistence;

/// <summary>
/// Manager for all the interactions with the database about Vehicles
/// </summary>
public class VehicleDAO : ItemDAO
{
	// Database Manager
    private DBManager db;

    /// <summary>
    /// Every public method connects to the database itself and disconnects on each return path, so
    /// callers don't manage the connection.
    /// </summary>
    public VehicleDAO ()
	{
        db = new DBManager( Updater.Instance, false );
	}

    /// <summary>
    /// Escapes a value to be placed inside a double quoted SQL literal
    /// </summary>
    /// <returns>The escaped value</returns>
    /// <param name="value">Value to escape</param>
    private static string Escape( string value )
    {
        // Doubling each quote keeps the value inside a double-quoted literal, e.g. Big "R" becomes
        // Big ""R"". A null value stays null.
        return value == null ? null : value.Replace( "\"", "\"\"" );
    }

    /// <summary>
	/// Find a vehicle using its ID
	/// </summary>
	/// <returns>Vehicle with the given ID or null if it doesn't exist</returns>
	/// <param name="vehicleId">Id of the Vehicle</param>
	public Vehicle GetVehicle( int vehicleId )
	{
		// Connect with the DB
        db.Connect( Constants.RUSHER_DB );
		// Search new database Vehicle
        DBVehicle dbVehicle = db.FindOne<DBVehicle>( "id = " + vehicleId );
		// Check if it exists
		if( dbVehicle == null )
		{
			// Disconnect from de DB and return null
			db.Disconnect( );
			// A vehicle needs both a DBVehicle row and a DBItem row with the same id. If either is
			// missing, the result is null.
			return null;
		}
		// Search database Item
        DBItem dbItem = db.FindOne<DBItem>( "id = " + vehicleId );
		// Check if it exists
		if( dbItem == null )
		{
			// Disconnect from de DB and return null
			db.Disconnect( );
			return null;
		}
		// Disconnect from the DB
		db.Disconnect( );
		// Create and return Vehicle
        return new Vehicle( dbVehicle, dbItem );
	}

    /// <summary>
    /// The base wheel is this vehicle's item in category 'LookAndFeel/Wheels' with the lowest
    /// gripImprovement. The ascending order puts it first for FindOne.
    /// </summary>
    public Item GetBaseWheel( Vehicle vehicle )
    {
        // Connect with the DB
        db.Connect( Constants.RUSHER_DB );
        // Search new database Wheels
        DBItem dbItem = db.FindOne<DBItem>( "SELECT DBItem.* FROM DBItem INNER JOIN DBCategory ON DBItem.categoryId = DBCategory.id INNER JOIN DBVehicleItem ON DBItem.id = DBVehicleItem.id WHERE DBCategory.name = 'LookAndFeel/Wheels' AND DBVehicleItem.vehicleId = " + vehicle.ID + " ORDER BY DBVehicleItem.gripImprovement ASC" );
        // Check if it exists
        if( dbItem == null )
        {
            // Disconnect from de DB and return null
            db.Disconnect( );
            return null;
        }
        db.Disconnect( );
        return new Item( dbItem );
    }

    /// <summary>
    /// Gets a Vehicle with the given name
    /// </summary>
    /// <returns>The vehicle found or null</returns>
    /// <param name="name">Name of the Vehicle</param>
    public Vehicle GetVehicleByName( string name )
    {
        db.Connect( Constants.RUSHER_DB );
        // The name must match exactly. If the item found has no DBVehicle row, the result is null.
        DBItem dbItem = db.FindOne<DBItem>( "name = \"" + Escape( name ) + "\"" );
        if( dbItem == null )
        {
            db.Disconnect();
            return null;
        }
        DBVehicle dbVehicle = db.FindOne<DBVehicle>( "id = " + dbItem.Id );
        if( dbVehicle == null )
        {
            db.Disconnect();
            return null;
        }
        db.Disconnect();
        return new Vehicle( dbVehicle, dbItem );
    }

    /// <summary>
    /// Gets the first Vehicle on the Database
    /// </summary>
    /// <returns>The first Vehicle</returns>
    public Vehicle GetFirstVehicle()
    {
        db.Connect( Constants.RUSHER_DB );
        // "order" is quoted because ORDER is an SQL keyword. The always-true 1=1 fills the
        // condition slot so the ORDER BY can follow.
        List<DBVehicle> dbVehicles = db.Find<DBVehicle>( " 1=1 order by \"order\"" );
        if( dbVehicles == null || dbVehicles.Count == 0 )
        {
            db.Disconnect();
            return null;
        }
        DBItem dbItem = db.FindOne<DBItem>( "id = " + dbVehicles[0].Id );
        if( dbItem == null )
        {
            db.Disconnect();
            return null;
        }
        db.Disconnect();
        
        return new Vehicle( dbVehicles[0], dbItem );
    }

    /// <summary>
    /// Gets the Vehicles on the Database
    /// </summary>
    /// <returns>The Vehicles</returns>
    public List<Vehicle> GetVehicles()
    {
        db.Connect( Constants.RUSHER_DB );
        List<DBVehicle> dbVehicles = db.Find<DBVehicle>( "1=1 order by \"order\"" );
        List<Vehicle> vehicles = new List<Vehicle>();
        // A null result gives an empty list, never null.
        if( dbVehicles == null )
        {
            db.Disconnect();
            return vehicles;
        }
        // The vehicle category is loaded once and shared by every Vehicle in the list.
        Category category = new CategoryDAO().GetVehicleCategory();
        foreach( DBVehicle dbVehicle in dbVehicles )
        {
            DBItem dbItem = db.FindOne<DBItem>( "id = " + dbVehicle.Id );
            // A vehicle without a matching DBItem row is left out rather than ending the whole
            // lookup.
            if( dbItem == null )
                continue;
            Vehicle vehicle = new Vehicle( dbVehicle, dbItem );
            vehicle.Category = category;
            vehicles.Add( vehicle );
        }
        db.Disconnect();
        return vehicles;
    }
    
    /// <summary>
    /// Gets the Vehicles of a Player
    /// </summary>
    /// <returns>The Vehicles of the Player</returns>
    /// <param name="player">Player</param>
    public List<Vehicle> GetPlayerVehicles( Player player )
    {
        db.Connect( Constants.RUSHER_DB );
        // Only vehicles that have a DBPlayerItem row for this player are returned, in the same
        // "order" as GetVehicles.
        List<DBVehicle> dbVehicles = db.Find<DBVehicle>( "SELECT DBVehicle.* "
                                                       + "FROM DBVehicle "
                                                       + "INNER JOIN DBPlayerItem ON DBVehicle.id = DBPlayerItem.itemId "
                                                       + "WHERE DBPlayerItem.playerId = " + player.Id + " "
                                                       + "ORDER BY \"order\"" );
        List<Vehicle> vehicles = new List<Vehicle>();
        if( dbVehicles == null )
        {
            db.Disconnect();
            return vehicles;
        }
        Category category = new CategoryDAO().GetVehicleCategory();
        foreach( DBVehicle dbVehicle in dbVehicles )
        {
            DBItem dbItem = db.FindOne<DBItem>( "id = " + dbVehicle.Id );
            if( dbItem == null )
                continue;
            Vehicle vehicle = new Vehicle( dbVehicle, dbItem );
            vehicle.Category = category;
            vehicles.Add( vehicle );
        }
        db.Disconnect();
        return vehicles;
    }

    /// <summary>
    /// Find an Item by its ID
    /// </summary>
    /// <returns>VehicleItem</returns>
    /// <param name="id">VehicleItem ID</param>
    public VehicleItem GetVehicleItem( int id )
    {
        // Connect with the DB
        db.Connect( Constants.RUSHER_DB );
        // Search database VehicleItem
        DBVehicleItem dbVehicleItem = db.FindOne<DBVehicleItem>( "id = " + id );
        // Check if it exists
        if( dbVehicleItem == null )
        {
            // Disconnect from de DB and return null
            db.Disconnect( );
            // Five lookups are chained: the vehicle item, its item, its vehicle, the vehicle's
            // item and the item's category. Any missing row gives null.
            return null;
        }
        // Search database Item
        DBItem dbItem = db.FindOne<DBItem>( "id = " + id );
        // Check if it exists
        if( dbItem == null )
        {
            // Disconnect from de DB and return null
            db.Disconnect( );
            return null;
        }
        // Search database Vehicle
        DBVehicle dbVehicle = db.FindOne<DBVehicle>( "id = " + dbVehicleItem.VehicleId );
        // Check if it exists
        if( dbVehicle == null )
        {
            // Disconnect from de DB and return null
            db.Disconnect( );
            return null;
        }
        // Search database Item of the Vehicle
        DBItem dbItemVehicle = db.FindOne<DBItem>( "id = " + dbVehicle.Id );
        // Check if it exists
        if( dbItemVehicle == null )
        {
            // Disconnect from de DB and return null
            db.Disconnect( );
            return null;
        }
        // Search database Category
        DBCategory dbCategory = db.FindOne<DBCategory>( "id = " + dbItem.CategoryId );
        // Check if it exists
        if( dbCategory == null )
        {
            // Disconnect from de DB and return null
            db.Disconnect( );
            return null;
        }
        // Disconnect from the DB
        db.Disconnect( );
        // Create and return VehicleItem
        VehicleItem vehicleItem = new VehicleItem( dbVehicleItem, dbItem );
        // The owning Vehicle and the Category are built from their own rows, not taken from a
        // caller.
        vehicleItem.Vehicle = new Vehicle( dbVehicle, dbItemVehicle );
        vehicleItem.Category = new Category( dbCategory );
        return vehicleItem;
    }
    
    /// <summary>
    /// Gets a List of Items of a concrete Category for a concrete Vehicle
    /// </summary>
    /// <returns>Items</returns>
    /// <param name="vehicle">Vehicle owner of the Item</param>
    /// <param name="category">Category of the Item</param>
    public List<Item> GetItemsByVehicleAndCategory( Vehicle vehicle, Category category )
    {
        // Connect with the DB
        db.Connect( Constants.RUSHER_DB );
        // Search database Items
        List<DBItem> dbItems = db.Find<DBItem>( "SELECT DBItem.* "
                                              + " FROM DBItem "
                                              + " INNER JOIN DBVehicleItem ON DBItem.id = DBVehicleItem.id "
                                              + " INNER JOIN DBCategory ON DBItem.categoryId = DBCategory.id "
                                              + " WHERE DBCategory.id = " + category.Id + " AND "
                                              + " DBVehicleItem.vehicleId = " + vehicle.ID + " "
                                              + "ORDER BY DBVehicleItem.id ASC " );
        // Check if it exists
        if( dbItems == null || dbItems.Count == 0 )
        {
            // Disconnect from de DB and return null
            db.Disconnect( );
            // Return
            return new List<Item>();
        }
        // Create Parts
        List<Item> items = new List<Item>();
        // Never returns null; no match gives an empty list. Every Item gets the passed category
        // object, not one reloaded from the database.
        foreach( DBItem dbItem in dbItems )
        {
            Item item = new Item( dbItem );
            item.Category = category;
            items.Add( item );
        }
        // Disconnect from the DB
        db.Disconnect( );
        // Return
        return items;
    }

    /// <summary>
    /// Gets a List of VehicleItems of a concrete Category for a concrete Vehicle
    /// </summary>
    /// <returns>VehicleItems</returns>
    /// <param name="vehicle">Vehicle owner of the VehicleItem</param>
    /// <param name="category">Category of the VehicleItem</param>
    public List<VehicleItem> GetVehicleItemsByCategory( Vehicle vehicle, Category category )
    {
        // Connect with the DB
        db.Connect( Constants.RUSHER_DB );
        // Search database VehicleItems
        List<DBVehicleItem> dbVehicleItems = db.Find<DBVehicleItem>( "SELECT DBVehicleItem.* "
                                                                   + " FROM DBItem "
                                                                   + " INNER JOIN DBVehicleItem ON DBItem.id = DBVehicleItem.id "
                                                                   + " INNER JOIN DBCategory ON DBItem.categoryId = DBCategory.id "
                                                                   + " WHERE DBCategory.id = " + category.Id + " AND "
                                                                   + " DBVehicleItem.vehicleId = " + vehicle.ID + " "
                                                                   + "ORDER BY DBVehicleItem.id ASC " );
        // Check if it exists
        if( dbVehicleItems == null || dbVehicleItems.Count == 0 )
        {
            // Disconnect from de DB and return null
            db.Disconnect( );
            // Return
            return new List<VehicleItem>();
        }
        // Create VehicleItems
        List<VehicleItem> vehicleItems = new List<VehicleItem>();
        foreach( DBVehicleItem dbVehicleItem in dbVehicleItems )
        {
            // Entries whose DBItem row is missing are skipped, so the list can be shorter than the
            // rows found.
            DBItem dbItem = db.FindOne<DBItem>( "id = " + dbVehicleItem.Id );
            if( dbItem == null )
                continue;
            VehicleItem vehicleItem = new VehicleItem( dbVehicleItem, dbItem );
            vehicleItem.Vehicle = vehicle;
            vehicleItem.Category = category;
            vehicleItems.Add( vehicleItem );
        }
        // Disconnect from the DB
        db.Disconnect( );
        // Return
        return vehicleItems;
    }
    
    /// <summary>
	/// Gets a List of VehicleItems of a concrete Vehicle
	/// </summary>
	/// <returns>VehicleItems</returns>
	/// <param name="vehicle">Vehicle owner of the Item</param>
	public List<VehicleItem> GetVehicleItemsByVehicle( Vehicle vehicle )
    {
		// Unlike GetVehicleItemsByCategory, each item's category is loaded from the database.
		// Items missing an item or category row are skipped.
		db.Connect( Constants.RUSHER_DB );
		// Search database VehicleItems
		List<DBVehicleItem> dbVehicleItems = db.Find<DBVehicleItem>( "vehicleId = " + vehicle.ID );
		// Check if it exists
		if( dbVehicleItems == null )
		{
			// Disconnect from de DB and return null
			db.Disconnect( );
			// Return
			return new List<VehicleItem>();
		}
		// Create VehicleItems
		List<VehicleItem> vehicleItems = new List<VehicleItem>();
		foreach( DBVehicleItem dbVehicleItem in dbVehicleItems )
        {
            DBItem dbItem = db.FindOne<DBItem>( "id = " + dbVehicleItem.Id );
            if( dbItem == null )
                continue;
            DBCategory dbCategory = db.FindOne<DBCategory>( "id = " + dbItem.CategoryId );
			if( dbCategory == null )
				continue;
			VehicleItem vehicleItem = new VehicleItem( dbVehicleItem, dbItem );
			vehicleItem.Vehicle = vehicle;
			vehicleItem.Category = new Category( dbCategory );
			vehicleItems.Add( vehicleItem );
		}
		// Disconnect from the DB
		db.Disconnect( );
		// Return
		return vehicleItems;
	}

	/// <summary>
	/// Gets the Skins of a Vehicle
	/// </summary>
	/// <returns>The vehicle skins.</returns>
	/// <param name="vehicle">Vehicle.</param>
	public List<Skin> GetVehicleSkins( Vehicle vehicle )
	{
		// Only skins whose item is in category 'LookAndFeel/Skins' are returned, so the skin in
		// 'LookAndFeel/DefaultSkin' is not part of this list.
		db.Connect( Constants.RUSHER_DB );
		// Search skins
		List<DBSkin> dbSkins = db.Find<DBSkin>( "SELECT DBSkin.* "
		                                      + "FROM DBItem "
		                                      + "INNER JOIN DBSkin ON DBItem.id = DBSkin.id "
		                                      + "INNER JOIN DBCategory ON DBItem.categoryId = DBCategory.id "
		                                      + "WHERE DBSkin.vehicleId = " + vehicle.ID + " "
		                                      + "AND DBCategory.name = 'LookAndFeel/Skins'" );
		// Check if it has skins
		if( dbSkins == null )
		{
			db.Disconnect();
			return new List<Skin>();
		}
		List<Skin> skins = new List<Skin>();
		// Iterate Skins
		foreach( DBSkin dbSkin in dbSkins )
		{
			// Search item
			DBItem dbItem = db.FindOne<DBItem>( "id = " + dbSkin.Id );
			if( dbItem == null )
				continue;
			// Search category
			DBCategory dbCategory = db.FindOne<DBCategory>( " id = " + dbItem.CategoryId );
			if( dbCategory == null )
				continue;
			Skin skin = new Skin( dbItem, dbSkin );
			skin.Vehicle = vehicle;
			skin.Category = new Category( dbCategory );
			skins.Add( skin );
		}
		db.Disconnect();
		return skins;

	}

	/// <summary>
	/// Gets the skin of the vehicle with the given name
	/// </summary>
	/// <returns>The skin found or null</returns>
	/// <param name="name">Name of the Skin</param>
	public Skin GetSkinByName( Vehicle vehicle, string name )
	{
		db.Connect( Constants.RUSHER_DB );
		// The name is escaped for the double-quoted literal, and the skin must belong to the given
		// vehicle.
		DBSkin dbSkin = db.FindOne<DBSkin>( "SELECT DBSkin.* FROM DBSkin INNER JOIN DBItem ON DBSkin.id = DBItem.id WHERE DBItem.name = \"" + Escape( name ) + "\" AND DBSkin.vehicleId = " + vehicle.ID );
		if( dbSkin == null )
		{
			db.Disconnect();
			return null;
		}
		DBItem dbItem = db.FindOne<DBItem>( " id = " + dbSkin.Id );
		if( dbItem == null )
		{
			db.Disconnect();
			return null;
		}
		db.Disconnect();
		return new Skin( dbItem, dbSkin ) { Vehicle = vehicle };
	}

	/// <summary>
	/// Loads the skin together with its owning vehicle. The skin category comes from CategoryDAO
	/// after the connection is closed.
	/// </summary>
	public Skin GetSkin( int id )
	{
		db.Connect( Constants.RUSHER_DB );
		DBSkin dbSkin = db.FindOne<DBSkin>( "id = " + id );
		if( dbSkin == null )
		{
			db.Disconnect();
			return null;
		}
		DBVehicle dbVehicle = db.FindOne<DBVehicle>( "id = " + dbSkin.VehicleID );
		if( dbVehicle == null )
		{
			db.Disconnect();
			return null;
		}
		DBItem dbItem = db.FindOne<DBItem>( "id = " + dbSkin.Id );
		if( dbItem == null )
		{
			db.Disconnect();
			return null;
		}
		DBItem dbItemVehicle = db.FindOne<DBItem>( "id = " + dbVehicle.Id );
		if( dbItemVehicle == null )
		{
			db.Disconnect();
			return null;
		}
		// The category lookup runs after Disconnect, so this connection is closed before
		// CategoryDAO is used.
		db.Disconnect();
		return new Skin( dbItem, dbSkin ) { Vehicle = new Vehicle( dbVehicle, dbItemVehicle ), Category = new CategoryDAO().GetSkinCategory() };
	}

	/// <summary>
	/// Gets the default skin of a Vehicle
	/// </summary>
	/// <returns>The default skin.</returns>
	/// <param name="vehicle">Vehicle.</param>
	public Skin GetDefaultSkin( Vehicle vehicle )
	{
		// The returned skin has neither Vehicle nor Category set, unlike the results of
		// GetVehicleSkins and GetSkinByName.
		db.Connect( Constants.RUSHER_DB );
		// Search skins
		DBSkin dbSkin = db.FindOne<DBSkin>( "SELECT DBSkin.* "
		                                  + "FROM DBItem "
		                                  + "INNER JOIN DBSkin ON DBItem.id = DBSkin.id "
		                                  + "INNER JOIN DBCategory ON DBItem.categoryId = DBCategory.id "
		                                  + "WHERE DBSkin.vehicleId = " + vehicle.ID + " "
		                                  + "AND DBCategory.name = 'LookAndFeel/DefaultSkin'" );
		// Check if it has skins
		if( dbSkin == null )
		{
			db.Disconnect();
			return null;
		}
		// Search item
		DBItem dbItem = db.FindOne<DBItem>( "id = " + dbSkin.Id );
		if( dbItem == null )
		{
			db.Disconnect();
			return null;
		}
		db.Disconnect();
		Skin skin = new Skin( dbItem, dbSkin );
		return skin;
	}

	/// <summary>
	/// Returns true when no skin exists whose item name contains "Custom".
	/// </summary>
	public bool FirstSkin( )
	{
		db.Connect( Constants.RUSHER_DB );
		DBSkin dbSkin = db.FindOne<DBSkin>( "SELECT DBSkin.* FROM DBSkin INNER JOIN DBItem ON DBSkin.id = DBItem.id WHERE name like '%Custom%'" );
		db.Disconnect();
		return dbSkin == null;
	}
	
	/// <summary>
	/// Gets the skin item based on the player vehicles.
	/// </summary>
	/// <returns>The skin item.</returns>
	/// <param name="player">Player.</param>
	/// <param name="vehicle">Vehicle.</param>
	public Item GetSkinItem( Player player, Vehicle vehicle )
	{
		// The skin applied by the player to this vehicle comes first. Otherwise the vehicle's
		// first 'LookAndFeel/Skins' skin is used, or null when it has none.
		PlayerDAO playerDAO = new PlayerDAO ();
		CategoryDAO categoryDAO = new CategoryDAO ();

		Item skin = playerDAO.GetAppliedItemByCategory( player, vehicle, categoryDAO.GetSkinCategory() );
		if( skin == null ){
			skin = GetVehicleSkins( vehicle ).FirstOrDefault();
		}
		return skin;
	}

    /// <summary>
	/// Persist a VehicleItem
	/// </summary>
	/// <param name="vehicleItem">VehicleItem</param>
	public void Persist( VehicleItem vehicleItem )
	{
        // The DBItem is written first so that a new item receives its id. The DBVehicleItem row
        // then uses that same id.
        db.Connect( Constants.RUSHER_DB );
        DBItem dbItem = new DBItem( vehicleItem );
        // An id above 0 means the item row already existed. Only a row inserted by this call is
        // removed on failure.
        bool wasStored = dbItem.Id > 0;
        try
        {
        // vehicleItem.Vehicle must be set. A null one fails inside the try and is only logged.
        Debug.Log("VehicleItem.Id: "+vehicleItem.ID+" Vehicle.Id: "+ vehicleItem.Vehicle.ID );
        db.InsertOrUpdate( dbItem );
        // Set before building DBVehicleItem so the second row takes the id just given to the
        // DBItem.
        vehicleItem.ID = dbItem.Id;
        DBVehicleItem dbVehicleItem = new DBVehicleItem( vehicleItem );
        Debug.Log("VehicleItem.Id: "+vehicleItem.ID+" Vehicle.Id: "+ vehicleItem.Vehicle.ID );
        db.InsertOrUpdate( dbVehicleItem );
        }
        catch (Exception e)
        {
            // Errors are logged and not rethrown, so callers cannot tell that nothing was stored.
            Debug.LogError( e.Message );
            if( !wasStored && dbItem.Id > 0 )
            {
                db.Delete( dbItem );
            }
        }
        finally
        {
            db.Disconnect();
        }
	}

    /// <summary>
	/// Persist a Vehicle
	/// </summary>
	/// <param name="vehicle">Vehicle</param>
	public void Persist( Vehicle vehicle )
    {
		DBItem dbItem = new DBItem( vehicle );
		bool wasStored = dbItem.Id > 0;
		try
        {
			// Connect sits inside the try here, so a failed connection is logged too, and
			// Disconnect still runs in finally.
			db.Connect( Constants.RUSHER_DB );
			db.InsertOrUpdate( dbItem );
			vehicle.ID = dbItem.Id;
			DBVehicle dbVehicle = new DBVehicle( vehicle );
			db.InsertOrUpdate( dbVehicle );
		}
        catch ( Exception e )
        {
			Debug.LogError (e.Message);
			// Undoes a fresh DBItem insert when the DBVehicle row fails, so no item row is left
			// without its vehicle.
			if( !wasStored && dbItem.Id > 0 )
            {
				db.Delete( dbItem );
			}
		}
        finally
        {
			db.Disconnect();
		}
	}

    /// <summary>
    /// Persist a Skin
    /// </summary>
    /// <param name="skin">Skin</param>
    public void Persist( Skin skin )
    {
        db.Connect( Constants.RUSHER_DB );
        DBItem dbItem = new DBItem( skin );
        bool wasStored = dbItem.Id > 0;
        // dbSkin is built before the insert, so its Id is set explicitly once the DBItem has one.
        DBSkin dbSkin = new DBSkin( skin );
        try
        {
            db.InsertOrUpdate( dbItem );
            skin.ID = dbItem.Id;
            dbSkin.Id = dbItem.Id;
            db.InsertOrUpdate( dbSkin );
        }
        catch( Exception e )
        {
            Debug.LogError( e.Message );
            if ( !wasStored && dbItem.Id > 0 )
            {
                db.Delete( dbItem );
            }
        }
        finally
        {
            db.Disconnect();
        }
    }
	
}
