// Stand-in for the Google AdMob Unity plugin (GoogleAdMobPlugin, GoogleAdMobPluginManager): there is no ad network
// here, so no banner shows and an interstitial that is asked for closes at once (its closed event is raised).
using System;

public static class GoogleAdMobPlugin {
    public static void InitAds() { }
    public static void ShowBanner() { }
    public static void HideBanner() { }

    public static void ShowInterstitial() {
        GoogleAdMobPluginManager.RaiseInterstitialAdClosed();
    }
}

public static class GoogleAdMobPluginManager {
    public static event Action<string> interstitialAdFailedToLoadEvent;
    public static event Action<string> interstitialAdClosedEvent;

    internal static void RaiseInterstitialAdClosed() {
        if (interstitialAdClosedEvent != null) interstitialAdClosedEvent("closed");
    }
}
