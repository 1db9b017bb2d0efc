using System;

using RenreTo.Persistence;

/// <summary>
/// Model of the entity Place
/// </summary>
[DBTable(false)]
public class DBPlace
{
    [DBField(Primary = true, Autoincremental = true)]
    private int id;

    /// <summary>
    /// scene and townId are non-nullable. The default constructor fills them with an empty string
    /// and 0.
    /// </summary>
    [DBField(Nullable = false)]
    private string scene;

    [DBField(Nullable = false)]
    private int townId;

    [NonEncryptable]
    [DBField()]
    private string checksum;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBPlace"/> class.
	/// This constructor is used by the SqliteManager to create places after queries
	/// </summary>
	public DBPlace () {
        this.id = 0;
        this.scene = string.Empty;
        this.townId = 0;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBPlace"/> class.
	/// </summary>
	/// <param name="place">received Place</param>
	public DBPlace ( Place place ) {
        this.id = place.Id;
        this.scene = place.Scene;
        // Place.Town must be set. A place without a town throws a NullReferenceException here.
        this.townId = place.Town.Id;
	}

	/// <summary>
	/// Gets or sets the identifier.
	/// </summary>
	/// <value>The identifier.</value>
	public int Id {
        // Unlike the other autoincremental models, Id here has a setter.
        get { return id; }
        set { id = value; }
	}

	/// <summary>
	/// Gets or sets the scene.
	/// </summary>
	/// <value>The scene.</value>
	public string Scene {
		get { return scene; }
		set { scene = value; }
	}

	/// <summary>
	/// Gets or sets the town identifier.
	/// </summary>
	/// <value>The town identifier.</value>
	public int TownId {
		get { return townId; }
        set { townId = value; }
	}
}
