using RenreTo.Persistence;

/// <summary>
/// Model for the entitiy leaderboard
/// </summary>
[DBTable(false)]
public class DBLeaderboard
{
    /// <summary>
    /// The id is autoincremental and Id is read-only, while the service ids below have setters.
    /// </summary>
    [DBField(Primary=true, Autoincremental=true)]
    private int id;

    [DBField()]
    private string name;
    
    /// <summary>
    /// gameCenter, googlePlus and facebook each hold the leaderboard id on that service. They start
    /// as empty strings, not null.
    /// </summary>
    [DBField()]
    private string gameCenter;
    
    [DBField()]
    private string googlePlus;
    
    [DBField()]
    private string facebook;

    [DBField()]
    [NonEncryptable]
    private string checksum;

    /// <summary>
    /// Initializes a new instance of the <see cref="DBLeaderboard"/> class.
    /// </summary>
    public DBLeaderboard()
    {
        id = 0;
        name = string.Empty;
        gameCenter = string.Empty;
        googlePlus = string.Empty;
        facebook = string.Empty;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DBLeaderboard"/> class.
    /// </summary>
    /// <param name="leaderboard">The leaderboard.</param>
    public DBLeaderboard(Leaderboard leaderboard)
    {
        // Copies every field including the id, so the result refers to the leaderboard's existing
        // row.
        id = leaderboard.Id;
        name = leaderboard.Name;
        gameCenter = leaderboard.GameCenter;
        googlePlus = leaderboard.GooglePlus;
        facebook = leaderboard.Facebook;
    }

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    public int Id
    {
        get { return id; }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    /// <summary>
    /// Gets or sets the game center id.
    /// </summary>
    /// <value>The game center.</value>
    public string GameCenter
    {
        get { return gameCenter; }
        set { gameCenter = value; }
    }

    /// <summary>
    /// Gets or sets the google plus id.
    /// </summary>
    /// <value>The google plus.</value>
    public string GooglePlus
    {
        get { return googlePlus; }
        set { googlePlus = value; }
    }

    /// <summary>
    /// Gets or sets the facebook id.
    /// </summary>
    /// <value>The facebook.</value>
    public string Facebook
    {
        get { return facebook; }
        set { facebook = value; }
    }
}
