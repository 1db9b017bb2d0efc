/*
 * Keeps achievement progress in the local database and pushes it to every social platform that
 * reports the achievements feature. Each public method opens the shared DBManager, reads or writes
 * DBAchievement rows by id, and disconnects before returning. A platform's sync state is kept in a
 * column and property named after the platform plus "Synch". Rows are marked unsynched when their
 * progress changes and are marked synched only after the platform confirms, so Synchronize can
 * resend anything that was not confirmed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Fusion;
using Fusion.Social;

using UnityEngine;

using DBManager = RenreTo.Persistence.DBManager;

class AchievementManager : Singleton< AchievementManager >
{
  private DBManager db;

  public AchievementManager()
  {
    db = new DBManager(Singleton< Updater >.Instance, false);
  }

  /// <summary>
  /// Progress above 100 is ignored, and a value equal to the stored one is not written, yet the
  /// stored row is still pushed to the platforms. For example, 150 leaves the row unchanged and
  /// resends its old value.
  /// </summary>
  public void SetProgress(int achievementId, double progress)
  {
    db.Connect(Constants.RUSHER_DB);
    DBAchievement dbAchievement =
      db.FindOne< DBAchievement >("id = " + achievementId);
    if(dbAchievement == null)
    {
      db.Disconnect();
      return;
    }

    if(dbAchievement.Progress != progress && progress <= 100.0)
    {
      dbAchievement.Progress = Mathf.Clamp((float) progress, 0, 100);
      dbAchievement.SetSynch(false);
      db.Update(dbAchievement);
    }
    db.Disconnect();

    ISocialPlatform[] socialPlatforms =
      SocialManager.Instance.GetPlatforms(SocialFeatures.Achievements, true);
    if(socialPlatforms == null || socialPlatforms.Length == 0)
    {
      return;
    }

    Array.ForEach(socialPlatforms, delegate(ISocialPlatform socialPlatform)
    {
      SynchAchievement(socialPlatform, dbAchievement);
    });
  }

  public bool IsAchieved(int achievementId)
  {
    db.Connect(Constants.RUSHER_DB);
    DBAchievement dbAchievement =
      db.FindOne< DBAchievement >("id = " + achievementId);
    db.Disconnect();

    // An achievement counts as done at 100 or more; a missing row counts as not achieved.
    return dbAchievement != null && dbAchievement.Progress >= 100.0;
  }

  public float GetProgress(int achievementId)
  {
    db.Connect(Constants.RUSHER_DB);
    DBAchievement dbAchievement =
      db.FindOne< DBAchievement >("id = " + achievementId);
    db.Disconnect();

    return dbAchievement != null ? dbAchievement.Progress : 0;
  }

  public void Synchronize()
  {
    ISocialPlatform[] socialPlatforms =
      SocialManager.Instance.GetPlatforms(SocialFeatures.Achievements, true);
    if(socialPlatforms == null || socialPlatforms.Length == 0)
    {
      return;
    }

    Array.ForEach(socialPlatforms, delegate(ISocialPlatform socialPlatform)
    {
      db.Connect(Constants.RUSHER_DB);
      // Selects rows whose platform column holds 'false' or '0'; for example, a platform named Xyz
      // filters on XyzSynch.
      List< DBAchievement > dbAchievements =
        db.Find< DBAchievement >(socialPlatform.Name + "Synch = 'false' or " +
            socialPlatform.Name + "Synch = '0'");
      db.Disconnect();

      if(dbAchievements != null && dbAchievements.Count > 0)
      {
        foreach(DBAchievement dbAchievement in dbAchievements)
        {
          SynchAchievement(socialPlatform, dbAchievement);
        }
      }
    });
  }

  private void SynchAchievement(ISocialPlatform socialPlatform,
      DBAchievement achievement)
  {
    if(socialPlatform == null || achievement == null)
    {
      return;
    }

    Type achievementType = achievement.GetType();
    // The platform's achievement id is read from a non-public field named after the platform with
    // its first letter lowercased, so Xyz reads field xyz; without such a field nothing is sent.
    FieldInfo idField = achievementType.GetField(
            socialPlatform.Name.Substring(0, 1).ToLower() +
            socialPlatform.Name.Substring(1),
            BindingFlags.Instance | BindingFlags.NonPublic);
    if(idField != null)
    {
      object platformAchievementId = null;
      try
      {
        platformAchievementId = idField.GetValue(achievement);
      }
      catch(Exception ex)
      {
        ScreenLog.Error(ex.Message);
        return;
      }

      if(platformAchievementId != null)
      {
        string achievementId = platformAchievementId.ToString();
        socialPlatform.SetAchievementProgress(achievementId,
            achievement.Progress,
            delegate(bool success)
            {
              // Setting sync in database
              if(success)
              {
                // Only after a confirmed send is the public platform-named Synch property set to
                // true and saved, through a connection of its own rather than the shared db field.
                PropertyInfo synchProperty = achievementType.GetProperty(
                    socialPlatform.Name + "Synch",
                    BindingFlags.Instance | BindingFlags.Public);

                if(synchProperty == null)
                {
                  return;
                }

                synchProperty.SetValue(achievement, true, null);

                DBManager db = new DBManager(Singleton< Updater >.Instance, false);
                db.Connect(Constants.RUSHER_DB);
                db.Update(achievement);
                db.Disconnect();
              }
            });
      }
    }
  }
}
