/*
 * Runs the player: Init fills the weapon slots, medkit and grenade from LoadWeapons, subscribes to
 * statistics, settings and anti-cheat events, and restores or resets health and consumables. Each
 * frame Update reads keyboard shortcuts, runs the auto-fire raycast and fades the damage overlay.
 * Health is an obscured int whose setter clamps it, starts the damage flash and the overheal
 * drain, and calls onPlayerHealthChanged, which reaches CheckDie and Die. Weapon switch, grenade
 * throw and medkit run as coroutines that clear FireEnabled while they last, tilting WeaponCamera
 * down to hide the swap and back up. Die, InterruptGame and LevelComplete each clear GameEnabled,
 * FireEnabled and input, stop statistics coroutines and show end screens.
 */
using UnityEngine;
using System.Collections;
using Opencoding.Console;
using Opencoding.CommandHandlerSystem;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

public class Agent_Human : AI_Agent
{
    /// <summary>
    /// AutoFire compares the raycast hit's layer with this; only hits on layer 11 start firing.
    /// </summary>
    private const int EnemyLayer = 11;

    [System.Serializable]
    public class WeaponSlot
    {
        public string SlotName;
        public Weapon SlotWeapon;
    }

    [Header("Weapons")]
    public Material Gloves;
    public List<WeaponSlot> WeaponSlots;
    public Camera WeaponCamera;
    public Weapon CurrentWeapon;
    private int WeaponIndex;
    [Header("Weapons UI")]
    public UnityEngine.UI.Text Clip;
    public UnityEngine.UI.Text Ammo;
    public UnityEngine.UI.Slider ClipSlider;
    public UnityEngine.UI.Button GrenadeThrow;
    public UnityEngine.UI.Button MedkitUse;
    [Header("Grenade")]
    public Weapon Grenade;
    [Header("Medkit")]
    public Weapon Medkit;
    [Header("Flashlight")]
    public Weapon_Flashlight Flashlight;
    [Header("UI")]
    public UnityEngine.UI.Image WeaponIcon;
    public GameObject DamageUI;
    /// <summary>
    /// Fetched lazily from DamageUI; DamageUI's Image needs a material, because SetColor is called
    /// on DamageMaterial.
    /// </summary>
    private UnityEngine.UI.Image DamageImage;
    private Material DamageMaterial;
    public GameObject DieUI;
    public GameObject GameOverUI;
    public GameObject EndGameUI;
    public GameObject LevelCompleteUI;
    public GameObject Statistics;
    private GameObject GunCamera;
    /// <summary>
    /// Overlay alpha: set to 1 on a hit, lowered by deltaTime each frame, then parked at -999 so
    /// the cleanup branch runs only once.
    /// </summary>
    private float DamageAnimationValue;

    /// <summary>
    /// ObscuredInt from the anti-cheat library keeps the value obscured in memory; the casts
    /// convert to and from int.
    /// </summary>
    private ObscuredInt _PlayerHealth;
    public override int Health
    {
        get
        {
            return (int)_PlayerHealth;
        }
        set
        {
            // Only a decrease starts the red flash; heals and unchanged values do not.
            if (value < (int)_PlayerHealth)
            {
                DamageAnimationValue = 1.0f;
            }
            // Going over BaseHealth from at or below it starts a drain, so a change while overhealed
            // does not start another; the stored value is still clamped to 0..999.
            if (value > BaseHealth && (int)_PlayerHealth <= BaseHealth)
            {
                StartCoroutine(OverHeal());
            }
            _PlayerHealth = (ObscuredInt)Mathf.Clamp(value, 0, 999);
            // Every write refreshes the UI and notifies onPlayerHealthChanged, which includes
            // CheckDie.
            PlayerDataManager.UpdateUI.Invoke();
            if (onPlayerHealthChanged != null)
            {
                onPlayerHealthChanged();
            }
        }
    }

    private IEnumerator OverHeal()
    {
        // Makes 21 passes (i from 0 to 20), removing one point per second, so a drain takes up to
        // 21 health over about 21 seconds. It writes the field directly, bypassing the setter, so
        // it neither flashes the overlay nor starts another drain, but it still notifies
        // listeners.
        int i = 0;
        while (i <= 20)
        {
            _PlayerHealth = (ObscuredInt)((int)_PlayerHealth - 1);
            PlayerDataManager.UpdateUI.Invoke();
            if (onPlayerHealthChanged != null)
            {
                onPlayerHealthChanged();
            }
            yield return new WaitForSeconds(1.0f);
            i++;
        }
    }

    public System.Action onPlayerHealthChanged;
    private Rigidbody rigid;
    private CharacterController controller;
    private RaycastHit AutoFireHit;
    private System.Action<int> OnAmmoPickup;

    public bool isTarget = true;
    private bool FireEnabled = true;
    private bool GameEnabled = true;

    public override void Init()
    {
        NewAI.GetInstance().RegisterHuman(gameObject);
        // Load returns the slot weapons at 0 and 1, the medkit at 2 and the grenade at 3; the
        // medkit and grenade stay hidden except during their coroutines.
        Weapon[] loadedWeapons = LoadWeapons.GetInstance().Load();
        WeaponSlots[0].SlotWeapon = loadedWeapons[0];
        WeaponSlots[1].SlotWeapon = loadedWeapons[1];
        Medkit = loadedWeapons[2];
        Grenade = loadedWeapons[3];
        Medkit.gameObject.SetActive(false);
        Grenade.gameObject.SetActive(false);
        Gloves.SetColor("_Color", GetGlovesColor());
        // Removed here and added again near the end, so a repeated Init leaves a single
        // subscription.
        StatisticsManager.GetInstance().OnFrag -= KillsByWeapon;
        PlayServices.GetInstance().PrepareAD();
        // Rigidbody and CharacterController sit on the parent; the body stays kinematic while the
        // controller moves it, until death or a fatal explosion makes it physical.
        rigid = transform.parent.gameObject.GetComponent<Rigidbody>();
        controller = transform.parent.gameObject.GetComponent<CharacterController>();
        GunCamera = GameObject.FindGameObjectWithTag("GunCamera");
        PlayServices.GetInstance().HideLoader();
        StatisticsManager.GetInstance().Reset();
        onPlayerHealthChanged += CheckDie;
        InputAxisWrapper.EnableInput = true;
        rigid.isKinematic = true;
        PlayerDataManager.UpdateData += EndFire;
        PlayerDataManager.UpdateData += AutoFireToggle;

        // Reads the current setting once; after that, UpdateData keeps AutoFireLocal in sync.
        AutoFireToggle();

        WeaponIndex = 0;
        CurrentWeapon = WeaponSlots[WeaponIndex].SlotWeapon;
        WeaponIcon.sprite = CurrentWeapon.WeaponIcon;
        WeaponIcon.GetComponentInChildren<UnityEngine.UI.Text>().text = CurrentWeapon.WeaponName;
        UpdatePlayerSpeed();
        // Every slot weapon starts inactive and still receives ammo pickups; only the current one
        // is turned back on.
        foreach (WeaponSlot s in WeaponSlots)
        {
            s.SlotWeapon.gameObject.SetActive(false);
            OnAmmoPickup += s.SlotWeapon._CollectAmmo;
        }
        OnAmmoPickup += Flashlight._CollectAmmo;
        CurrentWeapon.gameObject.SetActive(true);
        SetUI();
        // A negative CurrentArena carries over the saved grenades, medkits and health; an arena
        // starts at 100 health with none. Writing _PlayerHealth directly skips the flash and
        // overheal logic.
        if (PlayerDataManager.CurrentArena < 0)
        {
            Grenade.Ammo = PlayerDataManager.Grenades;
            Medkit.Ammo = PlayerDataManager.Medkit;
            _PlayerHealth = PlayerDataManager.Health;
        }
        else
        {
            Grenade.Ammo = 0;
            Medkit.Ammo = 0;
            _PlayerHealth = 100;
        }
        PlayerDataManager.UpdateUI.Invoke();
        OnAmmoPickup += Grenade._CollectAmmo;
        OnAmmoPickup += Medkit._CollectAmmo;
        StatisticsManager.GetInstance().OnFrag += KillsByWeapon;
        CheatingDetectionStart();
        CommandHandlers.RegisterCommandHandlers(this);
    }

    private void CheatingDetectionStart()
    {
        ObscuredPrefs.onAlterationDetected += Cheater;
        ObscuredCheatingDetector.StartDetection(Cheater);
    }

    private void CheatingDetectionStop()
    {
        ObscuredPrefs.onAlterationDetected -= Cheater;
        ObscuredCheatingDetector.StopDetection();
    }

    /// <summary>
    /// Runs when tampering is detected: it reports the event, shows a warning, deals damage equal
    /// to current health (which counts only while GameEnabled), throws the body with Explosion and
    /// then calls PlayerDataManager.Exterminatus.
    /// </summary>
    private void Cheater()
    {
        PlayServices.GetInstance().AnalyticsSendEvent("Misc", "Cheating");
        SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Cheating detected! Have fun!", MessageBox.MessageType.Warning, 5.0f);
        TakeDamage(Health);
        Explosion(transform.position);
        PlayerDataManager.Exterminatus();
    }

    private void Update()
    {
        // DisableKeyboardInput turns off only these shortcuts; AutoFire and the damage fade still
        // run every frame.
        if (!InputAxisWrapper.DisableKeyboardInput)
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                Reload();
            }
            if (Input.GetKeyDown(KeyCode.E))
            {
                NextWeapon();
            }
            if (Input.GetKeyDown(KeyCode.Q))
            {
                PrevWeapon();
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                ThrowGrenade();
            }
        }

        AutoFire();
        DamageAnimation();
    }

    private void DamageAnimation()
    {
        if (DamageImage == null)
        {
            DamageImage = DamageUI.GetComponent<UnityEngine.UI.Image>();
        }
        if (DamageImage != null && DamageImage.material != null)
        {
            DamageMaterial = DamageImage.material;
        }
        // Example: a hit sets 1.0, and at 60 fps the value drops about 0.017 per frame, so the red
        // overlay fades out over about a second.
        if (DamageAnimationValue > Mathf.Epsilon)
        {
            if (!DamageUI.activeSelf)
            {
                DamageUI.SetActive(true);
            }
            DamageAnimationValue -= Time.deltaTime;
            DamageMaterial.SetColor("_Color", new Color(0.5f, 0, 0, DamageAnimationValue));
        }
        else if (DamageAnimationValue > -1.0f)
        {
            // Runs once after each fade: it clears the alpha and parks the value at -999 so this
            // branch is skipped until the next hit. The value starts at 0, so on the first frame
            // this branch hides the overlay.
            DamageMaterial.SetColor("_Color", new Color(0.5f, 0, 0, 0));
            DamageAnimationValue = -999.0f;
            if (DamageUI.activeSelf)
            {
                DamageUI.SetActive(false);
            }
        }
    }

    private bool AutoFireLocal;
    private void AutoFire()
    {
        if (AutoFireLocal)
        {
            if (FireEnabled)
            {
                // Casts from the agent along its forward vector up to the current weapon's
                // MaxRange; the first collider hit decides.
                if (Physics.Raycast(gameObject.transform.position, gameObject.transform.forward, out AutoFireHit, CurrentWeapon.MaxRange))
                {
                    if (AutoFireHit.collider.gameObject.layer == EnemyLayer)
                    {
                        // StartFire and EndFire check isFiring, so calling them every frame starts
                        // or stops firing only when the state changes.
                        StartFire();
                    }
                    else
                    {
                        EndFire();
                    }
                }
                else
                {
                    EndFire();
                }
            }
        }
    }

    void OnDestroy()
    {
        // NewAI and StatisticsManager may already be gone at teardown, so both are null-checked.
        if (NewAI.GetInstance() != null)
        {
            NewAI.GetInstance().RemoveNeutralUnit(gameObject);
        }
        CommandHandlers.UnregisterCommandHandlers(this);
        PlayerDataManager.UpdateData -= EndFire;
        PlayerDataManager.UpdateData -= AutoFireToggle;
        if (StatisticsManager.GetInstance() != null)
        {
            StatisticsManager.GetInstance().OnFrag -= KillsByWeapon;
        }
        CheatingDetectionStop();
    }

    private void SetUI()
    {
        // Balanced by the -= in ChangeWeapon; without it the old weapon would keep writing to the
        // HUD. Invoking both events once then shows the new weapon's values at once.
        CurrentWeapon.onClipChanged += ClipChanged;
        CurrentWeapon.onAmmoChanged += AmmoChanged;
        ClipSlider.maxValue = CurrentWeapon.ClipSize;
        if (CurrentWeapon.onClipChanged != null)
        {
            CurrentWeapon.onClipChanged();
        }
        if (CurrentWeapon.onAmmoChanged != null)
        {
            CurrentWeapon.onAmmoChanged();
        }
    }

    public override void TakeDamage(int DamageValue)
    {
        // Once GameEnabled is false after death, interrupt or completion, damage is ignored.
        if (GameEnabled)
        {
            Health -= DamageValue;
        }
    }

    private IEnumerator DamageUICoroutine()
    {
        yield return null;
        DamageUI.SetActive(true);
        if (DamageImage == null)
        {
            DamageImage = DamageUI.GetComponent<UnityEngine.UI.Image>();
        }
        if (DamageImage != null && DamageImage.material != null)
        {
            DamageMaterial = DamageImage.material;
        }
        float a = 1.0f;
        while (a > Mathf.Epsilon)
        {
            a -= Time.deltaTime;
            DamageMaterial.SetColor("_Color", new Color(0.5f, 0, 0, a));
            yield return null;
        }
        DamageMaterial.SetColor("_Color", new Color(0.5f, 0, 0, 0));
        DamageUI.SetActive(false);
    }

    public void Explosion(Vector3 position)
    {
        // Deals 90% to 99% of BaseHealth, e.g. 90 to 99 at 100, so an explosion kills only an
        // already hurt player.
        TakeDamage(Utils.RandomRange(BaseHealth - (BaseHealth / 10), BaseHealth - 1));
        if (Health <= 0)
        {
            // Only on death: input is cut, the controller is disabled and the body made physical,
            // so AddExplosionForce (50000, radius 10, upward modifier 10) and a torque throw it.
            // If rigid is unset, it is looked up on this object rather than on the parent.
            InputAxisWrapper.EnableInput = false;
            if (rigid == null)
            {
                rigid = GetComponent<Rigidbody>();
            }
            controller.enabled = false;
            rigid.isKinematic = false;
            rigid.AddExplosionForce(50000, position, 10.0f, 10.0f);
            rigid.AddTorque(Vector3.one * 5);
        }
    }

    private void CheckDie()
    {
        // Die clears GameEnabled, so later health changes do not run Die again.
        if (Health <= 0 && GameEnabled)
        {
            Die();
        }
    }

    public override void Die()
    {
        PlayServices.GetInstance().AnalyticsSendEvent("Player", "Die");
        GameEnabled = false;
        GunCamera.SetActive(false);
        InputAxisWrapper.EnableInput = false;
        FireEnabled = false;
        EndFire();
        StatisticsManager.GetInstance().StopAllCoroutines();
        DieUI.SetActive(true);
        StartCoroutine(DiePlayer());
    }

    private IEnumerator DiePlayer()
    {
        controller.enabled = false;
        rigid.isKinematic = false;
        // The velocity is zeroed at once, so a fatal explosion's throw that follows is kept; the
        // push waits for the body to be live.
        rigid.velocity = Vector3.zero;
        yield return null;
        yield return null;
        rigid.AddForce(-transform.forward * 5);
        rigid.AddTorque(Vector3.one * 5);
        // The game over and statistics screens appear five seconds after the push.
        yield return new WaitForSeconds(5.0f);
        GameOverUI.SetActive(true);
        Statistics.SetActive(true);
    }

    public void InterruptGame()
    {
        PlayServices.GetInstance().AnalyticsSendEvent("Player", "Interrupt");
        Time.timeScale = 1;
        InputAxisWrapper.EnableInput = false;
        FireEnabled = false;
        EndFire();
        GameEnabled = false;
        StatisticsManager.GetInstance().StopAllCoroutines();
        EndGameUI.SetActive(true);
        Statistics.SetActive(true);
    }

    public void LevelComplete()
    {
        PlayServices.GetInstance().AnalyticsSendEvent("Player", "Complete");
        // No bites during the level and no kills each unlock an achievement.
        if (StatisticsManager.GetInstance().Bites == 0)
        {
            Achievement_Unlocker.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_clear_hands);
        }
        if (StatisticsManager.GetInstance().Kills == 0)
        {
            Achievement_Unlocker.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_speed_run);
        }
        InputAxisWrapper.EnableInput = false;
        FireEnabled = false;
        EndFire();
        GameEnabled = false;
        StatisticsManager.GetInstance().StopAllCoroutines();
        Levels_Manager.GetInstance().UnlockNextLevel();
        StartCoroutine(LevelCompleteCoroutine());
    }

    private IEnumerator LevelCompleteCoroutine()
    {
        // WaitForSeconds uses scaled time, so at 0.2 the one-second wait lasts about five real
        // seconds before the screens appear and time returns to 1.
        Time.timeScale = 0.2f;
        yield return new WaitForSeconds(1.0f);
        LevelCompleteUI.SetActive(true);
        Statistics.SetActive(true);
        Time.timeScale = 1;
    }

    [CommandHandler]
    void IDDQD()
    {

    }

    [CommandHandler]
    void IDKFA()
    {

    }

    [CommandHandler]
    void KeyInput()
    {

    }

    [CommandHandler]
    public void FlashlightToggle()
    {
        // The flashlight's isFiring serves as its on state.
        if (!Flashlight.isFiring)
        {
            Flashlight.FlashlightOn();
        }
        else
        {
            Flashlight.FlashlightOff();
        }
    }

    public void ThrowGrenade()
    {
        // Ignored while another action has cleared FireEnabled; a current weapon with a grenade
        // launcher fires a launched grenade, otherwise a hand grenade is thrown.
        if (FireEnabled)
        {
            if (CurrentWeapon.HasGrenade)
            {
                FireGrenade();
            }
            else
            {
                StartCoroutine(_ThrowGrenade());
            }
        }
    }

    [Space(10)]
    public PhysicMaterial GrenadeFromLauncher;
    private void FireGrenade()
    {
        // Needs a loaded grenade, no reload in progress and the two-second cooldown to be over.
        if (Grenade.Clip <= 0 || CurrentWeapon.Reloading || GrenadeLaucherCD)
        {
            return;
        }
        StartCoroutine(GrenadeLaucnherCooldown());
        // Example: Clip 1 and Ammo 3 become Clip 0, then Ammo 2 and Clip 1 again; with Ammo 0 the
        // clip stays at 0; an Ammo of -1 refills the clip to ClipSize.
        Grenade.Clip--;
        if (Grenade.Ammo > 0)
        {
            Grenade.Ammo--;
            Grenade.Clip++;
        }
        if (Grenade.Ammo == -1)
        {
            Grenade.Clip = Grenade.ClipSize;
        }
        // Spawns one unit ahead of the weapon's GrenadeLauncher attachment, aimed forward; weapons
        // with HasGrenade are expected to carry that attachment.
        EffectManager.GetInstance().InstantiateEffect(GrenadeFromLauncher, CurrentWeapon.Attachments.Find(query => query.Type == Weapon.AttachmentType.GrenadeLauncher).AttachmentObject.transform.position + transform.forward, transform.forward, null, 1.5f);
    }

    private bool GrenadeLaucherCD;
    public GameObject GrenadeIcon;
    public GameObject GrenadeLauncherIcon;

    private IEnumerator GrenadeLaucnherCooldown()
    {
        GrenadeLaucherCD = true;
        yield return new WaitForSeconds(2.0f);
        GrenadeLaucherCD = false;
    }

    private IEnumerator _ThrowGrenade()
    {
        // Clearing FireEnabled blocks auto fire, weapon switching, the medkit and further throws
        // until the sequence ends.
        FireEnabled = false;
        EndFire();
        // Each RotateTotarget at speed 2 takes about half a second; tilting to -85 hides the swap
        // from view.
        yield return StartCoroutine(RotateTotarget(Quaternion.Euler(-85, 0, 0), 2));
        CurrentWeapon.gameObject.SetActive(false);
        Grenade.AnimatorRewind();
        Grenade.gameObject.SetActive(true);
        // The grenade animation is rewound and played in view; after 0.8 s the camera tilts down
        // again to swap the weapon back.
        Grenade.StartFire();
        yield return StartCoroutine(RotateTotarget(Quaternion.Euler(0, 0, 0), 2));
        yield return new WaitForSeconds(0.8f);
        yield return StartCoroutine(RotateTotarget(Quaternion.Euler(-85, 0, 0), 2));
        CurrentWeapon.gameObject.SetActive(true);
        Grenade.gameObject.SetActive(false);
        yield return StartCoroutine(RotateTotarget(Quaternion.Euler(0, 0, 0), 2));
        FireEnabled = true;
    }

    public void UseMedkit()
    {
        if (FireEnabled)
        {
            StartCoroutine(_UseMedkit());
        }
    }

    private IEnumerator _UseMedkit()
    {
        // Uses the same lock-and-tilt pattern as the grenade throw, with the medkit shown for 1.2
        // s.
        FireEnabled = false;
        EndFire();
        yield return StartCoroutine(RotateTotarget(Quaternion.Euler(-85, 0, 0), 2));
        Medkit.gameObject.SetActive(true);
        Medkit.StartFire();
        yield return new WaitForSeconds(1.2f);
        Medkit.gameObject.SetActive(false);
        yield return StartCoroutine(RotateTotarget(Quaternion.Euler(0, 0, 0), 2));
        FireEnabled = true;
    }

    private void ClipChanged()
    {
        Clip.text = CurrentWeapon.Clip.ToString();
        ClipSlider.value = CurrentWeapon.Clip;
    }

    private void AmmoChanged()
    {
        // A CollectableClipID of 0 is shown as an infinite reserve.
        Ammo.text = ((int)CurrentWeapon.CollectableClipID == 0) ? "∞" : CurrentWeapon.Ammo.ToString();
    }

    /// <summary>
    /// Every subscribed _CollectAmmo gets the id: both slot weapons, the flashlight, the grenade
    /// and the medkit; each handler decides whether it applies.
    /// </summary>
    private void CollectAmmo(int id)
    {
        if (OnAmmoPickup != null)
        {
            OnAmmoPickup(id);
        }
    }

    private void KillsByWeapon()
    {
    }

    public void StartFire()
    {
        if (CurrentWeapon != null)
        {
            if (!CurrentWeapon.isFiring)
            {
                CurrentWeapon.StartFire();
                // The noise beacon is added at the player's position with the weapon's Loudness
                // only when firing starts, not on each frame it continues.
                NewAI.GetInstance().AddBeacon(transform.position, CurrentWeapon.Loudness);
            }
        }
    }

    public void EndFire()
    {
        if (CurrentWeapon != null)
        {
            if (CurrentWeapon.isFiring)
            {
                CurrentWeapon.EndFire();
            }
        }
    }

    void AutoFireToggle()
    {
        AutoFireLocal = PlayerDataManager.AutoFire;
    }

    public void Reload()
    {
        CurrentWeapon.Reload();
    }

    public void NextWeapon()
    {
        if (FireEnabled)
        {
            StartCoroutine(ChangeWeapon(1));
        }
    }

    public void PrevWeapon()
    {
        if (FireEnabled)
        {
            StartCoroutine(ChangeWeapon(-1));
        }
    }

    private IEnumerator ChangeWeapon(int increment)
    {
        // FireEnabled stays false until the new weapon is raised and another 0.5 s has passed, so
        // switches cannot stack.
        FireEnabled = false;
        CurrentWeapon.Reloading = false;
        WeaponIndex += increment;
        // Wraps around: with two slots, 1 + 1 becomes 0 and 0 - 1 becomes 1.
        if (WeaponIndex > WeaponSlots.Count - 1)
        {
            WeaponIndex = 0;
        }
        if (WeaponIndex < 0)
        {
            WeaponIndex = WeaponSlots.Count - 1;
        }
        yield return StartCoroutine(RotateTotarget(Quaternion.Euler(-85, 0, 0), 2));
        // The swap happens while the camera is tilted down: the old weapon is hidden, HUD handlers
        // move to the new one, and the grenade and launcher icons are toggled.
        CurrentWeapon.gameObject.SetActive(false);
        CurrentWeapon.onClipChanged -= ClipChanged;
        CurrentWeapon.onAmmoChanged -= AmmoChanged;
        CurrentWeapon = WeaponSlots[WeaponIndex].SlotWeapon;
        WeaponIcon.sprite = CurrentWeapon.WeaponIcon;
        WeaponIcon.GetComponentInChildren<UnityEngine.UI.Text>().text = CurrentWeapon.WeaponName;
        CurrentWeapon.gameObject.SetActive(true);
        GrenadeIcon.SetActive(!CurrentWeapon.HasGrenade);
        GrenadeLauncherIcon.SetActive(CurrentWeapon.HasGrenade);
        SetUI();
        UpdatePlayerSpeed();
        yield return StartCoroutine(RotateTotarget(Quaternion.Euler(0, 0, 0), 2));
        yield return new WaitForSeconds(0.5f);
        FireEnabled = true;
    }

    private void UpdatePlayerSpeed()
    {
        // Example: 1 + (10 - Weight) / 10 × 4 gives 5 at weight 0, 3 at weight 5 and 1 at weight
        // 10.
        transform.parent.GetComponent<CharacterMoveAndLook>().Speed = 1 + (((10 - CurrentWeapon.Weight) / 10.0f) * 4);
    }

    private IEnumerator RotateTotarget(Quaternion target, float speed)
    {
        // Each frame p grows by deltaTime × speed and the rotation lerps from its current value by
        // p; Quaternion.Lerp clamps t, so the step where p reaches 1 lands exactly on the target.
        float p = 0;
        while (p < 1.0f)
        {
            p += Time.deltaTime * speed;
            WeaponCamera.transform.localRotation = Quaternion.Lerp(WeaponCamera.transform.localRotation, target, p);
            yield return null;
        }
    }

    private Color GetGlovesColor()
    {
        // Reads GlovesColor as nine digits, three per channel on a 0–255 scale; for example
        // "255128000" gives (1, ≈0.502, 0).
        string c = PlayerDataManager.GlovesColor;
        float r = (System.Convert.ToSingle(c.Substring(0, 3)) / 255);
        float g = (System.Convert.ToSingle(c.Substring(3, 3)) / 255);
        float b = (System.Convert.ToSingle(c.Substring(6, 3)) / 255);
        return new Color(r, g, b);
    }
}
