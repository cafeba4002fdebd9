using UnityEngine;

/// <summary>
/// A pickup placed in a level (ammo, battery, grenade, medkit): the player walking into it collects
/// it, as the player's CollectAmmo message, and it is gone.
/// </summary>
public class Pickup : MonoBehaviour
{
    public Weapon.AmmoType Ammo;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && Camera.main != null)
        {
            Debug.Log("Pickup " + Ammo);
            Camera.main.SendMessage("CollectAmmo", (int)Ammo);
            Destroy(gameObject);
        }
    }
}
