/*
 * Holds the stored game record: version, advertising flag, device id, a daily counter, and the
 * last session time taken from the record's Token string.
 */
using System;


public class GameInfo
{
  private int id;
  private string version;
  private bool removeAdvertising;
  private string deviceID;
  private DateTime? lastSession;
  private int daily;

  /// <summary>
  /// These defaults use empty strings rather than null for version and device id.
  /// </summary>
  public GameInfo()
  {
    this.id = 0;
    this.version = String.Empty;
    this.removeAdvertising = false;
    this.deviceID = String.Empty;
    this.lastSession = null;
    this.daily = 0;
  }

  public GameInfo(DBGameInfo dbGameInfo)
  {
    this.id = dbGameInfo.Id;
    this.version = dbGameInfo.Version;
    this.removeAdvertising = dbGameInfo.RemoveAdvertising;
    this.deviceID = dbGameInfo.DeviceID;
    this.lastSession = null;
    this.daily = dbGameInfo.Daily;

    // Token must be non-null. Blank or whitespace text leaves LastSession null, and any other text
    // goes to DateTime.Parse, which throws a FormatException if it is not a date.
    if(!String.IsNullOrEmpty(dbGameInfo.Token.Trim()))
    {
      this.lastSession = DateTime.Parse(dbGameInfo.Token);
    }
  }

  public int Id
  {
    get { return this.id; }
    set { this.id = value; }
  }

  public string Version
  {
    get { return this.version; }
    set { this.version = value; }
  }

  public bool RemoveAdvertising
  {
    get { return this.removeAdvertising; }
    set { this.removeAdvertising = value; }
  }

  public string DeviceID
  {
    get { return this.deviceID; }
    set { this.deviceID = value; }
  }

  public DateTime? LastSession
  {
    get { return this.lastSession; }
    set { this.lastSession = value; }
  }

  public int Daily
  {
    get { return this.daily; }
    set { this.daily = value; }
  }
}
