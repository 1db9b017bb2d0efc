/// <summary>
/// Read-only copy of a DBLeaderboard row: an id, a name and one string each for Game Center, Google
/// Plus and Facebook. All are set once in the constructor, and there are no setters.
/// </summary>
public class Leaderboard {

    #region attributes

    private int id;
    private string name;
    private string gameCenter;
    private string googlePlus;
    private string facebook;

    #endregion

    #region constructors

    public Leaderboard(DBLeaderboard dbLeaderboard) {
        this.id = dbLeaderboard.Id;
        this.name = dbLeaderboard.Name;
        this.gameCenter = dbLeaderboard.GameCenter;
        this.googlePlus = dbLeaderboard.GooglePlus;
        this.facebook = dbLeaderboard.Facebook;
    }

    #endregion

    #region mutators

    public int Id {
        get { return this.id; }
    }

    public string Name {
        get { return this.name; }
    }

    public string GameCenter {
        get { return this.gameCenter; }
    }

    public string GooglePlus {
        get { return this.googlePlus; }
    }

    public string Facebook {
        get { return this.facebook; }
    }

    #endregion
}
