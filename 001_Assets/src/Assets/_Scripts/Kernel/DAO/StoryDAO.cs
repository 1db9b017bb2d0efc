/*
 * Loads, saves and deletes Story rows in RUSHER_DB by id. Every call opens and closes its own
 * connection. The writing methods discard any exception, so callers get no failure signal.
 */
using RenreTo.Persistence;
using System;
public class StoryDAO
{
    private DBManager db;
    public StoryDAO()
    {
        this.db = new DBManager(Singleton<Updater>.Instance, false);
    }
    public Story GetStory(int storyId)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBStory dBStory = this.db.FindOne<DBStory>("id = " + storyId);
        if (dBStory == null)
        {
            this.db.Disconnect();
            return null;
        }
        Story result = new Story(dBStory);
        this.db.Disconnect();
        return result;
    }
    public void Persist(Story story)
    {
        this.db.Connect(Constants.RUSHER_DB);
        try
        {
            // Any exception from building or writing the row is discarded, so the call returns
            // normally and Disconnect still runs.
            DBStory obj = new DBStory(story);
            this.db.InsertOrUpdate(obj);
        }
        catch (Exception)
        {
        }
        this.db.Disconnect();
    }
    public void Remove(Story story)
    {
        this.db.Connect(Constants.RUSHER_DB);
        try
        {
            DBStory obj = new DBStory(story);
            this.db.Delete(obj);
        }
        catch (Exception)
        {
        }
        this.db.Disconnect();
    }
}
