// Stand-in for the Android plugin's in-app billing client: it answers unpaid (nothing owned, every purchase fails).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleProductTemplate
{
    public string SKU;
    public string title;
    public string description = "";
    public string price = "$0.99";
    public string priceCurrencyCode = "USD";
}

public class BillingResult
{
    public const int OK = 0, BILLING_UNAVAILABLE = 3, ITEM_ALREADY_OWNED = 7;
    public int response;
    public string message;
    public string SKU;
    public bool isSuccess { get { return response == OK; } }
}

// LoadStore connects a frame later (fails offline) and loads the product details: then every SKU has details
// (a default template, or the one given to AddProduct). Nothing is owned and Purchase fails a frame later;
// only a test's own TestMarkOwned call makes IsProductPurchased true.
public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;
    public static event Action<BillingResult> ActionProductPurchased;

    public bool IsConnected;
    public bool IsInventoryLoaded;
    readonly Dictionary<string, GoogleProductTemplate> products = new Dictionary<string, GoogleProductTemplate>();
    readonly HashSet<string> owned = new HashSet<string>();

    public void AddProduct(string sku) { if (!products.ContainsKey(sku)) products[sku] = new GoogleProductTemplate { SKU = sku, title = sku }; }
    public void AddProduct(GoogleProductTemplate product) { products[product.SKU] = product; }
    public bool IsProductPurchased(string sku) { return sku != null && owned.Contains(sku); }

    // For tests only: marks the product owned.
    public void TestMarkOwned(string sku) { owned.Add(sku); }

    public void LoadStore()
    {
        PluginRunner.NextFrame(() =>
        {
            IsConnected = Application.internetReachability != NetworkReachability.NotReachable;
            Raise(ActionBillingSetupFinished, IsConnected ? BillingResult.OK : BillingResult.BILLING_UNAVAILABLE, "setup", null);
            if (!IsConnected) return;
            IsInventoryLoaded = true;
            Raise(ActionRetrieveProducsFinished, BillingResult.OK, "product details loaded", null);
        });
    }

    // The product's details once the store is loaded, else null.
    public GoogleProductTemplate GetProductDetails(string sku)
    {
        if (!IsInventoryLoaded || string.IsNullOrEmpty(sku)) return null;
        AddProduct(sku);
        return products[sku];
    }

    public void Purchase(string sku)
    {
        Debug.Log("Billing: purchase of " + sku);
        PluginRunner.NextFrame(() =>
        {
            if (IsProductPurchased(sku)) Raise(ActionProductPurchased, BillingResult.ITEM_ALREADY_OWNED, "item already owned", sku);
            else Raise(ActionProductPurchased, BillingResult.BILLING_UNAVAILABLE, "payment failed, no payment is possible here", sku);
        });
    }

    static void Raise(Action<BillingResult> action, int response, string message, string sku)
    {
        Debug.Log("Billing: " + message + (sku != null ? " (" + sku + ")" : "") + ", response " + response);
        if (action != null) action(new BillingResult { response = response, message = message, SKU = sku });
    }
}
