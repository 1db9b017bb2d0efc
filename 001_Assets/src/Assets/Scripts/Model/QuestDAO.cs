/*
 * Loads quests by id, by path or by town from Constants.RUSHER_DB and saves them, each method
 * connecting its own DBManager before it queries and disconnecting before it returns.
 */
using RenreTo.Persistence;
using UnityEngine;

public class QuestDAO {

    private DBManager db;

    public QuestDAO()
    {
        db = new DBManager(Singleton<Updater>.Instance, false);
    }

    public Quest GetQuest(int questId)
    {
        db.Connect(Constants.RUSHER_DB);

        var dbQuest = db.FindOne<DBQuest>("id = " + questId);
        if (dbQuest == null)
        {
            db.Disconnect();
            return null;
        }

        var quest = new Quest(dbQuest);

        db.Disconnect();

        return quest;
    }

    public Quest GetQuestByPath(string path)
    {
        db.Connect(Constants.RUSHER_DB);

        // A null path is searched as an empty string, and single quotes are doubled for the SQL
        // literal.
        var dbQuest = db.FindOne<DBQuest>("path = '" + (path ?? string.Empty).Replace("'", "''") + "'");
        if (dbQuest == null)
        {
            db.Disconnect();
            return null;
        }

        var dbTown = db.FindOne<DBTown>("id = " + dbQuest.TownId);
        // Unlike GetQuest, a quest whose town row is missing yields null here.
        if (dbTown == null)
        {
            db.Disconnect();
            return null;
        }

        var quest = new Quest(dbQuest);
        quest.Town = new Town(dbTown);

        db.Disconnect();

        return quest;
    }

    public System.Collections.Generic.List<Quest> GetQuestsByTown(int townId)
    {
        db.Connect(Constants.RUSHER_DB);

        // Quests come back without their Town set.
        System.Collections.Generic.List<DBQuest> dbQuests = db.Find<DBQuest>("townId = " + townId);
        System.Collections.Generic.List<Quest> quests = new System.Collections.Generic.List<Quest>();

        foreach (DBQuest dbq in dbQuests)
        {
            Quest q = new Quest(dbq);
            quests.Add(q);
        }

        db.Disconnect();

        return quests;
    }

    public void Persist(Quest quest)
    {
        db.Connect(Constants.RUSHER_DB);
        try
        {
            DBQuest dbQuest = new DBQuest(quest);
            db.InsertOrUpdate(dbQuest);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }

        db.Disconnect();
    }

}
