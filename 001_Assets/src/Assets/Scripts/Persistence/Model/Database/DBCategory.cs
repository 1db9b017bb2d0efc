using RenreTo.Persistence;

/// <summary>
/// Model of an entity category
/// </summary>
[DBTable(false)]
public class DBCategory
{
    [DBField(Primary = true, Autoincremental = true)]
    private int id;

    /// <summary>
    /// The name is unique, so lookups by name such as 'LookAndFeel/Wheels' in VehicleDAO can match
    /// at most one category.
    /// </summary>
    [DBField(Unique = true)]
    private string name;

    [DBField()]
    private string icon;

    [DBField()]
    private string publishingDate;

    [DBField()]
    [NonEncryptable]
    private string checksum;

    /// <summary>
    /// Initializes a new instance of the <see cref="DBCategory"/> class.
    /// </summary>
    public DBCategory()
    {
        this.id = 0;
        this.name = string.Empty;
        // Icon and publishing date start as null rather than empty, unlike name.
        this.icon = null;
        this.publishingDate = null;
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="DBCategory"/> class.
    /// </summary>
    public DBCategory(Category category)
    {
        this.id = category.Id;
        this.name = category.Name;
        this.icon = category.Icon;
        // The date is stored as its ToString text. A null date stays null instead of becoming an
        // empty string.
        this.publishingDate = category.PublishingDate == null ? null : category.PublishingDate.ToString();
    }

    /// <summary>
    /// Gets the category identifier.
    /// </summary>
    /// <value>The category identifier.</value>
	public int Id {
		get{ return id; }
	}

    /// <summary>
    /// Gets the category name.
    /// </summary>
    /// <value>The category name.</value>
	public string Name {
		get{ return name;}
	}

    /// <summary>
    /// Gets the category icon path.
    /// </summary>
    /// <value>The icon path.</value>
	public string Icon {
		get{return icon;}
	}

    /// <summary>
    /// Gets the publishing date.
    /// </summary>
    /// <value>The publishing date.</value>
	public string PublishingDate {
		get{return publishingDate;}
	}
}
