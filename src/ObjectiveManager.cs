/*
 * Runs a level's objective flow. After gameplay loading it picks a start target from the
 * StartPoint (or SpawnPoint) objects, reads the game type and goal from the parsed byte data, and
 * tracks the player's distance to that target each frame. Reaching the target snapshots the kill
 * and time statistics. CheckGoals and UpdateUI are fed by the statistics manager's OnDataUpdated
 * event and measure progress from that snapshot. A completed goal ends the level, or in endless
 * mode generates the next wave through UpdateGoal; story levels hand a reached target to the
 * script editor instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BData = ByteDataParser.BData;
using I2.Loc;

public class ObjectiveManager : MonoBehaviour
{
    const BData._GameType gStory = BData._GameType.Story;
    const BData._GameType gEndless = BData._GameType.SurvivalEndless;
    const BData._GameType gTimeGoal = BData._GameType.SurvivialByTime;
    const BData._GameType gKillsGoal = BData._GameType.FragGoal;
    /// <summary>
    /// Compared squared in CheckTarget, so a player within 3 m of the target counts as arrived.
    /// </summary>
    const float Treshold = 3; //meters
    const string LogPrefix = "ObjectiveManager ";
    /// <summary>
    /// Static, so it is shared by every instance; non-null means a target is still pending, and
    /// UpdateUI, ShowMessage and UpdateDistance branch on that.
    /// </summary>
    public static Transform Target;
    [Header("Message UI")]
    public GameObject Briefing;
    public Text Title, Description, Distance;
    [Header("Goals UI")]
    public GameObject TimeIcon; public Text TimeText;
    public GameObject KillIcon; public Text KillText;
    [Header("Collectables")]
    public GameObject CollectablesRoot;
    [Header("Trager Sign")]
    public GameObject TriggerSign;
    Transform PlayerTransform;
    /// <summary>
    /// Sorted by name in Start, so bData.SpawnPoint always indexes the same point.
    /// </summary>
    List<Transform> StartPoints = new List<Transform>();
    bool hasKillsGoal;
    int KillsGoal;
    int StartKillsGoal;
    bool hasTimeGoal;
    int TimeGoal;
    int StartTimeGoal;
    public bool isEndless;
    /// <summary>
    /// Gate for CheckGoals: statistics only count after the current target has been reached.
    /// </summary>
    bool TargetReached;
    bool hiddenTarget;
    GameObject JoystickMove;
    Agent_Human player;
    BData bData;
    BData._GameType GameType;
    int WaveCounter;

    IEnumerator Start()
    {
        // Everything below needs the loaded level, so this polls once per frame until loading is
        // done.
        while (!SingletonTemporary<LoadGameplayComponent>.GetInstance().isLoaded)
            yield return null;
        PlayerTransform = GameObject.FindGameObjectWithTag("Player").transform;
        player = PlayerTransform.gameObject.GetComponentInChildren<Agent_Human>();
        Singleton<StatisticsManager>.GetInstance().OnDataUpdated += CheckGoals;
        Singleton<StatisticsManager>.GetInstance().OnDataUpdated += UpdateUI;
        JoystickMove = GameObject.FindGameObjectWithTag("JoystickMove");
        List<GameObject> Points = new List<GameObject>();
        Points.AddRange(GameObject.FindGameObjectsWithTag("StartPoint"));
        // With fewer than two start points, spawn points are added as well.
        if (Points.Count < 2)
        {
            Debug.LogWarning(LogPrefix + "No StartPoints in Level! Try to use Spawn points");
            Points.AddRange(GameObject.FindGameObjectsWithTag("SpawnPoint"));
        }
        if (Points.Count == 0)
        {
            Debug.LogWarning(LogPrefix + "No SpawnPoints in Level!");
        }

        // Name order makes the index from the byte data select a stable point, whatever order
        // FindGameObjectsWithTag returns.
        Points.Sort(
            delegate (GameObject s1, GameObject s2){ return s1.name.CompareTo(s2.name); }
        );
        foreach (GameObject go in Points)
        {
            StartPoints.Add(go.transform);
        }
        bData = ByteDataParser.ParseByteData(PlayerDataManager.ByteData);
        GameType = bData.GameType;
        isEndless = GameType == BData._GameType.SurvivalEndless;

        // Only kill and time goal levels get the briefing; story and endless levels skip it.
        if (!isEndless && GameType != BData._GameType.Story)
        {
            Debug.Log(LogPrefix + "Need show briefing");
            ShowBriefing();
        }
        Debug.Log(LogPrefix + "Need Update Goal");
        UpdateGoal();
    }

    void OnDestroy()
    {
        // Guards against the statistics manager already being gone when this object is destroyed.
        if (Singleton<StatisticsManager>.GetInstance() != null)
        {
            Singleton<StatisticsManager>.GetInstance().OnDataUpdated -= CheckGoals;
            Singleton<StatisticsManager>.GetInstance().OnDataUpdated -= UpdateUI;
        }
    }


    void ShowBriefing()
    {
        // Pauses the game while the briefing shows; the time scale stays at zero until other code
        // changes it.
        Time.timeScale = 0;
        string LevelName = Singleton<Levels_Manager>.GetInstance().Levels[PlayerDataManager.CurrentLevel].Name;
        Title.text = LevelName; Title.GetComponent<I2.Loc.Localize>().SetTerm(LevelName);
        // Loads the text asset named after the level plus the current language code, and falls
        // back to the "en" variant when that one is missing.
        TextAsset ta = Resources.Load(LevelName + " " + I2.Loc.LocalizationManager.CurrentLanguageCode) as TextAsset;
        ta = ta == null ? Resources.Load(LevelName + " " + "en") as TextAsset : ta;
        Description.text = ta.text;
        Briefing.SetActive(true);
    }

    public void SetGoToTarget(string TargetName)
    {
        SetTarget(TargetName, true, false);
    }

    public void SetGoToTargetHidden(string TargetName)
    {
        SetTarget(TargetName, false, false);
    }

    public void SetGoToTargetMoving(string TargetName)
    {
        SetTarget(TargetName, true, true);
    }

    void SetTarget(string TargetName, bool showpointer, bool isMoving)
    {
        // Resolves the target by object name and reuses the Transform overload.
        Target = GameObject.Find(TargetName).transform;
        SetTarget(Target, showpointer, isMoving);
    }

    void SetTarget(Transform target, bool showpointer, bool isMoving)
    {
        Target = target;
        RaycastHit hit;
        // Places the sign on the ground up to 5 units below the target, lifted 0.1 units so it
        // does not clip into the surface.
        Physics.Raycast(Target.position, Vector3.down, out hit, 5f);
        TriggerSign.transform.position = hit.point + Vector3.up * 0.1f;
        // A moving target's sign is parented to the target's parent so it follows along; otherwise
        // it sits at the scene root.
        TriggerSign.transform.parent = isMoving ? Target.parent : null;
        TriggerSign.SetActive(true);
        // The first three mesh renderers under the sign form the pointer; for a hidden target the
        // sign stays active but invisible, and hiddenTarget also hides the distance label.
        TriggerSign.GetComponentsInChildren<MeshRenderer>()[0].enabled = showpointer;
        TriggerSign.GetComponentsInChildren<MeshRenderer>()[1].enabled = showpointer;
        TriggerSign.GetComponentsInChildren<MeshRenderer>()[2].enabled = showpointer;
        hiddenTarget = !showpointer;
        // A new target resets progress, so CheckGoals ignores statistics until TargetReach runs
        // again.
        TargetReached = false;
    }
    void UpdateGoal()
    {
        // Story levels have no generated goal, so none of this setup applies.
        if (GameType == BData._GameType.Story)
        {
            return;
        }

        if (isEndless)
        {
            Singleton<RespawnManager>.GetInstance().Arenamode = true;
            Singleton<RespawnManager>.GetInstance().StartSpawn();
            int code;
            // Each wave replaces the level data with a generated goal; WaveCounter rises
            // afterwards, so the first wave is generated with a counter of 0.
            bData = GenerateGoal(out code);
            WaveCounter++;
            // This binds as limited ? 4 : (8 + WaveCounter / 5), so with skinned meshes limited
            // the cap is 4; otherwise, e.g., wave 12 gives 8 + 2 = 10.
            Singleton<RespawnManager>.GetInstance().MaxActiveEnemies = Singleton<GraphicsOptimizer>.GetInstance().isLimitSkinnedMeshes ?
                4 : 8 + WaveCounter / 5;
        }

        GameType = bData.GameType;
        // Both goal flags come from the one game type, so at most one of them is true.
        hasKillsGoal = GameType == BData._GameType.FragGoal;
        if (hasKillsGoal)
        {
            KillsGoal = bData.FragGoal;
        }
        hasTimeGoal = GameType == BData._GameType.SurvivialByTime;
        if (hasTimeGoal)
        {
            TimeGoal = bData.TimeGoal;
        }
        if (StartPoints.Count > 0)
        {
            // bData.SpawnPoint must be a valid index into the sorted StartPoints list.
            SetTarget(StartPoints[bData.SpawnPoint], true, false);
        }

        if (!isEndless)
        {
            for (int i = 0; i < StartPoints.Count; i++)
            {
                // Outside endless mode only the chosen start point stays active.
                if (i != bData.SpawnPoint) StartPoints[i].gameObject.SetActive(false);
            }
            // JoystickMove must have been found in Start for this line to run.
            if (JoystickMove.activeSelf) JoystickMove.SetActive(false);
            // A level without start or spawn points has no target: the player stays where it is.
            if (StartPoints.Count > 0)
            {
                // Moves the player above the target, then casts down up to 10 units to find the
                // ground beneath it.
                PlayerTransform.position = Target.position + Vector3.up;
                Ray ray = new Ray(Target.position + Vector3.up, Vector3.down * 10);
                RaycastHit hit;
                Physics.Raycast(ray, out hit, 10f);
                CharacterController CC = PlayerTransform.gameObject.GetComponent<CharacterController>();
                // Puts the CharacterController's bottom on the ground: with center y 1 and height
                // 2, the position becomes hit.point minus 1 plus 1, i.e. ground level plus
                // epsilon.
                Vector3 newPos = hit.point - CC.center + new Vector3(0, CC.height / 2 + Mathf.Epsilon, 0); 
                PlayerTransform.position = newPos;
                PlayerTransform.rotation = Target.rotation;
            }

            foreach (Agent_Human.WeaponSlot ws in player.WeaponSlots)
            {
                // Resets each weapon's collectable clip type; then everything under the
                // "Collectables" object, which must exist, is destroyed.
                ws.SlotWeapon.CollectableClipID = Weapon.AmmoType.None;
            }
            DestroyAllChildren(GameObject.Find("Collectables").transform);
            Singleton<RespawnManager>.GetInstance().ArenaOn();
        }
        // Runs after the goal fields are set, so the messages and goal UI show the new values.
        ShowMessage();
        UpdateUI();
    }

    void UpdateUI()
    {
        // While a target is pending the goal counters are hidden; they appear once TargetReach
        // clears Target.
        if (Target != null)
        {
            TimeIcon.SetActive(false); TimeText.gameObject.SetActive(false); ;
            KillIcon.SetActive(false); KillText.gameObject.SetActive(false);
            return;
        }

        TimeIcon.SetActive(hasTimeGoal); TimeText.gameObject.SetActive(hasTimeGoal);
        // TimeGoal is in minutes: TimeGoal 2, snapshot 30 and time 75 show 120 - 45 = 75 seconds
        // left.
        TimeText.text = ((TimeGoal * 60) - (Singleton<StatisticsManager>.GetInstance().time - StartTimeGoal)).ToString();
        KillIcon.SetActive(hasKillsGoal); KillText.gameObject.SetActive(hasKillsGoal);
        // Kills left since the snapshot: goal 10, snapshot 4, current 7 shows 10 - 3 = 7.
        KillText.text = (KillsGoal - (Singleton<StatisticsManager>.GetInstance().Kills - StartKillsGoal)).ToString();

    }

    void ShowMessage()
    {
        if (GameType == BData._GameType.Story)
        {
            return;
        }

        // In endless mode a new wave first sends the player to a target, with the respawn
        // manager's CheckDelay at 10 until it is reached.
        if (Target != null && isEndless)
        {
            SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Go to target", MessageBox.MessageType.Info, 5);
            Singleton<RespawnManager>.GetInstance().CheckDelay = 10;
            return;
        }

        // Once the target is reached each goal type announces itself, preceded by the wave number
        // in endless mode.
        if (Target == null && hasTimeGoal)
        {
            if (isEndless)
                SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Wave " + WaveCounter, MessageBox.MessageType.Info, 5);
            SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Survive " + (TimeGoal * 60) + " seconds", MessageBox.MessageType.Warning, 5);
        }
        if (Target == null && hasKillsGoal)
        {
            if (isEndless)
                SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Wave " + WaveCounter, MessageBox.MessageType.Info, 5);
            SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Kill " + KillsGoal + " zombies", MessageBox.MessageType.Warning, 5);
        }
    }

    void CheckGoals()
    {
        // The start snapshots are only taken in TargetReach, so nothing counts before it.
        if (!TargetReached)
            return;
        if (hasKillsGoal && Singleton<StatisticsManager>.GetInstance().Kills >= (StartKillsGoal + KillsGoal))
        {
            GoalComplete();
        }
        // E.g. TimeGoal 1 with snapshot 30 completes at time 90.
        if (hasTimeGoal && Singleton<StatisticsManager>.GetInstance().time >= (StartTimeGoal + (TimeGoal * 60) ))
        {
            GoalComplete();
        }
    }

    public void GoalComplete()
    {
        SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Goal Complete", MessageBox.MessageType.Done, 5);
        // In endless mode UpdateGoal generates the next wave and sets a fresh target, which clears
        // TargetReached.
        if (isEndless)
        {
            UpdateGoal();
            return;
        }
        // Non-endless levels end here; components under the player with a LevelComplete method
        // receive it.
        PlayerTransform.gameObject.BroadcastMessage("LevelComplete", SendMessageOptions.DontRequireReceiver);
        // Called directly to unsubscribe from the statistics event, so no further goal checks
        // fire; the object itself stays.
        OnDestroy();
    }

    void TargetReach()
    {
        TriggerSign.SetActive(false);
        // These snapshots are the baseline that CheckGoals and UpdateUI measure from.
        StartTimeGoal = Singleton<StatisticsManager>.GetInstance().time;
        StartKillsGoal = Singleton<StatisticsManager>.GetInstance().Kills;
        // Clearing Target stops CheckTarget, hides the distance label and lets UpdateUI show the
        // goal counters.
        Target = null;
        TargetReached = true;
        if (GameType == BData._GameType.Story)
        {
            SingletonTemporary<ScriptEditor>.GetInstance().NextStep();
        }
        else
        {
            ShowMessage();
            // Sets the respawn manager's CheckDelay to 1 for the goal phase, down from the 10 that
            // ShowMessage sets while an endless target is pending.
            Singleton<RespawnManager>.GetInstance().CheckDelay = 1;
        }
    }

    BData GenerateGoal(out int code)
    {
        // Integer maths: wave 0 gives 100/100 = 1, so 100; wave 4 gives 200/100 = 2, so 200; from
        // wave 32 on the value stays capped at 900.
        int GoalValue = Mathf.Clamp(((WaveCounter * 25 + 100) / 100), 1, 9) * 100;
        // Adds (start points capped at 10, minus one) times ten; e.g. wave 4 with 5 points gives
        // 2000 + 200 + 40 = 2240. With no points this term is -10.
        int clamp = 2000 + GoalValue + (Mathf.Clamp(StartPoints.Count, 0, 10) - 1) * 10;
        code = ByteDataParser.CreateRandomLevel(clamp);
        return ByteDataParser.ParseByteData(code);
    }

    void Update()
    {
        // The target check runs first, so a target reached this frame hides its label in the same
        // frame.
        CheckTarget();
        UpdateDistance();
    }

    void CheckTarget()
    {
        if (Target != null)
        {

            // Whole metres, truncated.
            Distance.text = ((int)Vector3.Distance(PlayerTransform.position, Target.position)) + " m";
            if (Vector3.SqrMagnitude(PlayerTransform.position - Target.position) < Treshold * Treshold)
            {
                TargetReach();
            }
        }
    }

    void UpdateDistance()
    {
        // The label and its parent panel show only for a visible pending target.
        Distance.gameObject.SetActive(Target != null && !hiddenTarget);
        Distance.gameObject.transform.parent.gameObject.SetActive(Target != null && !hiddenTarget);
    }

    void DestroyAllChildren(Transform root)
    {
        // Depth first; Destroy takes effect at frame end, so the loop still visits every child of
        // root.
        foreach (Transform child in root)
        {
            if(child.childCount > 0)
                DestroyAllChildren(child);
            Destroy(child.gameObject);
        }
    }
}
