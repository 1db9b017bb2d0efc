/*
 * Base component for one versioned update. It runs a DDL script from a text asset against the game
 * database, stamps its version into GameInfo and rewrites the GameInfo rows. IsApplied compares
 * the stored version with this one, and subclasses override Run to add steps after UpdateDB.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenreTo.Persistence;

public class Update : MonoBehaviour
{
		public string version;
		public TextAsset dbUpdateFile;
		
		public List<string> Notifications { get; private set;}
		
		public Update()
		{
				Notifications = new List<string>();
		}

		void Awake()
		{
				DontDestroyOnLoad(this);
		}

		public bool IsApplied {
				get {
						GameInfoDAO gameInfoDAO = new GameInfoDAO();
						GameInfo gameInfo = gameInfoDAO.GetGameInfo();
						// Applied when the stored version is not older than this one. Stored 1.0.2
						// against 1.0.2 compares as 0 and counts as applied; 1.0.1 compares as -1
						// and does not. A missing row or an empty version also counts as not
						// applied.
						return gameInfo != null && !string.IsNullOrEmpty(gameInfo.Version) && !(new System.Version(gameInfo.Version).CompareTo(new System.Version(version)) < 0);
				}
		}

		public virtual void Run()
		{
				UpdateDB();
		}
		
		public bool UpdateDB()
		{
				if(dbUpdateFile == null) return true;
		
				GameInfoDAO gameInfoDAO = new GameInfoDAO();
				
				GameInfo gameInfo = gameInfoDAO.GetGameInfo();
				if(gameInfo == null) {
						gameInfo = new GameInfo();
						gameInfo.Version = "1.0.1";
						gameInfo.RemoveAdvertising = false;
						gameInfo.DeviceID = UnityEngine.SystemInfo.deviceUniqueIdentifier;
						gameInfo.LastSession = DateTime.Now;
						gameInfo.Daily = 0;
						gameInfoDAO.Persist(gameInfo);
				}
				
				try {
						DBManager db = new DBManager(Updater.Instance, false);
						db.Connect(Constants.RUSHER_DB);
						db.ExecuteDDL(dbUpdateFile.text);
						db.Disconnect();
						// GameInfo is read again after the script, so the new version is written
						// onto the row as the script left it.
						gameInfo = gameInfoDAO.GetGameInfo();
						gameInfo.Version = version;
						gameInfoDAO.Persist(gameInfo);
				} catch (Exception ex) {
						Debug.LogError(ex.Message);
						Debug.LogError(ex.StackTrace);
						// On failure the version is not advanced and GenerateChecksum is skipped.
						return false;
				}
				
				GenerateChecksum(typeof(GameInfo));
				return true;
	}
		
		protected void GenerateChecksum(Type type)
		{
				DBManager db = new DBManager(Updater.Instance, false);
				db.Connect(Constants.RUSHER_DB);
				
				Type dbManagerType = typeof(DBManager);
				// FindAll is looked up by reflection as the overload with no parameters and then
				// closed over the given type, because the type is only known at run time.
				MethodInfo findAllMethod = dbManagerType.GetMethod("FindAll", new Type[]{});
				
				MethodInfo genericFindAllMethod = findAllMethod.MakeGenericMethod(type);
				var listObjs = (IList)genericFindAllMethod.Invoke(db, null);
				
				foreach(var o in listObjs) {
						// Every row of the type is read and passed back to db.Update, all on one
						// connection.
						db.Update(o);
				}
				
				db.Disconnect();
		}
}
