/*
 * Loads every leaderboard row from RUSHER_DB in id order and wraps each one in a Leaderboard.
 */
using RenreTo.Persistence;
using System.Collections.Generic;
public class LeaderboardDAO
{
    private DBManager db;
    public LeaderboardDAO()
    {
        this.db = new DBManager(Singleton<Updater>.Instance, false);
    }
    public List<Leaderboard> GetLeaderboards()
    {
        this.db.Connect(Constants.RUSHER_DB);
        List<DBLeaderboard> list = this.db.FindAll<DBLeaderboard>("1=1 ORDER BY id");
        List<Leaderboard> list2 = new List<Leaderboard>();
        foreach (DBLeaderboard current in list)
        {
            list2.Add(new Leaderboard(current));
        }
        this.db.Disconnect();
        return list2;
    }
}
