using UnityEngine;

/// <summary>
/// In-app purchases through the Android billing client. The default items are always owned;
/// everything else is owned as the billing inventory says.
/// </summary>
public class ShopManager : Singleton<ShopManager>
{
    private const string LogPrefix = "ShopManager ";

    /// <summary>
    /// Store SKUs; a weapon's GoogleIAPKey. none marks a weapon that is not sold (the flashlight).
    /// Scopes are "scope_" + Weapon.SightType name.
    /// </summary>
    public enum IAPid
    {
        none,
        defaultLightWeapon,
        defaultHeavyWeapon,
        defaultMedkit,
        defaultGrenade,
        weapon_rifle,
        attachment_silencer,
        attachment_laser_pointer,
        attachment_grenade_launcher,
        scope_collimator,
        scope_sniper
    }

    /// <summary>
    /// Raised when a purchase went through (or the item turned out to be owned already).
    /// </summary>
    public System.Action Purchased;

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        InitOnAwake();
    }

    protected override void InitOnAwake()
    {
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        foreach (IAPid id in System.Enum.GetValues(typeof(IAPid)))
        {
            if (id != IAPid.none && !IsDefault(id.ToString()))
            {
                AndroidInAppPurchaseManager.Instance.AddProduct(id.ToString());
            }
        }
        AndroidInAppPurchaseManager.Instance.LoadStore();
        Debug.Log(LogPrefix + "Billing connecting");
    }

    void OnDestroy()
    {
        AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;
    }

    static bool IsDefault(string SKU)
    {
        return SKU == IAPid.defaultLightWeapon.ToString() || SKU == IAPid.defaultHeavyWeapon.ToString() ||
               SKU == IAPid.defaultMedkit.ToString() || SKU == IAPid.defaultGrenade.ToString() ||
               SKU == "scope_" + Weapon.SightType.none || SKU == "scope_" + Weapon.SightType.iron || SKU == "scope_" + Weapon.SightType.optical;
    }

    public bool CheckIAP(string SKU)
    {
        return IsDefault(SKU) || AndroidInAppPurchaseManager.Instance.IsProductPurchased(SKU);
    }

    /// <summary>
    /// The store's details (price) of the SKU, or null while the store is not loaded.
    /// </summary>
    public GoogleProductTemplate GetIAPinfo(string SKU)
    {
        return AndroidInAppPurchaseManager.Instance.GetProductDetails(SKU);
    }

    public void Purchase(string SKU)
    {
        Debug.Log(LogPrefix + "Purchase " + SKU);
        PlayServices.GetInstance().ShowLoader("Purchasing...");
        if (!AndroidInAppPurchaseManager.Instance.IsConnected)
        {
            AndroidInAppPurchaseManager.Instance.LoadStore();
        }
        AndroidInAppPurchaseManager.Instance.Purchase(SKU);
    }

    void OnProductPurchased(BillingResult result)
    {
        PlayServices.GetInstance().HideLoader();
        if (result.isSuccess || result.response == BillingResult.ITEM_ALREADY_OWNED)
        {
            Debug.Log(LogPrefix + "Purchased " + result.SKU);
            PlayServices.GetInstance().AnalyticsSendEvent("Shop", "Purchase", result.SKU);
            if (Purchased != null)
            {
                Purchased();
            }
        }
        else
        {
            Debug.Log(LogPrefix + "Purchase of " + result.SKU + " failed: " + result.message);
            AndroidMessage.Create("Purchase failed", result.message);
        }
    }
}
