/*
 * Routes the game's analytics to the Android Flurry plugin through a lazily created shared
 * instance. StartSession opens at most one session per instance. The LogEvent overloads pass
 * names, parameters and timing flags straight to the plugin.
 */
using System.Collections.Generic;

/// <summary>
/// The game's analytics through the Flurry plugin: one session a run, events by name.
/// </summary>
public class RusherFlurry
{
    private static readonly string API_KEY = "YOUR_FLURRY_API_KEY";

    private static RusherFlurry sharedInstance;

    private bool sessionStarted;

    public static RusherFlurry SharedInstance
    {
        get
        {
            if (sharedInstance == null)
            {
                sharedInstance = new RusherFlurry();
            }
            return sharedInstance;
        }
    }

    public void StartSession()
    {
        // The flag makes repeated calls harmless; nothing here resets it.
        if (!sessionStarted)
        {
            FlurryAndroid.onStartSession(API_KEY, false, false);
            sessionStarted = true;
        }
    }

    public void LogEvent(string eventName)
    {
        LogEvent(eventName, false);
    }

    /// <summary>
    /// A timed event stays open until EndTimedEvent is called with the same name.
    /// </summary>
    public void LogEvent(string eventName, bool timed)
    {
        FlurryAndroid.logEvent(eventName, timed);
    }

    public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool timed)
    {
        FlurryAndroid.logEvent(eventName, parameters, timed);
    }

    public void EndTimedEvent(string eventName)
    {
        FlurryAndroid.endTimedEvent(eventName);
    }
}
