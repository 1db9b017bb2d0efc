/*
 * Pushes a score to the social platforms that SocialManager returns for the leaderboard feature.
 * Increment and Update each look up the DBLeaderboard row for the given id, close the connection,
 * and then pass each platform whose leaderboard count reaches that id to SetLeaderboard.
 * SetLeaderboard finds the DBLeaderboard field named after the platform by reflection and sends
 * that field's value as the leaderboard name.
 */
using UnityEngine;
using System;
using System.Reflection;
using Fusion.Social;
using RenreTo.Persistence;

internal class LeaderboardManager : Singleton<LeaderboardManager>
{
    // Leaderboard ids by what they measure.
    public static class Metric { public const int EXP = 1; }

    private DBManager db;

    public LeaderboardManager()
    {
        db = new DBManager(Updater.Instance, false);
    }

    public void Increment(int leaderboardId, long value)
    {
        db.Connect(Constants.RUSHER_DB);
    
        // The id is joined into the filter text as an integer; for example, 1 gives "id = 1".
        DBLeaderboard dbLeaderboard = db.FindOne<DBLeaderboard>("id = " + leaderboardId);
        if (dbLeaderboard == null)
        {
            db.Disconnect();
            return;
        }
    
        // The connection is closed on both paths before any platform call, so no platform work
        // runs while the database is open.
        db.Disconnect();
    
        ISocialPlatform[] platforms = SocialManager.Instance.GetPlatforms(SocialFeatures.Leaderboards, true);
        if (platforms == null || platforms.Length == 0)
        {
            return;
        }
    
        Array.ForEach(platforms, socialPlatform =>
                      {
                          // Platforms whose maximum is below the id are skipped; with id 1, a
                          // platform reporting 0 receives nothing.
                          if (socialPlatform.GetMaxLeaderboards() >= leaderboardId)
                          {
                              SetLeaderboard(socialPlatform, dbLeaderboard, value, true);
                          }
                      });
    }

    public void Update(int leaderboardId, long value)
    {
        db.Connect(Constants.RUSHER_DB);
    
        DBLeaderboard dbLeaderboard = db.FindOne<DBLeaderboard>("id = " + leaderboardId);
        if (dbLeaderboard == null)
        {
            db.Disconnect();
            return;
        }
    
        db.Disconnect();
    
        ISocialPlatform[] platforms = SocialManager.Instance.GetPlatforms(SocialFeatures.Leaderboards, true);
        if (platforms == null || platforms.Length == 0)
        {
            return;
        }
    
        Array.ForEach(platforms, socialPlatform =>
                      {
                          if (socialPlatform.GetMaxLeaderboards() >= leaderboardId)
                          {
                              // Same path as Increment, except that UpdateLeaderboard is called
                              // and no result callback is passed.
                              SetLeaderboard(socialPlatform, dbLeaderboard, value, false);
                          }
                      });
    }

    private void SetLeaderboard(ISocialPlatform socialPlatform, DBLeaderboard dbLeaderboard, long value, bool mustIncrement)
    {
        if (socialPlatform == null || dbLeaderboard == null)
        {
            return;
        }
        
        Type type = dbLeaderboard.GetType();
        // Only the first letter of the platform name is lowercased to get the field name, so a
        // platform named MyPlatform maps to the private field myPlatform. If no field matches,
        // nothing is sent.
        FieldInfo field = type.GetField(socialPlatform.Name.Substring(0, 1).ToLower() + socialPlatform.Name.Substring(1),
                                        BindingFlags.NonPublic | BindingFlags.Instance);
    
        if (field != null)
        {
            object fieldValue = null;
            try
            {
                fieldValue = field.GetValue(dbLeaderboard);
            }
            catch (Exception ex)
            {
                ScreenLog.Error(ex.Message);
                return;
            }
    
            // A null value means the row holds no leaderboard name for this platform, and it is
            // skipped.
            if (fieldValue != null)
            {
                string leaderboard = fieldValue.ToString();
                if (mustIncrement)
                {
                    socialPlatform.IncrementLeaderboard(leaderboard, value, Result);
                }
                else
                {
                    socialPlatform.UpdateLeaderboard(leaderboard, value, null);
                }
            }
        }
    }

    private void Result(bool sucess, string result)
    {
        // Only failures whose message contains this phrase go to RusherFlurry.LogEvent; successes
        // and other failures are ignored.
        if (!sucess && result.Contains("could not be updated"))
        {
            RusherFlurry.SharedInstance.LogEvent(result, false);
        }
    }
}
