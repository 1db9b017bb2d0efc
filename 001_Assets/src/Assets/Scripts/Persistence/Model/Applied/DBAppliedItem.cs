using RenreTo.Persistence;

/// <summary>
/// Model of the entity AppliedItem
/// </summary>
[DBTable]
public class DBAppliedItem
{
    /// <summary>
    /// playerId, itemId and vehicleId together make up the primary key, and each one also refers to
    /// another entity's row.
    /// </summary>
    [DBField(Primary = true, Foreign = true)]
    private int playerId;

    [DBField(Primary=true, Foreign=true)]
    private int itemId;

    [DBField(Primary=true, Foreign=true)]
    private int vehicleId;

    /// <summary>
    /// Neither constructor sets checksum, so it stays null until something assigns it.
    /// </summary>
    [NonEncryptable]
    [DBField()]
    private string checksum;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBAppliedItem"/> class.
	/// This constructor is used by the SqliteManager to create DBAppliedItems after queries
	/// </summary>
	public DBAppliedItem () {
        playerId = 0;
        itemId = 0;
        vehicleId = 0;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBAppliedItem"/> class.
	/// </summary>
	/// <param name="appliedItem">received AppliedItem</param>
	public DBAppliedItem ( AppliedItem appliedItem )
    {
        // Player, Item and Vehicle must all be set on the AppliedItem. A missing one throws a
        // NullReferenceException here.
        playerId = appliedItem.Player.Id;
        itemId = appliedItem.Item.ID;
        vehicleId = appliedItem.Vehicle.ID;
	}
    
    /// <summary>
    /// Getter/Setter to the playerId
    /// </summary>
    public int PlayerId
    {
        get
        {
            return playerId;
        }
        set 
        {
            playerId = value;
        }
    }
    
    /// <summary>
    /// Getter/Setter to the itemId
    /// </summary>
    public int ItemId
    {
        get
        {
            return itemId;
        }
        set 
        {
            itemId = value;
        }
    }
    
    /// <summary>
    /// Getter/Setter to the vehicleId
    /// </summary>
    public int VehicleId
    {
        get
        {
            return vehicleId;
        }
        set 
        {
            vehicleId = value;
        }
    }
}
