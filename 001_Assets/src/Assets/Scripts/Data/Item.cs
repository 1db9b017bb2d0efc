/*
 * Holds the shared data of purchasable content, and Race, Skin, Vehicle and VehicleItem extend it.
 * An item is either built empty, with defaults, or copied from a DBItem row. Equality and the hash
 * code depend only on the id.
 */
using System;

public class Item {

    #region attributes

    private int id;
    private string name;
    private string icon;
    private string itemPath;
    /// <summary>
    /// Null when no date was set or the stored text did not parse.
    /// </summary>
    private DateTime? publishingDate;
    private float price;
    private int xp;
    private int xpNeeded;
    /// <summary>
    /// Neither constructor sets a category; callers assign it later through Category.
    /// </summary>
    private Category category;

    #endregion

    #region constructors

    public Item() {
        id = 0;
        name = string.Empty;
        icon = null;
        itemPath = null;
        publishingDate = null;
        price = 0f;
        xp = 0;
        xpNeeded = 0;
        category = null;
    }

    public Item(DBItem dbItem) {
        this.id = dbItem.Id;
        this.name = dbItem.Name;
        this.icon = dbItem.Icon;
        this.itemPath = dbItem.ItemPath;
        this.price = dbItem.Price;
        this.xp = dbItem.Xp;
        this.xpNeeded = dbItem.XpNeeded;
        this.category = null;

        DateTime date;
        // TryParse reads the text in the current culture. Text that is null or does not parse
        // leaves the date null instead of throwing.
        if (DateTime.TryParse(dbItem.PublishingDate, out date)) {
            this.publishingDate = date;
        }
    }

    #endregion

    #region mutators

    public int ID {
        get { return this.id; }
        set { this.id = value; }
    }

    public string Name {
        get { return this.name; }
        set { this.name = value; }
    }

    public string Icon {
        get { return this.icon; }
        set { this.icon = value; }
    }

    public string ItemPath {
        get { return this.itemPath; }
        set { this.itemPath = value; }
    }

    public DateTime? PublishingDate {
        get { return this.publishingDate; }
        set { this.publishingDate = value; }
    }

    public float Price {
        get { return this.price; }
        set { this.price = value; }
    }

    public int Xp {
        get { return this.xp; }
        set { this.xp = value; }
    }

    public int XpNeeded {
        get { return this.xpNeeded; }
        set { this.xpNeeded = value; }
    }

    public Category Category {
        get { return this.category; }
        set { this.category = value; }
    }

    #endregion

    // Two items are the same when they are the same row of DBItem.
    public override bool Equals(object obj) {
        Item other = obj as Item;
        // Only the id is compared, so two instances of different subclasses with the same id are
        // equal.
        return other != null && other.id == this.id;
    }

    public override int GetHashCode() {
        // Matches Equals. Changing ID while the item is in a HashSet or is a dictionary key makes
        // it unfindable there.
        return this.id;
    }
}
