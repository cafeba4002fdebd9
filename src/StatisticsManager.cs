using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using System;
using FileHelpers;

/// <summary>
/// Session statistics singleton. Setting any counter recomputes score and/or XP and raises
/// OnDataUpdated, so callers only assign counters and never touch Score or XP directly.
/// </summary>
public class StatisticsManager : Singleton<StatisticsManager> {

    /// <summary>
    /// Количество уровней
    /// </summary>
    const int LevelsCount = 22;
    /// <summary>
    /// Количество ХП необходимое для получения первого уровня
    /// </summary>
    const int Level1XP = 1000;

    /// <summary>
    /// Backing fields are only written through their properties; Reset assigns via properties too, so
    /// each zeroing fires events and recomputes XP against the old XPcache.
    /// </summary>
    private int _Shots;
    /// <summary>
    /// Общее количество произведённых выстрелов
    /// </summary>
    /// <value>The shots.</value>
    public int Shots {
        get { return _Shots; }
        set {
            _Shots = value;
            UpdateXP();
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    private int _Hits;
    /// <summary>
    /// Общее количество попаданий
    /// </summary>
    /// <value>The hits.</value>
    public int Hits {
        get { return _Hits; }
        set {
            _Hits = value;
            UpdateXP();
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    private int _Kills;
    /// <summary>
    /// Общее количество убитых зомби
    /// </summary>
    /// <value>The kills.</value>
    public int Kills {
        get { return _Kills; }
        set {
            _Kills = value;
            if (OnFrag != null)
                OnFrag();
            // Kills feeds both score and XP, so the recomputes must run after the new value is
            // stored.
            UpdateScore();
            UpdateXP();
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    private int _KillsByPistol;
    /// <summary>
    /// Убийства пистолетом
    /// </summary>
    /// <value>The kills by pistol.</value>
    public int KillsByPistol {
        get { return _KillsByPistol; }
        set {
            _KillsByPistol = value;
        }
    }

    private int _KillsByShotgun;
    /// <summary>
    /// Убийства дробовиком
    /// </summary>
    /// <value>The kills by shotgun.</value>
    public int KillsByShotgun {
        get { return _KillsByShotgun; }
        set {
            _KillsByShotgun = value;
        }
    }

    private int _KillsByRifle;
    /// <summary>
    /// Убийства винтовкой
    /// </summary>
    /// <value>The kills by rifle.</value>
    public int KillsByRifle {
        get { return _KillsByRifle; }
        set {
            _KillsByRifle = value;
        }
    }

    private int _HeadShots;
    /// <summary>
    /// Количество попаданий в голову
    /// </summary>
    /// <value>The head shots.</value>
    public int HeadShots {
        get { return _HeadShots; }
        set {
            _HeadShots = value;
            UpdateScore();
            UpdateXP();
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    private int _LegShots;
    /// <summary>
    /// Количество попаданий в ноги
    /// </summary>
    /// <value>The leg shots.</value>
    public int LegShots {
        get { return _LegShots; }
        set {
            _LegShots = value;
            UpdateScore();
            UpdateXP();
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    private int _ArmShots;
    /// <summary>
    /// Количество попаданий в руки
    /// </summary>
    /// <value>The arm shots.</value>
    public int ArmShots {
        get { return _ArmShots; }
        set {
            _ArmShots = value;
            UpdateScore();
            UpdateXP();
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    private int _Bites;
    /// <summary>
    /// Количество укусов
    /// </summary>
    /// <value>The bites.</value>
    public int Bites {
        get { return _Bites; }
        set {
            _Bites = value;
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    /// <summary>
    /// Delegate to catch player level change
    /// </summary>
    public System.Action OnPlayerLevelChanged;
    private int _PlayerLevel;
    /// <summary>
    /// Уровень игрока
    /// </summary>
    /// <value>The player level.</value>
    public int PlayerLevel {
        get { return _PlayerLevel; }
        set {
            _PlayerLevel = value;
            if (OnPlayerLevelChanged != null)
                OnPlayerLevelChanged();
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    /// <summary>
    /// Delegate to catch timer changes
    /// </summary>
    public System.Action OnTimeChanged;
    private int _time;
    /// <summary>
    /// Получить время, показываемое в игре
    /// </summary>
    /// <value>The ingame time.</value>
    public int time {
        get { return _time; }
        set {
            _time = value;
            if (OnTimeChanged != null)
                OnTimeChanged();
            UpdateScore();
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    /// <summary>
    /// Взять время в формате строки
    /// </summary>
    /// <returns>The time as string.</returns>
    public string GetTimeAsString() {
        // Pads seconds to two digits: 65 seconds gives "1:05", 600 gives "10:00". Minutes are not
        // padded.
        string result = _time % 60 > 9 ? string.Empty : "0";
        return _time / 60 + ":" + result + _time % 60;
    }

    public System.Action OnFrag;

    private int _Score;
    /// <summary>
    /// Набранные очки
    /// </summary>
    /// <value>The score.</value>
    public int Score {
        get { return _Score; }
        set {
            _Score = value;
            if (OnScoreChanged != null)
                OnScoreChanged();
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    private int _XP;
    /// <summary>
    /// Набраный опыт
    /// </summary>
    /// <value>The XP.</value>
    public int XP {
        get { return _XP; }
        set {
            _XP = value;
            if (OnXPChanged != null)
                OnXPChanged();
            if (OnDataUpdated != null)
                OnDataUpdated();
        }
    }

    public System.Action OnScoreChanged;
    public System.Action OnXPChanged;

    public System.Action OnDataUpdated;

    /// <summary>
    /// Сброс статистики для новой игры
    /// </summary>
    public void Reset() {
        Shots = 0;
        Hits = 0;
        Kills = 0;
        HeadShots = 0;
        LegShots = 0;
        ArmShots = 0;
        Bites = 0;
        Score = 0;
        time = 0;
        KillsByPistol = 0;
        KillsByRifle = 0;
        KillsByShotgun = 0;
        StopAllCoroutines();
        timerOn = false;
        Init();
    }

    int[] LevelValues;

    /// <summary>
    /// Получить порог ХП для уровня
    /// </summary>
    /// <returns>The level value.</returns>
    /// <param name="index">Index.</param>
    public int GetLevelValue(int index) {
        // Thresholds are built lazily so this works even before Start has run.
        if ((LevelValues == null) || (LevelValues.Length == 0))
            GetLevelsThresholds();
        // Out-of-range indices return 0 instead of throwing.
        if (index < 0)
            return 0;
        if (index > LevelValues.Length - 1)
            return 0;
        return LevelValues[index];
    }

    /// <summary>
    /// Init this instance.
    /// </summary>
    void Init() {
        // Thresholds must exist before UpdateXP, which indexes the last element.
        GetLevelsThresholds();
        // XPcache is the XP held before this session; session XP is added on top of it in
        // UpdateXP.
        XPcache = PlayerDataManager.XP;
        if (PlayerLevel != GetLevelByXP(XPcache))
            PlayerLevel = GetLevelByXP(XPcache);
        if (OnXPChanged != null)
            OnXPChanged();
        UpdateXP();
        StartCoroutine(Timer());
    }

    // Use this for initialization
    void Start() {
        Init();
    }

    bool timerOn;

    /// <summary>
    /// time is zeroed on every start, but only the first started coroutine loops; a second start
    /// while timerOn is true just resets time and ends.
    /// </summary>
    IEnumerator Timer() {
        time = 0;
        if (!timerOn) {
            timerOn = true;
            while (true) {
                yield return new WaitForSeconds(1);
                time++;
            }
        }
    }

    /// <summary>
    /// Пересчитать очки сессии
    /// </summary>
    void UpdateScore() {
        // Recomputed from totals, not incremented, so calling it repeatedly is harmless. Example:
        // 3 kills, 1 head shot, 60 s gives 300 + 200 + 600 = 1100.
        Score = Kills * 100 + HeadShots * 200 + LegShots * 300 + ArmShots * 300 + time * 10;
    }

    int XPcache;

    /// <summary>
    /// Пересчитать и замерить ХП
    /// </summary>
    void UpdateXP() {
        // Session XP is scaled by the current level, so at level 0 nothing is gained. Example:
        // level 2, 10 shots, 5 hits, 1 kill gives XPcache + (10 + 10 + 10) * 2 = XPcache + 60.
        XP = XPcache + (Shots + Hits * 2 + Kills * 10 + HeadShots * 20 + LegShots * 20 + ArmShots * 20) * PlayerLevel;
        // Clamped below the top threshold, so XP can never reach the last level value and the
        // level never exceeds LevelsCount - 1.
        XP = Mathf.Clamp(XP, 0, LevelValues[LevelValues.Length - 1] - 1);
        // Only assigns on change so OnPlayerLevelChanged fires once per real level change.
        if (PlayerLevel != GetLevelByXP(XP))
            PlayerLevel = GetLevelByXP(XP);
    }

    /// <summary>
    /// Вычислить уровень по преданному ХП
    /// </summary>
    /// <returns>The level by XP.</returns>
    /// <param name="xp">Xp.</param>
    public int GetLevelByXP(int xp) {
        if ((LevelValues == null) || (LevelValues.Length == 0))
            GetLevelsThresholds();
        int result = 0;
        // Level is one past the highest threshold reached; xp 0 gives 1 because the first
        // threshold is 0, and xp 1000 gives 2.
        for (int i = 0; i < LevelValues.Length; i++)
            if (xp >= LevelValues[i])
                result = i + 1;
        return result;
    }

    /// <summary>
    /// Вычисление значений ХП для каждого уровня
    /// </summary>
    void GetLevelsThresholds() {
        // Thresholds double from the second entry: 0, 1000, 2000, 4000, ... up to 1000 * 2^20 at
        // index 21, which still fits in an int.
        LevelValues = new int[LevelsCount];
        LevelValues[0] = 0;
        LevelValues[1] = Level1XP;
        for (int i = 2; i < LevelValues.Length; i++)
            LevelValues[i] = LevelValues[i - 1] * 2;
    }

    Color ColorOrange = new Color(1f, 79f / 255f, 0f);
    Color ColorAzure = new Color(0f, 125f / 255f, 255f / 255f);
    Color ColorGold = new Color(255f / 255f, 215f / 255f, 0f);
    Color ColorSilver = new Color(192f / 255f, 192f / 255f, 192f / 255f);
    Color ColorBronze = new Color(205f / 255f, 127f / 255f, 50f / 255f);
    Material Orange, Azure, Gold, Silver, Bronze;

    /// <summary>
    /// Взять материал с цветом уровня игрока
    /// </summary>
    /// <returns>The level color.</returns>
    /// <param name="Level">Level.</param>
    public Material GetLevelColor(int Level) {
        Material LevelMaterial = null;
        // Checks run from widest to narrowest range, so the last matching band wins: level 3 ends
        // up Bronze, level 12 Gold. Levels above 25 return null.
        if (Level <= 25) {
            // Each material is created once from the UI_Template resource and reused on later
            // calls.
            if (Orange == null) {
                Orange = Orange ?? (Material)Instantiate(Resources.Load("UI_Template"));
                Orange.SetColor("_Color", ColorOrange);
            }
            LevelMaterial = Orange;
        }
        if (Level <= 20) {
            if (Azure == null) {
                Azure = Azure ?? (Material)Instantiate(Resources.Load("UI_Template"));
                Azure.SetColor("_Color", ColorAzure);
            }
            LevelMaterial = Azure;
        }
        if (Level <= 15) {
            if (Gold == null) {
                Gold = Gold ?? (Material)Instantiate(Resources.Load("UI_Template"));
                Gold.SetColor("_Color", ColorGold);
            }
            LevelMaterial = Gold;
        }
        if (Level <= 10) {
            if (Silver == null) {
                Silver = Silver ?? (Material)Instantiate(Resources.Load("UI_Template"));
                Silver.SetColor("_Color", ColorSilver);
            }
            LevelMaterial = Silver;
        }
        if (Level <= 5) {
            if (Bronze == null) {
                Bronze = Bronze ?? (Material)Instantiate(Resources.Load("UI_Template"));
                Bronze.SetColor("_Color", ColorBronze);
            }
            LevelMaterial = Bronze;
        }
        return LevelMaterial;
    }

    /// <summary>
    /// Сколько ХП заработано за сессию
    /// </summary>
    /// <returns>The X pgained.</returns>
    public int GetXPGained() {
        // Only the XP earned since Init read the stored value.
        return XP - XPcache;
    }
}
