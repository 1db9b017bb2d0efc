/*
 * Applies SQL update scripts to the game database in order and records the last one applied as the
 * stored game version. ExecuteUpdates makes sure a GameInfo record exists, runs each script from
 * the first pending one onward, and saves the version after each script. UpdateNeeded uses the
 * same search, so updateFiles must be ordered from oldest to newest.
 */
using UnityEngine;
using System;
using RenreTo.Persistence;

public class DBUpdater : MonoBehaviour
{
    public TextAsset[] updateFiles;

	#region singleton
	/// <summary>
	/// Instance of the script
	/// </summary>
	private static DBUpdater instance = null;
	/// <summary>
	/// Property for accessing instance
	/// </summary>
	/// <value>Instance of the script</value>
	public static DBUpdater Instance {
		get
		{
			if (instance == null)
			{
				//Search for existing instance.
				instance = (DBUpdater) FindObjectOfType(typeof(DBUpdater));
				// Create new instance if one doesn't already exist.
				if (instance == null)
				{
					// Need to create new instance.
					GameObject newInstance = new GameObject("_DBUpdater");
					instance = newInstance.AddComponent<DBUpdater>();
				}
				// Make instance persistent.
				DontDestroyOnLoad(instance);
			}
			return instance;
		}
	}
	#endregion

	public void ExecuteUpdates()
    {
        DBManager db = new DBManager( Updater.Instance, false );
        db.Connect( Constants.RUSHER_DB );
        try
        {
            // This is read before a default GameInfo is created, so a missing record yields 0 and
            // every script runs.
            int currentUpdate = SearchCurrentUpdate();
            GameInfoDAO gameInfoDAO = new GameInfoDAO();
            GameInfo gameInfo = gameInfoDAO.GetGameInfo();
            if ( gameInfo == null )
            {
                gameInfo = new GameInfo();
                gameInfo.Version = "1.0.1";
                gameInfo.RemoveAdvertising = false;
				gameInfo.DeviceID = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                gameInfo.LastSession = DateTime.Now;
                gameInfo.Daily = 0;
                gameInfoDAO.Persist( gameInfo );
            }
            if ( currentUpdate >= 0 )
            {
                for( int i = currentUpdate; i < updateFiles.Length; i++ )
                {
                    // Each non-empty line of a script is executed as one separate statement.
                    foreach( string line in updateFiles[i].text.Split( new string[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries ) )
                    {
                        db.ExecuteDDL( line );
                    }
                    gameInfo = gameInfoDAO.GetGameInfo();
                    // Saving after each script means an exception stops the loop with the version
                    // left at the last script that completed. For example, a name whose text after
                    // its first eight characters is 1_0_2 stores version 1.0.2.
                    gameInfo.Version = updateFiles[i].name.Substring( 8 ).Replace( "_", "." );
                    gameInfoDAO.Persist( gameInfo );
                }
            }
        }
        catch ( Exception e ) 
        {
            Debug.LogError (e.Message);
            Debug.LogError (e.StackTrace);
        }
		db.Disconnect( );
	}

	private int SearchCurrentUpdate()
	{
		GameInfo gameInfo = new GameInfoDAO().GetGameInfo();
        if ( gameInfo == null )
        {
            return 0;
        }
        for( int i = 0; i < updateFiles.Length; i++ )
        {
            // Returns the index after the matching script; a match on the last script, or no match
            // at all, yields -1, meaning there is nothing to apply.
            if ( updateFiles[i].name.Substring( 8 ).Replace( "_", "." ).Equals( gameInfo.Version ) && i < updateFiles.Length - 1 )
            {
                return i + 1;
            }
        }
        return -1;
	}

	public bool UpdateNeeded()
	{
		int currentUpdate = SearchCurrentUpdate();
        return ( updateFiles != null && currentUpdate >= 0 && updateFiles.Length > currentUpdate );
	}

    public void Destroy()
    {
        // Clearing the static first lets the next Instance access search for or create a new
        // updater.
        instance = null;
        Destroy( this.gameObject );
    }
	
}
