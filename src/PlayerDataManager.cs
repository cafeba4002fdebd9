using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The saved game: progress, items, equipment and settings, kept in ObscuredPrefs so edits made
/// outside the game are detected. Setting a setting raises UpdateData.
/// </summary>
public static class PlayerDataManager
{
    private const string LogPrefix = "PlayerDataManager ";
    /// <summary>
    /// Saved list of the keys written through SetPrefs, so Exterminatus can wipe them.
    /// </summary>
    private const string PrefsKeys = "PrefsKeys";
    private static readonly string[] ProgressKeys =
    {
        "CurrentLevel", "CurrentLevelCheckpoint", "CurrentArena", "Health", "Medkit", "Grenades",
        "XP", "Arena", "PlayerName", "LightWeapon", "HeavyWeapon", "GlovesColor", PrefsKeys
    };
    private static bool Wiping;

    /// <summary>
    /// Never null: Agent_Human invokes it without a check.
    /// </summary>
    public static System.Action UpdateUI = delegate { };
    /// <summary>
    /// A setting changed.
    /// </summary>
    public static System.Action UpdateData = delegate { };
    /// <summary>
    /// The player's identity or progress was replaced.
    /// </summary>
    public static System.Action UpdatePlayer = delegate { };

    #region Progress
    public static int CurrentLevel
    {
        get { return ObscuredPrefs.GetInt("CurrentLevel", 0); }
        set { ObscuredPrefs.SetInt("CurrentLevel", value); }
    }

    /// <summary>
    /// Level * 10 + checkpoint number; 0 = none.
    /// </summary>
    public static int CurrentLevelCheckpoint
    {
        get { return ObscuredPrefs.GetInt("CurrentLevelCheckpoint", 0); }
        set { ObscuredPrefs.SetInt("CurrentLevelCheckpoint", value); }
    }

    /// <summary>
    /// Index of the arena being played; -1 = campaign.
    /// </summary>
    public static int CurrentArena
    {
        get { return ObscuredPrefs.GetInt("CurrentArena", -1); }
        set { ObscuredPrefs.SetInt("CurrentArena", value); }
    }

    public static int ByteData
    {
        get { return ObscuredPrefs.GetInt("ByteData", 0); }
        set { ObscuredPrefs.SetInt("ByteData", value); }
    }

    public static int Health
    {
        get { return ObscuredPrefs.GetInt("Health", 100); }
        set { ObscuredPrefs.SetInt("Health", value); }
    }

    public static int Medkit
    {
        get { return ObscuredPrefs.GetInt("Medkit", 0); }
        set { ObscuredPrefs.SetInt("Medkit", value); }
    }

    public static int Grenades
    {
        get { return ObscuredPrefs.GetInt("Grenades", 0); }
        set { ObscuredPrefs.SetInt("Grenades", value); }
    }

    public static int XP
    {
        get { return ObscuredPrefs.GetInt("XP", 0); }
        set { ObscuredPrefs.SetInt("XP", value); }
    }

    /// <summary>
    /// Best arena score.
    /// </summary>
    public static int Arena
    {
        get { return ObscuredPrefs.GetInt("Arena", 0); }
        set { ObscuredPrefs.SetInt("Arena", value); }
    }

    /// <summary>
    /// Play Games id of the player the progress belongs to.
    /// </summary>
    public static string PlayerName
    {
        get { return ObscuredPrefs.GetString("PlayerName", string.Empty); }
        set
        {
            ObscuredPrefs.SetString("PlayerName", value);
            UpdatePlayer();
        }
    }

    public static string LightWeapon
    {
        get { return ObscuredPrefs.GetString("LightWeapon", ShopManager.IAPid.defaultLightWeapon.ToString()); }
        set { ObscuredPrefs.SetString("LightWeapon", value); }
    }

    public static string HeavyWeapon
    {
        get { return ObscuredPrefs.GetString("HeavyWeapon", ShopManager.IAPid.defaultHeavyWeapon.ToString()); }
        set { ObscuredPrefs.SetString("HeavyWeapon", value); }
    }

    /// <summary>
    /// Nine digits, three per channel 0..255.
    /// </summary>
    public static string GlovesColor
    {
        get { return ObscuredPrefs.GetString("GlovesColor", "090070050"); }
        set { ObscuredPrefs.SetString("GlovesColor", value); }
    }

    public static int LastSountrack
    {
        get { return ObscuredPrefs.GetInt("LastSountrack", -1); }
        set { ObscuredPrefs.SetInt("LastSountrack", value); }
    }
    #endregion

    #region Settings
    /// <summary>
    /// GraphicsOptimizer.Performance; -1 = detect.
    /// </summary>
    public static int QualityLevel
    {
        get { return ObscuredPrefs.GetInt("QualityLevel", -1); }
        set { SetSetting("QualityLevel", value); }
    }

    public static bool AA
    {
        get { return ObscuredPrefs.GetBool("AA", false); }
        set { SetSetting("AA", value ? 1 : 0); }
    }

    public static bool Bloom
    {
        get { return ObscuredPrefs.GetBool("Bloom", false); }
        set { SetSetting("Bloom", value ? 1 : 0); }
    }

    public static bool SSAO
    {
        get { return ObscuredPrefs.GetBool("SSAO", false); }
        set { SetSetting("SSAO", value ? 1 : 0); }
    }

    /// <summary>
    /// Mixer decibels, -20..0.
    /// </summary>
    public static float MusicLevel
    {
        get { return ObscuredPrefs.GetFloat("MusicLevel", 0f); }
        set { SetSetting("MusicLevel", value); }
    }

    public static float SoundLevel
    {
        get { return ObscuredPrefs.GetFloat("SoundLevel", 0f); }
        set { SetSetting("SoundLevel", value); }
    }

    /// <summary>
    /// 0..3; the look speed is this times 100.
    /// </summary>
    public static float SensitivityLevel
    {
        get { return ObscuredPrefs.GetFloat("SensitivityLevel", 1f); }
        set { SetSetting("SensitivityLevel", value); }
    }

    public static bool Smooth
    {
        get { return ObscuredPrefs.GetBool("Smooth", true); }
        set { SetSetting("Smooth", value ? 1 : 0); }
    }

    public static bool AutoFire
    {
        get { return ObscuredPrefs.GetBool("AutoFire", false); }
        set { SetSetting("AutoFire", value ? 1 : 0); }
    }

    public static bool Radar
    {
        get { return ObscuredPrefs.GetBool("Radar", true); }
        set { SetSetting("Radar", value ? 1 : 0); }
    }

    public static bool Tutorial
    {
        get { return ObscuredPrefs.GetBool("Tutorial", true); }
        set { SetSetting("Tutorial", value ? 1 : 0); }
    }

    public static bool Halloween
    {
        get { return ObscuredPrefs.GetBool("Halloween", false); }
        set { SetSetting("Halloween", value ? 1 : 0); }
    }

    public static bool Christmas
    {
        get { return ObscuredPrefs.GetBool("Christmas", false); }
        set { SetSetting("Christmas", value ? 1 : 0); }
    }

    static void SetSetting(string key, int value)
    {
        ObscuredPrefs.SetInt(key, value);
        UpdateData();
    }

    static void SetSetting(string key, float value)
    {
        ObscuredPrefs.SetFloat(key, value);
        UpdateData();
    }
    #endregion

    #region Keys
    /// <summary>
    /// Saves a flag or number under a free key (unlocked levels, per-SKU extras).
    /// </summary>
    public static void SetPrefs(string key, int value)
    {
        string keys = ObscuredPrefs.GetString(PrefsKeys, string.Empty);
        if (("|" + keys + "|").Contains("|" + key + "|") == false)
        {
            ObscuredPrefs.SetString(PrefsKeys, keys.Length == 0 ? key : keys + "|" + key);
        }
        ObscuredPrefs.SetInt(key, value);
    }

    public static void SetPrefs(string key, bool value)
    {
        SetPrefs(key, value ? 1 : 0);
    }

    /// <summary>
    /// Saved SightType of the SKU; -1 = none chosen (the weapon's first sight).
    /// </summary>
    public static int GetScope(string SKU)
    {
        return ObscuredPrefs.GetInt(SKU + "_scope", -1);
    }

    public static void SetScope(string SKU, int value)
    {
        SetPrefs(SKU + "_scope", value);
    }

    public static bool GetSilencer(string SKU)
    {
        return ObscuredPrefs.GetInt(SKU + "_silencer", 0) != 0;
    }

    public static void SetSilencer(string SKU, bool value)
    {
        SetPrefs(SKU + "_silencer", value);
    }

    public static bool GetLaser(string SKU)
    {
        return ObscuredPrefs.GetInt(SKU + "_laser", 0) != 0;
    }

    public static bool GetGrenadeLaucher(string SKU)
    {
        return ObscuredPrefs.GetInt(SKU + "_grenade", 0) != 0;
    }
    #endregion

    /// <summary>
    /// Wipes all saved progress (levels, items, XP, equipment and extras, player id); settings
    /// and ByteData (the level in play) stay.
    /// </summary>
    public static void Exterminatus()
    {
        // A tampered key read while wiping raises the alteration event again, which calls back
        // here.
        if (Wiping)
        {
            return;
        }
        Wiping = true;
        Debug.Log(LogPrefix + "Exterminatus: saved progress wiped");
        foreach (string key in ObscuredPrefs.GetString(PrefsKeys, string.Empty).Split('|'))
        {
            if (key.Length > 0)
            {
                ObscuredPrefs.DeleteKey(key);
            }
        }
        foreach (string key in ProgressKeys)
        {
            ObscuredPrefs.DeleteKey(key);
        }
        ObscuredPrefs.Save();
        Wiping = false;
        UpdatePlayer();
    }
}
