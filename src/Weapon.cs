using System.Collections;
using System.Collections.Generic;
using FileHelpers;
using UnityEngine;

/// <summary>
/// A gun, an item (medkit, grenade) or a shop attachment. Figures come from the weapon CSV row of
/// its SKU; the sight and attachments saved for the SKU change them.
/// </summary>
public class Weapon : MonoBehaviour
{
    private const string LogPrefix = "Weapon ";
    /// <summary>
    /// Must match the enemy physics layer (see Agent_Human).
    /// </summary>
    private const int EnemyLayer = 11;
    /// <summary>
    /// Damage of one bullet per unit of caliber; a head shot counts double.
    /// </summary>
    private const float DamagePerCaliber = 3f;
    private const float SilencerLoudness = 0.3f;
    private const float LaserSpread = 0.5f;
    private const float ScopeSpread = 0.75f;

    public enum AmmoType { None = 0, Pistol, Shotgun, Rifle, Grenade, Medkit, Battery }
    public enum _Slot { None, LightWeapon, HeavyWeapon }
    public enum WeaponClassType { Pistol, Shotgun, Rifle, Medkit, Grenade, Flashlight, Attachment }
    /// <summary>
    /// none, iron and optical come with the weapon; the others are sold as "scope_" + name.
    /// </summary>
    public enum SightType { none, iron, optical, collimator, sniper }
    public enum AttachmentType { Silencer, Laser, GrenadeLauncher }

    [System.Serializable]
    public class Sight
    {
        public SightType Type;
        public GameObject SightObject;
    }

    [System.Serializable]
    public class Attachment
    {
        public AttachmentType Type;
        public GameObject AttachmentObject;
        [HideInInspector]
        public bool isActive;
    }

    /// <summary>
    /// One row of Resources/WeaponsData.csv.
    /// </summary>
    [DelimitedRecord(","), IgnoreFirst(1), IgnoreEmptyLines]
    public class WeaponData
    {
        public string SKU;
        public string Name;
        public WeaponClassType Class;
        public float Caliber;
        public float Spread;
        public float MaxRange;
        public float FireRate;
        public float ReloadTime;
        public int ClipSize;
        public int MaxClips;
        public AmmoType Ammo;
        public float Loudness;
        public float Weight;
    }

    private static Dictionary<string, WeaponData> Data;

    [Header("Shop")]
    public ShopManager.IAPid GoogleIAPKey;
    public string WeaponName;
    public Sprite WeaponIcon;
    public WeaponClassType WeaponClass;
    public _Slot Slot;

    [Header("Figures")]
    public float Caliber;
    public float Spread;
    public float MaxRange;
    public float FireRate;
    public float ReloadTime;
    public int ClipSize;
    public int MaxClips;
    public AmmoType CollectableClipID;
    public float Loudness;
    public float Weight;

    [Header("Extras")]
    public List<Sight> Sights = new List<Sight>();
    public List<Attachment> Attachments = new List<Attachment>();
    [HideInInspector]
    public SightType CurrentSight;
    [HideInInspector]
    public bool HasGrenade;

    [Header("Model")]
    public Transform Pivot;
    public Transform Muzzle;
    public ParticleSystem MuzzleFlash;
    /// <summary>
    /// Thrown or shot instead of a ray when set (a grenade, an arrow); removed after its lifetime.
    /// </summary>
    public GameObject Projectile;
    public float ProjectileLifetime = 10f;
    public AudioClip FireSound;
    public AudioClip ReloadSound;

    [HideInInspector]
    public bool isFiring;
    [HideInInspector]
    public bool Reloading;

    [System.NonSerialized]
    public System.Action onClipChanged;
    [System.NonSerialized]
    public System.Action onAmmoChanged;

    private int _Clip;
    private int _Ammo;
    private float FireCooldown;
    private int ReloadToken;
    private float BaseSpread, BaseLoudness, BaseMaxRange, BaseWeight;
    private Animator anim;
    private AudioSource Source;

    /// <summary>
    /// Rounds ready to fire. Items (medkit, grenade) refresh the HUD counters on change.
    /// </summary>
    public int Clip
    {
        get { return _Clip; }
        set
        {
            _Clip = value;
            if (onClipChanged != null)
            {
                onClipChanged();
            }
            if (isItem)
            {
                PlayerDataManager.UpdateUI();
            }
        }
    }

    /// <summary>
    /// Spare rounds. A weapon that reloads instantly fills an empty clip as soon as ammo arrives.
    /// </summary>
    public int Ammo
    {
        get { return _Ammo; }
        set
        {
            bool arrived = value > _Ammo;
            _Ammo = value;
            if (onAmmoChanged != null)
            {
                onAmmoChanged();
            }
            if (isItem)
            {
                PlayerDataManager.UpdateUI();
            }
            if (arrived && _Clip <= 0 && ReloadTime <= 0f)
            {
                Reload();
            }
        }
    }

    private bool isItem
    {
        get { return WeaponClass == WeaponClassType.Medkit || WeaponClass == WeaponClassType.Grenade; }
    }

    private bool isEndless
    {
        get { return CollectableClipID == AmmoType.None; }
    }

    protected virtual void Awake()
    {
        isFiring = false;
        Reloading = false;
        anim = GetComponentInChildren<Animator>();
        Source = GetComponent<AudioSource>();
        if (Pivot == null)
        {
            Pivot = transform;
        }
        LoadCSVData();
        LoadExtra();
        CalculateWeaponParameters();
        SetSlot();
        // Guns start loaded with their spare clips; items start empty, their count comes from
        // the saved game.
        _Clip = isItem ? 0 : ClipSize;
        _Ammo = isItem ? 0 : ClipSize * MaxClips;
    }

    void OnDisable()
    {
        isFiring = false;
        Reloading = false;
    }

    static void LoadTable()
    {
        Data = new Dictionary<string, WeaponData>();
        TextAsset csv = Resources.Load<TextAsset>("WeaponsData");
        if (csv == null)
        {
            Debug.LogError(LogPrefix + "WeaponsData.csv not found in Resources");
            return;
        }
        foreach (WeaponData row in new FileHelperEngine<WeaponData>().ReadString(csv.text))
        {
            Data[row.SKU.Trim()] = row;
        }
        Debug.Log(LogPrefix + "Loaded data of " + Data.Count + " goods");
    }

    static WeaponData GetData(string sku)
    {
        if (Data == null)
        {
            LoadTable();
        }
        WeaponData row;
        return Data.TryGetValue(sku, out row) ? row : null;
    }

    /// <summary>
    /// Reads the figures of this weapon's SKU. A weapon without a SKU (the flashlight) keeps its
    /// inspector figures.
    /// </summary>
    public void LoadCSVData()
    {
        if (GoogleIAPKey != ShopManager.IAPid.none)
        {
            WeaponData row = GetData(GoogleIAPKey.ToString());
            if (row == null)
            {
                Debug.LogWarning(LogPrefix + "No data for " + GoogleIAPKey);
            }
            else
            {
                WeaponName = row.Name;
                WeaponClass = row.Class;
                Caliber = row.Caliber;
                Spread = row.Spread;
                MaxRange = row.MaxRange;
                FireRate = row.FireRate;
                ReloadTime = row.ReloadTime;
                ClipSize = row.ClipSize;
                MaxClips = row.MaxClips;
                CollectableClipID = row.Ammo;
                Loudness = row.Loudness;
                Weight = row.Weight;
            }
        }
        BaseSpread = Spread;
        BaseLoudness = Loudness;
        BaseMaxRange = MaxRange;
        BaseWeight = Weight;
    }

    /// <summary>
    /// Applies the sight and attachments saved for this SKU; unowned extras stay off and an
    /// unowned or unsaved sight falls back to the weapon's first one.
    /// </summary>
    public void LoadExtra()
    {
        string sku = GoogleIAPKey.ToString();
        int saved = PlayerDataManager.GetScope(sku);
        Sight chosen = Sights.Find(s => (int)s.Type == saved && SightOwned(s.Type));
        if (chosen == null && Sights.Count > 0)
        {
            chosen = Sights[0];
        }
        CurrentSight = chosen == null ? SightType.none : chosen.Type;
        foreach (Sight s in Sights)
        {
            if (s.SightObject != null)
            {
                s.SightObject.SetActive(s == chosen);
            }
        }

        foreach (Attachment a in Attachments)
        {
            a.isActive = AttachmentSaved(sku, a.Type) && ShopManager.GetInstance().CheckIAP(AttachmentSKU(a.Type));
            if (a.AttachmentObject != null)
            {
                a.AttachmentObject.SetActive(a.isActive);
            }
        }
        HasGrenade = Attachments.Exists(a => a.Type == AttachmentType.GrenadeLauncher && a.isActive);
    }

    /// <summary>
    /// Figures with the extras on: a silencer is quieter, a laser tighter, a scope tighter and
    /// farther; every extra adds its own weight.
    /// </summary>
    public void CalculateWeaponParameters()
    {
        Spread = BaseSpread;
        Loudness = BaseLoudness;
        MaxRange = BaseMaxRange;
        Weight = BaseWeight;
        foreach (Attachment a in Attachments)
        {
            if (!a.isActive)
            {
                continue;
            }
            if (a.Type == AttachmentType.Silencer)
            {
                Loudness *= SilencerLoudness;
            }
            if (a.Type == AttachmentType.Laser)
            {
                Spread *= LaserSpread;
            }
            AddExtraFigures(AttachmentSKU(a.Type));
        }
        if (CurrentSight > SightType.optical)
        {
            Spread *= ScopeSpread;
            AddExtraFigures("scope_" + CurrentSight);
        }
    }

    void AddExtraFigures(string sku)
    {
        WeaponData row = GetData(sku);
        if (row != null)
        {
            Weight += row.Weight;
            MaxRange += row.MaxRange;
        }
    }

    public void SetSlot()
    {
        switch (WeaponClass)
        {
            case WeaponClassType.Pistol:
                Slot = _Slot.LightWeapon;
                break;
            case WeaponClassType.Shotgun:
            case WeaponClassType.Rifle:
                Slot = _Slot.HeavyWeapon;
                break;
            default:
                Slot = _Slot.None;
                break;
        }
    }

    static bool SightOwned(SightType type)
    {
        return type <= SightType.optical || ShopManager.GetInstance().CheckIAP("scope_" + type);
    }

    static bool AttachmentSaved(string sku, AttachmentType type)
    {
        switch (type)
        {
            case AttachmentType.Silencer:
                return PlayerDataManager.GetSilencer(sku);
            case AttachmentType.Laser:
                return PlayerDataManager.GetLaser(sku);
            default:
                return PlayerDataManager.GetGrenadeLaucher(sku);
        }
    }

    public static string AttachmentSKU(AttachmentType type)
    {
        switch (type)
        {
            case AttachmentType.Silencer:
                return ShopManager.IAPid.attachment_silencer.ToString();
            case AttachmentType.Laser:
                return ShopManager.IAPid.attachment_laser_pointer.ToString();
            default:
                return ShopManager.IAPid.attachment_grenade_launcher.ToString();
        }
    }

    public void AnimatorRewind()
    {
        if (anim != null)
        {
            anim.Rebind();
        }
    }

    /// <summary>
    /// Items are used once at once; guns keep firing until EndFire.
    /// </summary>
    public virtual void StartFire()
    {
        if (isItem)
        {
            Use();
            return;
        }
        isFiring = true;
        Fire();
    }

    public virtual void EndFire()
    {
        isFiring = false;
    }

    protected virtual void Update()
    {
        if (FireCooldown > 0f)
        {
            FireCooldown -= Time.deltaTime;
        }
        if (isFiring)
        {
            Fire();
        }
    }

    /// <summary>
    /// Shoots every shot that is due at FireRate; an empty clip reloads.
    /// </summary>
    void Fire()
    {
        while (isFiring && !Reloading && FireCooldown <= 0f)
        {
            if (_Clip <= 0)
            {
                Reload();
                return;
            }
            Shot();
            FireCooldown += 1f / Mathf.Max(FireRate, 0.01f);
            if (_Clip <= 0)
            {
                Reload();
            }
        }
    }

    void Shot()
    {
        Clip--;
        StatisticsManager.GetInstance().Shots++;
        PlaySound(FireSound);
        if (MuzzleFlash != null)
        {
            MuzzleFlash.Play();
        }
        if (anim != null)
        {
            anim.SetTrigger("Fire");
        }

        Transform cam = Camera.main != null ? Camera.main.transform : transform;
        if (Projectile != null)
        {
            Throw(cam);
            return;
        }
        Vector3 direction = cam.rotation * Quaternion.Euler(Random.Range(-Spread, Spread), Random.Range(-Spread, Spread), 0) * Vector3.forward;
        RaycastHit hit;
        if (!Physics.Raycast(cam.position, direction, out hit, MaxRange))
        {
            return;
        }
        EffectManager.GetInstance().InstantiateEffect(hit.collider.sharedMaterial, hit.point, hit.normal, hit.collider.transform);

        GameObject target = hit.collider.gameObject;
        if (target.layer != EnemyLayer && !target.CompareTag("Enemy"))
        {
            return;
        }
        StatisticsManager stats = StatisticsManager.GetInstance();
        stats.Hits++;
        string part = target.name.ToLowerInvariant();
        float damage = Caliber * DamagePerCaliber;
        if (part.Contains("head"))
        {
            stats.HeadShots++;
            damage *= 2f;
        }
        else if (part.Contains("arm") || part.Contains("hand"))
        {
            stats.ArmShots++;
        }
        else if (part.Contains("leg") || part.Contains("foot") || part.Contains("knee"))
        {
            stats.LegShots++;
        }
        target.SendMessage("Hit", Mathf.Max(1, Mathf.RoundToInt(damage)), SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Starts a copy of the projectile in front of the camera; it flies on its own (Grenade, Arrow).
    /// </summary>
    void Throw(Transform cam)
    {
        Vector3 position = Muzzle != null ? Muzzle.position : cam.position + cam.forward;
        GameObject thrown = (GameObject)Instantiate(Projectile, position, cam.rotation);
        thrown.SetActive(true);
        Destroy(thrown, ProjectileLifetime);
    }

    /// <summary>
    /// Uses one item: the medkit overheals the player to BaseHealth + 20 (the 20 that
    /// Agent_Human's drain takes back), the grenade is thrown.
    /// </summary>
    void Use()
    {
        if (_Clip <= 0)
        {
            return;
        }
        Clip--;
        PlaySound(FireSound);
        if (WeaponClass == WeaponClassType.Medkit)
        {
            Agent_Human player = FindObjectOfType<Agent_Human>();
            if (player != null)
            {
                player.Health = player.BaseHealth + 20;
            }
        }
        else if (Projectile != null)
        {
            Throw(Camera.main != null ? Camera.main.transform : transform);
        }
        Debug.Log(LogPrefix + name + " used, " + (_Clip + _Ammo) + " left");
        Reload();
    }

    /// <summary>
    /// Takes ReloadTime, then fills the clip from Ammo (endless weapons from nothing). Setting
    /// Reloading to false cancels it.
    /// </summary>
    public void Reload()
    {
        if (Reloading || _Clip >= ClipSize || (!isEndless && _Ammo <= 0))
        {
            return;
        }
        if (ReloadTime <= 0f || !gameObject.activeInHierarchy)
        {
            FillClip();
            return;
        }
        StartCoroutine(ReloadCoroutine(++ReloadToken));
    }

    IEnumerator ReloadCoroutine(int token)
    {
        Reloading = true;
        PlaySound(ReloadSound);
        if (anim != null)
        {
            anim.SetTrigger("Reload");
        }
        yield return new WaitForSeconds(ReloadTime);
        if (Reloading && token == ReloadToken)
        {
            Reloading = false;
            FillClip();
        }
    }

    void FillClip()
    {
        int need = ClipSize - _Clip;
        if (isEndless)
        {
            Clip = ClipSize;
            return;
        }
        int take = Mathf.Min(need, _Ammo);
        _Ammo -= take;
        Clip = _Clip + take;
        if (onAmmoChanged != null)
        {
            onAmmoChanged();
        }
    }

    /// <summary>
    /// A collected clip of this weapon's kind adds a clip's worth, up to MaxClips spare clips.
    /// </summary>
    public void _CollectAmmo(int id)
    {
        if (id == (int)AmmoType.None || id != (int)CollectableClipID)
        {
            return;
        }
        int ammo = _Ammo + ClipSize;
        if (MaxClips > 0)
        {
            ammo = Mathf.Min(ammo, ClipSize * MaxClips);
        }
        Ammo = ammo;
        Debug.Log(LogPrefix + name + " collected ammo: " + _Clip + "/" + _Ammo);
    }

    protected void PlaySound(AudioClip clip)
    {
        if (Source != null && clip != null)
        {
            Source.clip = clip;
            Source.Play();
        }
    }
}
