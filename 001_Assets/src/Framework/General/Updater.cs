/*
 * Finds the update components on the scene object named "_Updater" and runs those not yet applied,
 * in ascending version order. UpdateNeeded, ExecuteUpdates and ShowNotifications each look that
 * object up on first use and share the cached reference. That object must therefore exist and be
 * active when the first of them is called. CurrentVersion reads the stored game version once and
 * caches it. IsUpdating is true while ExecuteUpdates runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class Updater : Singleton<Updater>, RenreTo.Persistence.IUpdater
{
    private string currentVersion;
    private UnityEngine.GameObject updaterGO;

    #region IUpdater Members

    /// <summary>
    /// Check if update is needed for current version.
    /// </summary>
    public bool UpdateNeeded
    {
        get
        {
            if (updaterGO == null)
            {
                updaterGO = UnityEngine.GameObject.Find("_Updater");
            }

            // A single unapplied update makes the result true; an empty list gives false.
            List<Update> updates = updaterGO.GetComponents<Update>().ToList();

            foreach (Update update in updates)
            {
                if (!update.IsApplied)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// A string describing the current version.
    /// </summary>
    public string CurrentVersion
    {
         get
        {
            // An empty stored version is not cached, so the lookup repeats on each read.
            if (String.IsNullOrEmpty(currentVersion))
            {
                GameInfoDAO dao = new GameInfoDAO();

                GameInfo info = dao.GetGameInfo();

                currentVersion = info.Version;
            }

            return currentVersion;
        }
    }

    public bool IsUpdating { get; private set; }

    /// <summary>
    /// Execute all updates.
    /// </summary>
    public void ExecuteUpdates()
    {
        IsUpdating = true;

        if (!UpdateNeeded)
        {
            IsUpdating = false;
            return;
        }

        if (updaterGO == null)
        {
            updaterGO = UnityEngine.GameObject.Find("_Updater");
        }

        List<Update> updates = updaterGO.GetComponents<Update>().ToList();

        updates.Sort((Update update1, Update update2) =>
        {
            // Compares the versions as System.Version rather than as text, so "1.9" sorts before
            // "1.10"; a version string that Version cannot parse throws here.
            return new Version(update1.version).CompareTo(new Version(update2.version));
        });

        updates.ForEach(u =>
        {
            if (!u.IsApplied)
            {
                u.Run();
            }
        });

        IsUpdating = false;
    }

    /// <summary>
    /// Show update notifications for all applied updates.
    /// </summary>
    public void ShowNotifications()
    {
        if (updaterGO == null)
        {
            updaterGO = UnityEngine.GameObject.Find("_Updater");
        }

        List<Update> updates = updaterGO.GetComponents<Update>().ToList();

        // Builds a JSON-like string with single quotes; e.g. messages "A" and "B" give
        // {'title':'@{Updater.Title}','pages':[{'message':'A','highlight':''},{'message':'B','highlight':''}]}.
        string notifications = "{'title':'@{Updater.Title}','pages':[";

        int notificationCount = 0;

        updates.ForEach(u =>
        {
            if (u.Notifications.Count > 0)
            {
                // Counts updates that have notifications, not messages; the count only decides
                // whether the dialog is shown.
                notificationCount++;
                u.Notifications.ForEach(n =>
                {
                    if (!string.IsNullOrEmpty(n))
                    {
                        // Doubled braces are literal braces in String.Format; every entry ends
                        // with a comma, and the last one is trimmed below.
                        notifications += String.Format("{{'message':'{0}','highlight':''}},", n);
                    }
                });
            }
        });

        if (notificationCount > 0)
        {
            notifications = notifications.Substring(0, notifications.Length - 1); // take off last ','
            notifications += "]}";

            StoryDialog.Show(notifications, null, new string[0]);
        }
    }

    #endregion
}
