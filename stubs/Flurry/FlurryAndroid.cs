// Stand-in for the Flurry Analytics plugin (FlurryAndroid): no analytics service here, so nothing is sent.
using System.Collections.Generic;

public static class FlurryAndroid {
    public static void onStartSession(string apiKey, bool initializeInAppBilling, bool enableTestAds) { }
    public static void logEvent(string eventName, bool isTimed) { }
    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed) { }
    public static void endTimedEvent(string eventName) { }
}
