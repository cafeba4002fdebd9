using UnityEngine;

/// <summary>
/// The player's flashlight. Clip is the charge of the battery in use, Ammo the charge of spare
/// batteries; while on it uses BatteryDrain charge a second and swaps in a spare when empty.
/// Batteries come through _CollectAmmo (CollectableClipID Battery).
/// </summary>
public class Weapon_Flashlight : Weapon
{
    private const string f = "Flashlight ";

    public Light Light;
    public float BatteryDrain = 1f;

    private float Drained;

    protected override void Awake()
    {
        base.Awake();
        if (Light == null)
        {
            Light = GetComponentInChildren<Light>(true);
        }
        if (Light != null)
        {
            Light.enabled = isFiring;
        }
    }

    public override void StartFire()
    {
        FlashlightOn();
    }

    public override void EndFire()
    {
        FlashlightOff();
    }

    public void FlashlightOn()
    {
        if (Clip <= 0)
        {
            Reload();
        }
        if (Clip <= 0)
        {
            Debug.Log(f + "no battery");
            return;
        }
        isFiring = true;
        if (Light != null)
        {
            Light.enabled = true;
        }
        PlaySound(FireSound);
        Debug.Log(f + "on, battery " + Clip + "/" + Ammo);
    }

    public void FlashlightOff()
    {
        isFiring = false;
        if (Light != null)
        {
            Light.enabled = false;
        }
        Debug.Log(f + "off");
    }

    protected override void Update()
    {
        if (!isFiring)
        {
            return;
        }
        Drained += Time.deltaTime * BatteryDrain;
        while (Drained >= 1f && isFiring)
        {
            Drained -= 1f;
            Clip--;
            if (Clip <= 0)
            {
                Reload();
                if (Clip <= 0)
                {
                    FlashlightOff();
                }
            }
        }
    }

    void OnDisable()
    {
        if (isFiring)
        {
            FlashlightOff();
        }
    }
}
