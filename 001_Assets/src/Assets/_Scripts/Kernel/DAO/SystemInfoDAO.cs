/*
 * Keeps the one system-info row in RUSHER_DB and builds from it the current Player, plus the
 * player's vehicle when that vehicle's rows exist. GetPlayer is the entry point the other DAOs
 * use, and it reloads everything on each call. Persist replaces the stored row instead of updating
 * it.
 */
using RenreTo.Persistence;
public class SystemInfoDAO
{
    private DBManager db;
    public SystemInfoDAO()
    {
        this.db = new DBManager(Singleton<Updater>.Instance, false);
    }
    public SystemInfo GetSystemInfo()
    {
        this.db.Connect(Constants.RUSHER_DB);
        // With no condition, FindOne returns a single row, the one system-info record.
        DBSystemInfo dBSystemInfo = this.db.FindOne<DBSystemInfo>();
        if (dBSystemInfo == null)
        {
            this.db.Disconnect();
            return null;
        }
        SystemInfo systemInfo = new SystemInfo(dBSystemInfo);
        DBPlayer dBPlayer = this.db.FindOne<DBPlayer>("id = " + dBSystemInfo.PlayerId);
        // A missing player row makes the whole result null, even though the system-info row
        // exists.
        if (dBPlayer == null)
        {
            this.db.Disconnect();
            return null;
        }
        systemInfo.Player = new Player(dBPlayer);
        DBVehicle dBVehicle = this.db.FindOne<DBVehicle>("id = " + dBPlayer.VehicleId);
        // The vehicle is attached only when both its vehicle row and its item row exist under the
        // player's VehicleId. Otherwise Player.Vehicle is left as the constructor set it.
        if (dBVehicle != null)
        {
            DBItem dBItem = this.db.FindOne<DBItem>("id = " + dBPlayer.VehicleId);
            if (dBItem != null)
            {
                systemInfo.Player.Vehicle = new Vehicle(dBVehicle, dBItem);
            }
        }
        this.db.Disconnect();
        return systemInfo;
    }
    public Player GetPlayer()
    {
        SystemInfo systemInfo = this.GetSystemInfo();
        if (systemInfo == null)
        {
            return null;
        }
        return systemInfo.Player;
    }
    public void Persist(SystemInfo systemInfo)
    {
        // A null SystemInfo or one without a player is ignored, and nothing is written.
        if (systemInfo == null || (systemInfo != null && systemInfo.Player == null))
        {
            return;
        }
        this.db.Connect(Constants.RUSHER_DB);
        DBSystemInfo dBSystemInfo = this.db.FindOne<DBSystemInfo>();
        if (dBSystemInfo != null)
        {
            // Existing rows are cleared before the insert, so only the new row remains.
            this.db.DeleteAll<DBSystemInfo>();
        }
        DBSystemInfo obj = new DBSystemInfo(systemInfo);
        this.db.InsertOrUpdate(obj);
        this.db.Disconnect();
    }
    public void Delete()
    {
        this.db.Connect(Constants.RUSHER_DB);
        // After this, GetSystemInfo and GetPlayer return null until Persist runs again.
        this.db.DeleteAll<DBSystemInfo>();
        this.db.Disconnect();
    }
}
