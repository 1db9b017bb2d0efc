using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenreTo.Encryption;
using RenreTo.Persistence;
using UnityEngine;

/// <summary>
/// Updates the database to version 1.1
/// </summary>
public class Update_1_1 : Update
{
    public Update_1_1()
    {
    }

    /// <summary>
    /// Run the update.
    /// </summary>
    public override void Run()
    {
        // When UpdateDB returns false, neither decryption nor checksum generation runs.
        if (!UpdateDB())
        {
            return;
        }

        // decrypt existing database
        DecryptDB();

        GenerateChecksum();
    }

    /// <summary>
    /// Decrypts existing database (has to be done before generating check-sums).
    /// </summary>
    private void DecryptDB()
    {
        Player player = new SystemInfoDAO().GetPlayer();

        // A player with no name leaves the stored rows untouched.
        if (string.IsNullOrEmpty(player.Name))
        {
            return;
        }

        // Rows are read under the 1.0.2 key in one connection. They are then written back one by
        // one through a second connection opened without the extra flag.
        EncryptionManager.Instance.SetupEncryptionKey_1_0_2();

        DBManager dbMan = new DBManager(Singleton<Updater>.Instance, false);

        dbMan.Connect(Constants.RUSHER_DB, true);

        List<DBPlayerItem> items = dbMan.FindAll<DBPlayerItem>();

        dbMan.Disconnect();

        if (items.Count > 0)
        {
            dbMan.Connect(Constants.RUSHER_DB);

            foreach (DBPlayerItem item in items)
            {
                Debug.Log("LoanDeadline: " + item.LoanDeadline);

                dbMan.Update(item);
            }

            dbMan.Disconnect();
        }
    }

    /// <summary>
    /// Generate check-sums for all tables found in this assembly 
    /// (has to be run after the encryption key change).
    /// </summary>
    private void GenerateChecksum()
    {
        EncryptionManager.Instance.SetupEncryptionKey_1_1();

        // Every type in this assembly that carries DBTable, directly or inherited from a base
        // class, gets a checksum, so a new table class needs no change here.
        IEnumerable<Type> dbTables = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.GetCustomAttributes(typeof(DBTable), true).Length > 0);

        foreach (Type t in dbTables)
        {
            GenerateChecksum(t);
        }
    }
}
