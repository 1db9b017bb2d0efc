/*
 * Loads and saves the single game-information record in RUSHER_DB.
 */
using RenreTo.Persistence;
public class GameInfoDAO
{
    private DBManager db;
    public GameInfoDAO()
    {
        this.db = new DBManager(Singleton<Updater>.Instance, false);
    }
    public GameInfo GetGameInfo()
    {
        this.db.Connect(Constants.RUSHER_DB);
        // 1=1 matches every row, so ordering by id returns the row with the lowest id.
        DBGameInfo dBGameInfo = this.db.FindOne<DBGameInfo>("1=1 ORDER BY id");
        this.db.Disconnect();
        if (dBGameInfo == null)
        {
            return null;
        }
        return new GameInfo(dBGameInfo);
    }
    public void Persist(GameInfo gameInfo)
    {
        this.db.Connect(Constants.RUSHER_DB);
        // The finally block disconnects even when InsertOrUpdate throws.
        try
        {
            DBGameInfo obj = new DBGameInfo(gameInfo);
            this.db.InsertOrUpdate(obj);
            // Copies the row's Id back onto the model after saving.
            gameInfo.Id = obj.Id;
        }
        finally
        {
            this.db.Disconnect();
        }
    }
}
