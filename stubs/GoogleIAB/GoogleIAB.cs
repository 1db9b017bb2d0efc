// Stand-in for the Google Play In-app Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase): there is no app
// store here, so every purchase fails and nothing is granted. Only a test's own call to AnswerPaid makes it succeed.
using System;

public class GooglePurchase
{
    public string productId;

    public GooglePurchase(string productId)
    {
        this.productId = productId;
    }
}

public static class GoogleIABManager
{
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;

    internal static void Answer(string sku, bool paid)
    {
        if (paid)
        {
            if (purchaseSucceededEvent != null) purchaseSucceededEvent(new GooglePurchase(sku));
        }
        else if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent("Billing is not available: " + sku + " was not bought");
        }
    }
}

public static class GoogleIAB
{
    private static bool paid;

    // For tests only: make the store answer that the purchases were paid.
    public static void AnswerPaid(bool value)
    {
        paid = value;
    }

    public static void purchaseProduct(string sku)
    {
        GoogleIABManager.Answer(sku, paid);
    }
}
