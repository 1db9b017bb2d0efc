using System;
using UnityEngine;
using RenreTo.Persistence;

/// <summary>
/// Model to the entity GameInfo
/// </summary>
[DBTable]
public class DBGameInfo
{

    /// <summary>
    /// The id is autoincremental, and Id has no setter.
    /// </summary>
    [DBField(Primary=true, Autoincremental=true)]
    private int id;

    [DBField()]
    private string version;

    [DBField()]
    private bool removeAdvertising;

    [DBField()]
    private string deviceID;

    [DBField()]
    private string token;

	/// <summary>
	/// daily carries NonEncryptable as checksum does, and Daily is the only property here with a
	/// setter.
	/// </summary>
	[DBField()]
	[NonEncryptable]
	private int daily;

    [DBField()]
    [NonEncryptable]
    private string checksum;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBGameInfo"/> class.
	/// This constructor is used by the DBManager to create GameInfos after queries
	/// </summary>
	public DBGameInfo () {
        // String fields start empty rather than null.
        this.id = 0;
        this.version = string.Empty;
        this.removeAdvertising = false;
        this.deviceID = string.Empty;
        this.token = string.Empty;
		this.daily = 0;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBGameInfo"/> class.
	/// </summary>
	/// <param name="gameInfo">received GameInfo</param>
	public DBGameInfo ( GameInfo gameInfo )
    {
        this.id = gameInfo.Id;
        this.version = gameInfo.Version;
        this.removeAdvertising = gameInfo.RemoveAdvertising;
        this.deviceID = gameInfo.DeviceID;
        // The token column holds the text of LastSession. Without a last session it is an empty
        // string.
        this.token = gameInfo.LastSession == null ? string.Empty : gameInfo.LastSession.ToString();
		this.daily = gameInfo.Daily;
	}

	/// <summary>
	/// Gets the identifier.
	/// </summary>
	/// <value>The identifier.</value>
	public int Id {
		get{ return this.id; }
	}

	/// <summary>
	/// Gets the version.
	/// </summary>
	/// <value>The version.</value>
	public string Version {
		get{ return this.version; }
	}

	/// <summary>
	/// Whether to remove the advertising banners
	/// </summary>
	/// <value>Whether the advertising is removed.</value>
	public bool RemoveAdvertising {
		get{ return this.removeAdvertising; }
	}

	/// <summary>
	/// Gets the ID associated to the device that the user is using
	/// </summary>
	/// <value>The device ID.</value>
	public string DeviceID {
		get{ return this.deviceID; }
	}

	/// <summary>
	/// Gets the token.
	/// </summary>
	/// <value>The token.</value>
	public string Token {
		get{ return this.token; }
	}

    /// <summary>
    /// daily and checksum are not included in this text.
    /// </summary>
    public override string ToString()
    {
        return 
            string.Format( 
                "DBGameInfo( {0}, {1}, {2}, {3}, {4} )", 
                this.Id,
                this.Version, 
                this.RemoveAdvertising,
                this.DeviceID,
                this.Token
            );
    }

	public int Daily {
		get {
			return daily;
		}
		set {
			this.daily = value;
		}
	}
}
