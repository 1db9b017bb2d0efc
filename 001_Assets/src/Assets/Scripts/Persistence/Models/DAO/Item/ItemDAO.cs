using System;
using System.Collections.Generic;
using RenreTo.Persistence;

/// <summary>
/// Manager for all the interactions with the database about Items (base of the DAOs of each kind of item)
/// </summary>
public class ItemDAO
{
    // Database Manager
    private DBManager db;

    public ItemDAO ()
    {
        db = new DBManager( Singleton<Updater>.Instance, false );
    }

    /// <summary>
    /// Find an Item using its ID, with its Category
    /// </summary>
    /// <returns>Item with the given ID or null if it doesn't exist</returns>
    /// <param name="id">Id of the Item</param>
    public Item GetItem( int id )
    {
        return FindItem( "id = " + id );
    }

    /// <summary>
    /// Find an Item using its name, with its Category
    /// </summary>
    /// <returns>Item with the given name or null if it doesn't exist</returns>
    /// <param name="name">Name of the Item</param>
    public Item GetItemByName( string name )
    {
        return FindItem( "name = \"" + ( name ?? string.Empty ).Replace( "\"", "\"\"" ) + "\"" );
    }

    private Item FindItem( string query )
    {
        db.Connect( Constants.RUSHER_DB );
        DBItem dbItem = db.FindOne<DBItem>( query );
        if( dbItem == null )
        {
            db.Disconnect( );
            return null;
        }
        DBCategory dbCategory = db.FindOne<DBCategory>( "id = " + dbItem.CategoryId );
        db.Disconnect( );
        Item item = new Item( dbItem );
        item.Category = dbCategory == null ? null : new Category( dbCategory );
        return item;
    }

    /// <summary>
    /// Gets the Items of a Category
    /// </summary>
    /// <returns>The Items, ordered by ID</returns>
    /// <param name="category">Category of the Items</param>
    public List<Item> GetItems( Category category )
    {
        db.Connect( Constants.RUSHER_DB );
        List<DBItem> dbItems = db.Find<DBItem>( "categoryId = " + category.Id + " ORDER BY id" );
        db.Disconnect( );
        List<Item> items = new List<Item>();
        foreach( DBItem dbItem in dbItems )
        {
            Item item = new Item( dbItem );
            item.Category = category;
            items.Add( item );
        }
        return items;
    }

    /// <summary>
    /// Whether the Item is lent to the player (owned with a loan deadline still to come)
    /// </summary>
    /// <param name="item">Item</param>
    public bool IsLent( Item item )
    {
        db.Connect( Constants.RUSHER_DB );
        DBPlayerItem dbPlayerItem = db.FindOne<DBPlayerItem>( "itemId = " + item.ID + " AND loanDeadline IS NOT NULL AND loanDeadline != ''" );
        db.Disconnect( );
        DateTime deadline;
        return dbPlayerItem != null && DateTime.TryParse( dbPlayerItem.LoanDeadline, out deadline ) && deadline > DateTime.Now;
    }

    /// <summary>
    /// Takes back the lent Items whose deadline has passed: they are no longer owned nor applied,
    /// and a player driving a lent Vehicle goes back to the first Vehicle
    /// </summary>
    public void CheckLoanDeadlines( )
    {
        db.Connect( Constants.RUSHER_DB );
        List<DBPlayerItem> loans = db.Find<DBPlayerItem>( "loanDeadline IS NOT NULL AND loanDeadline != ''" );
        db.Disconnect( );
        PlayerDAO playerDAO = new PlayerDAO();
        foreach( DBPlayerItem loan in loans )
        {
            DateTime deadline;
            if( !DateTime.TryParse( loan.LoanDeadline, out deadline ) || deadline > DateTime.Now )
                continue;
            db.Connect( Constants.RUSHER_DB );
            db.Delete( loan );
            db.Delete<DBAppliedItem>( "playerId = " + loan.PlayerId + " AND (itemId = " + loan.ItemId + " OR vehicleId = " + loan.ItemId + ")" );
            db.Disconnect( );
            Player player = playerDAO.GetPlayer( loan.PlayerId );
            if( player != null && player.Vehicle != null && player.Vehicle.ID == loan.ItemId )
            {
                player.Vehicle = new VehicleDAO().GetFirstVehicle();
                playerDAO.Persist( player );
            }
        }
    }

    /// <summary>
    /// Persist an Item
    /// </summary>
    /// <param name="item">Item</param>
    public void Persist( Item item )
    {
        db.Connect( Constants.RUSHER_DB );
        try
        {
            DBItem dbItem = new DBItem( item );
            db.InsertOrUpdate( dbItem );
            item.ID = dbItem.Id;
        }
        finally
        {
            db.Disconnect( );
        }
    }

    /// <summary>
    /// Deletes an Item (and the Skin stored with the same ID)
    /// </summary>
    /// <param name="item">Item</param>
    public void Delete( Item item )
    {
        db.Connect( Constants.RUSHER_DB );
        try
        {
            db.Delete<DBSkin>( "id = " + item.ID );
            db.Delete<DBItem>( "id = " + item.ID );
        }
        finally
        {
            db.Disconnect( );
        }
    }
}
