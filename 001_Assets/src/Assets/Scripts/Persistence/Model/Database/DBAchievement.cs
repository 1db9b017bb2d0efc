/*
 * Holds one achievement row: an autoincremented key, an identifier string for each of three
 * platforms, each paired with a flag for whether that platform is synchronized, a progress value
 * and a checksum excluded from encryption.
 */
using System;
using UnityEngine;
using RenreTo.Persistence;

/// <summary>
/// Model of the entity Achievement
/// </summary>
[DBTable(false)]
public class DBAchievement
{
    #region Attributes
    /// <summary>
    /// Marked autoincremental and exposed only through a getter, so the code here never assigns it
    /// beyond the zero set in the constructor.
    /// </summary>
    [DBField(Primary=true,  Autoincremental=true)]
    private int id;
    [DBField()]
    private string gameCenter;
    [DBField()]
    private bool gameCenterSynch;     
    [DBField()]
    private string googlePlus;
    [DBField()]
    private bool googlePlusSynch;
    [DBField()]
    private string facebook;
    [DBField()]
    private bool facebookSynch;
    [DBField()]
    private float progress;
    [DBField()]
    [NonEncryptable]
    private string checksum;
    #endregion



    /// <summary>
    /// Initializes a new instance of the <see cref="DBAchievement"/> class.
    /// This constructor is used by the SqliteManager to create achievements after queries
    /// </summary>
    public DBAchievement( )
    {
        // Identifiers start empty rather than null and every synch flag starts false, so a new
        // achievement counts as unsynchronized on all three platforms.
        id = 0;
        gameCenter = String.Empty;
        gameCenterSynch = false;
        googlePlus = String.Empty;
        googlePlusSynch = false;
        facebook = String.Empty;
        facebookSynch = false;
        progress = 0;
    }

    public int Id
    {
        get { return this.id; }
    }

    public string GameCenter
    {
        get{ return gameCenter; }
        set{ gameCenter = value; }
    }

    public bool GameCenterSynch
    {
        get{ return gameCenterSynch; }
        set{ gameCenterSynch = value; }
    }

    public string GooglePlus
    {
        get{ return googlePlus; }
        set{ googlePlus = value; }
    }

    public bool GooglePlusSynch
    {
        get{ return googlePlusSynch; }
        set{ googlePlusSynch = value; }
    }

    public string Facebook
    {
        get{ return facebook; }
        set{ facebook = value; }
    }

    public bool FacebookSynch
    {
        get{ return facebookSynch; }
        set{ facebookSynch = value; }
    }

    public float Progress
    {
        get{ return progress; }
        set{ progress = value; }
    }

    /// <summary>
    /// Sets all three synch flags to one value at once; use the individual setters to change a
    /// single platform without touching the others.
    /// </summary>
    public void SetSynch( bool synch )
    {
        facebookSynch = synch;
        googlePlusSynch = synch;
        gameCenterSynch = synch;
    }
}
