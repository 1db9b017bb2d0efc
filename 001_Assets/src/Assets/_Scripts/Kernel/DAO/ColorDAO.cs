/*
 * Reads colour rows from RUSHER_DB in id order, either for one vehicle or for the shared palette.
 */
using RenreTo.Persistence;
using System.Collections.Generic;
public class ColorDAO
{
    private DBManager db;
    public ColorDAO()
    {
        this.db = new DBManager(Singleton<Updater>.Instance, false);
    }
    public List<DBColor> GetColors(Vehicle vehicle)
    {
        return this.FindColors("vehicleId = " + vehicle.ID);
    }
    public List<DBColor> GetPalleteColors()
    {
        // The shared palette is the set of rows whose vehicleId is 0.
        return this.FindColors("vehicleId = 0");
    }
    /// <summary>
    /// ORDER BY is appended here, so the query must be a bare condition.
    /// </summary>
    private List<DBColor> FindColors(string query)
    {
        this.db.Connect(Constants.RUSHER_DB);
        List<DBColor> list = this.db.FindAll<DBColor>(query + " ORDER BY id");
        this.db.Disconnect();
        return list;
    }
}
