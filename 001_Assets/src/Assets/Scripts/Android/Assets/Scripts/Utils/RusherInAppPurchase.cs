/*
 * Runs Google Play purchases through the GoogleIAB plugin. The shared instance subscribes to the
 * manager's success and failure events once, and each Purchase or RemoveAds call stores its
 * callback before starting the purchase. Only one callback is pending at a time: starting a
 * purchase replaces the pending one, and the next event consumes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's in-app purchases through the Google Play billing plugin: one purchase at a time, answered through
/// the callback of the call that started it.
/// </summary>
public class RusherInAppPurchase
{
    public static readonly string REMOVE_ADS_PRODUCT_ID = "rusher.removeads";

    private static RusherInAppPurchase sharedInstance;

    private Action<bool> purchaseCallback;
    private Action<List<GooglePurchase>> removeAdsCallback;

    public static RusherInAppPurchase SharedInstance
    {
        get
        {
            if (sharedInstance == null)
            {
                sharedInstance = new RusherInAppPurchase();
            }
            return sharedInstance;
        }
    }

    /// <summary>
    /// The constructor is private and runs only on the first SharedInstance read, so the handlers
    /// are attached only once.
    /// </summary>
    private RusherInAppPurchase()
    {
        GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
    }

    public void Purchase(string productId, Action<bool> callback)
    {
        purchaseCallback = callback;
        removeAdsCallback = null;
        GoogleIAB.purchaseProduct(productId);
    }

    public void RemoveAds(Action<List<GooglePurchase>> callback)
    {
        removeAdsCallback = callback;
        purchaseCallback = null;
        GoogleIAB.purchaseProduct(REMOVE_ADS_PRODUCT_ID);
    }

    private void OnPurchaseSucceeded(GooglePurchase purchase)
    {
        // Both callbacks are read and cleared before either runs. A callback that starts a new
        // purchase therefore keeps its new callback, and a later event cannot run the old one
        // again.
        Action<bool> onPurchase = purchaseCallback;
        Action<List<GooglePurchase>> onRemoveAds = removeAdsCallback;
        purchaseCallback = null;
        removeAdsCallback = null;

        if (onRemoveAds != null)
        {
            onRemoveAds(new List<GooglePurchase> { purchase });
        }
        else if (onPurchase != null)
        {
            onPurchase(true);
        }
    }

    private void OnPurchaseFailed(string error)
    {
        Debug.Log("In-app purchase failed: " + error);

        Action<bool> onPurchase = purchaseCallback;
        Action<List<GooglePurchase>> onRemoveAds = removeAdsCallback;
        purchaseCallback = null;
        removeAdsCallback = null;

        if (onRemoveAds != null)
        {
            // RemoveAds callers get null on failure and a one-element list on success.
            onRemoveAds(null);
        }
        else if (onPurchase != null)
        {
            onPurchase(false);
        }
    }
}
