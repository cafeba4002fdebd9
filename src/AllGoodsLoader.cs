using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop's goods: one display copy (under this object, hidden) of every sold weapon prefab in
/// the Resources "Weapons" folder, in store order.
/// </summary>
public class AllGoodsLoader : MonoBehaviour
{
    private const string LogPrefix = "AllGoodsLoader ";

    [System.Serializable]
    public class ShopItem
    {
        public string SKU;
        public Weapon weapon;
        public GameObject Root3D;
        public Sprite Icon2D;
    }

    public List<ShopItem> Goods = new List<ShopItem>();

    void Awake()
    {
        List<Weapon> prefabs = new List<Weapon>();
        foreach (Object loaded in Resources.LoadAll("Weapons"))
        {
            GameObject prefab = loaded as GameObject;
            Weapon weapon = prefab != null ? prefab.GetComponent<Weapon>() : null;
            if (weapon != null && weapon.GoogleIAPKey != ShopManager.IAPid.none)
            {
                prefabs.Add(weapon);
            }
        }
        prefabs.Sort((a, b) => a.GoogleIAPKey.CompareTo(b.GoogleIAPKey));

        Goods.Clear();
        foreach (Weapon prefab in prefabs)
        {
            GameObject copy = (GameObject)Instantiate(prefab.gameObject, transform.position, transform.rotation);
            copy.transform.SetParent(transform);
            copy.SetActive(false);
            Weapon weapon = copy.GetComponent<Weapon>();
            Goods.Add(new ShopItem
            {
                SKU = weapon.GoogleIAPKey.ToString(),
                weapon = weapon,
                Root3D = copy,
                Icon2D = weapon.WeaponIcon
            });
        }
        Debug.Log(LogPrefix + "Loaded " + Goods.Count + " goods");
    }

    /// <summary>
    /// Re-applies the sight and attachments saved for the SKU to its display copy.
    /// </summary>
    public void Refresh(string SKU)
    {
        ShopItem item = Goods.Find(good => good.SKU == SKU);
        if (item == null)
        {
            Debug.LogWarning(LogPrefix + "No goods " + SKU);
            return;
        }
        item.weapon.LoadExtra();
        item.weapon.CalculateWeaponParameters();
    }
}
