/*
 * Reads, saves and deletes Town rows in RUSHER_DB. Each method opens and closes its own
 * connection. StoreDAO uses GetTowns with Persist to enable every town.
 */
using RenreTo.Persistence;
using System.Collections.Generic;
public class TownDAO
{
    private DBManager db;
    public TownDAO()
    {
        this.db = new DBManager(Singleton<Updater>.Instance, false);
    }
    public Town GetTown(int townId)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBTown dBTown = this.db.FindOne<DBTown>("id = " + townId);
        if (dBTown == null)
        {
            this.db.Disconnect();
            return null;
        }
        Town result = new Town(dBTown);
        this.db.Disconnect();
        return result;
    }
    public List<Town> GetTowns()
    {
        this.db.Connect(Constants.RUSHER_DB);
        // The 1=1 is an always-true condition, so the text can carry only the ordering. Towns are
        // returned in ascending id order.
        List<DBTown> list = this.db.FindAll<DBTown>("1=1 ORDER BY id");
        List<Town> list2 = new List<Town>();
        foreach (DBTown current in list)
        {
            Town item = new Town(current);
            list2.Add(item);
        }
        this.db.Disconnect();
        return list2;
    }
    public void Delete(Town town)
    {
        this.db.Connect(Constants.RUSHER_DB);
        this.db.Delete<DBTown>("id = " + town.Id);
        this.db.Disconnect();
    }
    public void Persist(Town town)
    {
        this.db.Connect(Constants.RUSHER_DB);
        // InsertOrUpdate writes the town as a new row or over the stored row, so this also saves
        // changes such as Enabled.
        DBTown obj = new DBTown(town);
        this.db.InsertOrUpdate(obj);
        this.db.Disconnect();
    }
}
