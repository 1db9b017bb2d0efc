using RenreTo.Persistence;

/// <summary>
/// Model of the entity Item
/// </summary>
[DBTable]
public class DBItem
{
    /// <summary>
    /// The id is autoincremental. The second constructor still copies Item.ID, so an existing item
    /// keeps its row.
    /// </summary>
    [DBField(Primary=true, Autoincremental=true)]
    private int id;

    [DBField()]
    private string name;

    [DBField()]
    private string itemPath;

    [DBField()]
    private string icon;

    [DBField()]
    private string publishingDate;

    [DBField()]
    private float price;

    [DBField()]
    private int xp;

    [DBField()]
    private int xpNeeded;

    [DBField()]
    private int categoryId;

    [DBField()]
    [NonEncryptable]
    private string checksum;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBItem"/> class.
	/// This constructor is used by the DBManager to create items after queries
	/// </summary>
	public DBItem () {
        id = 0;
        name = null;
        itemPath = null;
        icon = null;
        publishingDate = null;
        price = 0;
        xp = 0;
        xpNeeded = 0;
        categoryId = 0;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBItem"/> class.
	/// </summary>
	/// <param name="item">received Item</param>
	public DBItem ( Item item ) {
        id = item.ID;
        name = item.Name;
        itemPath = item.ItemPath;
        icon = item.Icon;
        // Stored as the ToString text of PublishingDate, with no null check here.
        publishingDate = item.PublishingDate.ToString();
        price = item.Price;
        xp = item.Xp;
        xpNeeded = item.XpNeeded;
        // An item without a Category gets categoryId -1, while the default constructor leaves 0.
        categoryId = item.Category == null ? -1 : item.Category.Id;
    }

	/// <summary>
	/// All properties are read-only. To change values, build a new DBItem from an Item.
	/// </summary>
	public int Id {
		get { return id; }
	}

	public string Name {
		get { return name; }
	}

	public string ItemPath {
		get { return itemPath; }
	}

	public string Icon {
		get { return icon; }
	}

	public string PublishingDate {
        get { return publishingDate; }
	}

	public float Price {
		get { return price; }
	}

	public int Xp {
		get { return xp; }
	}

	public int XpNeeded {
		get { return xpNeeded; }
	}

    public int CategoryId
    {
        get { return categoryId; }
    }
}
