/*
 * Builds the player's four held items (light weapon, heavy weapon, medkit, grenade) as instances
 * parented to the main camera. GetWeapon finds a Weapon among all loaded objects by its
 * GoogleIAPKey and returns it only if ShopManager.CheckIAP approves the key. When the saved choice
 * yields null, the light and heavy slots fall back to their default keys.
 */
using System;
using UnityEngine;

public class LoadWeapons : Singleton<LoadWeapons>
{
    private Weapon[] AllWeapons;

    private const string Prefix = "LoadWeapons ";

	public Weapon[] Load()
	{
		// Loading the Weapons folder puts the prefabs in memory, where
		// Resources.FindObjectsOfTypeAll in GetWeapon can find them; the count is only logged.
		UnityEngine.Object[] allWeaponsPrefabs = Resources.LoadAll("Weapons");

		Debug.Log(Prefix + "Loaded " + allWeaponsPrefabs.Length + " weapons");

		Weapon LightWeapon = GetLightWeapon();
		Weapon HeavyWeapon = GetHeavyWeapon();
		Weapon Medkit = GetWeapon("defaultMedkit");
		Weapon Granade = GetWeapon("defaultGrenade");

		GameObject LightWeaponGameObject = Instantiate(LightWeapon.gameObject);
		GameObject HeavyWeaponGameObject = Instantiate(HeavyWeapon.gameObject);
		GameObject MedkitGO = Instantiate(Medkit.gameObject);
		GameObject GranadeGO = Instantiate(Granade.gameObject);

		// Switches to the spawned copies' components, so the returned array holds scene objects
		// rather than prefabs.
		LightWeapon = LightWeaponGameObject.GetComponent<Weapon>();
		HeavyWeapon = HeavyWeaponGameObject.GetComponent<Weapon>();
		Medkit = MedkitGO.GetComponent<Weapon>();
		Granade = GranadeGO.GetComponent<Weapon>();

		LightWeaponGameObject.transform.parent = Camera.main.transform;
		// Negating the pivot's offset from the object places the pivot near the camera origin.
		LightWeaponGameObject.transform.localPosition = -(LightWeapon.Pivot.position - LightWeaponGameObject.transform.position);
		LightWeaponGameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);

		HeavyWeaponGameObject.transform.parent = Camera.main.transform;
		HeavyWeaponGameObject.transform.localPosition = -(HeavyWeapon.Pivot.position - HeavyWeaponGameObject.transform.position);
		HeavyWeaponGameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);

		MedkitGO.transform.parent = Camera.main.transform;
		MedkitGO.transform.localPosition = Vector3.zero;
		MedkitGO.transform.localRotation = Quaternion.Euler(Vector3.zero);

		GranadeGO.transform.parent = Camera.main.transform;
		// The extra forward term moves the grenade a further 0.3 units back along the camera's
		// local z.
		GranadeGO.transform.localPosition = -(Granade.Pivot.position + Vector3.forward * 0.3f - GranadeGO.transform.position);
		GranadeGO.transform.localRotation = Quaternion.Euler(Vector3.zero);

		// Slot order is fixed: 0 light, 1 heavy, 2 medkit, 3 grenade.
		Weapon[] weapons = new Weapon[4];

		weapons[0] = LightWeapon;
		weapons[1] = HeavyWeapon;
		weapons[2] = Medkit;
		weapons[3] = Granade;

		return weapons;
	}

    private Weapon GetLightWeapon()
    {
        return GetWeapon(PlayerDataManager.LightWeapon) ?? GetWeapon("defaultLightWeapon");
    }

    private Weapon GetHeavyWeapon()
    {
		return GetWeapon(PlayerDataManager.HeavyWeapon) ?? GetWeapon("defaultHeavyWeapon");
    }

    private Weapon GetWeapon(string key)
    {
        AllWeapons = Resources.FindObjectsOfTypeAll<Weapon>();
        foreach (var weapon in AllWeapons) {
            // The first object with a matching key decides the result; if CheckIAP rejects it,
            // null is returned and no further objects are checked.
            if (weapon.GoogleIAPKey.ToString() == key) {
				return Singleton<ShopManager>.GetInstance().CheckIAP(key) ? weapon : null;
			}
        }
		return null;
    }
}
