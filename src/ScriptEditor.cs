/*
 * Runs a level's scripted sequence. The inspector list script holds command names with text
 * parameters, and Parse turns each into a ScriptEntry with a typed argument. Entries then run one
 * at a time by SendMessage to the method of the same name on this GameObject. Most command methods
 * end by calling NextStep, so the chain runs on by itself; GoTo, GoToHidden, GoToAIAgent,
 * ShowDialogue, WaitForAction and EndOfLevel don't, so it waits there until NextStep is called
 * again. On load, LoadCheckpoint replays state-changing entries before a saved checkpoint and
 * moves the player there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using Random = UnityEngine.Random;

public class ScriptEditor : SingletonTemporary<ScriptEditor>
{
    #region Enums

    /// <summary>
    /// Member names double as the method names SendMessage looks up, so a member and its method
    /// must be renamed together. The numbers are what the inspector stores.
    /// </summary>
    [Serializable]
    public enum Methods
    {
        Comment=-1,
        GoTo=1,
        GoToHidden = 2,
        GoToAIAgent=3,
        ShowObject=5,//SetActive true
        HideObject=6,//SetActive false
        ShowDialogue=10,
        SpawnRandomZombie=11,
        SpawnDoctorZombie=12,
        SpawnWorkerZombie=13,
        SpawnOfficeZombie=14,
        SpawnHomelessZombie=15,
        SpawnMilitaryZombie=16,
        SpawnCivillianZombie=17,
        SpawnPoliceZombie=18,
        WaitForAction=20,//Wait for action(Trigger interaction, trigger, pickup items)
        LockDoor=21,
        UnlockDoor=22,
        EnableInteraction=23,
        DisableInteraction=24,
        Interact=25,
        OpenDoor=26,
        EndOfLevel=30,
        StartSpawn=41,//StartSpawn
        StopSpawn=42,//StopSpawn
        ArenaOn=43,//ArenaOn
        ArenaOff=44,//ArenaOff
        Kill=50,//Kill AI-Agent
        DestroyObject=51,//DestoyObject
        ShowInteractTip=61,
        ShowSilenceTip=62,
        ShowFireTip=63,
        Checkpoint1=100,
        Checkpoint2=101,
        Checkpoint3=102,
    }

    #endregion

    [Serializable]
    public class Script
    {
        public Methods methodname;
        public string parameters; 
    }
    /// <summary>
    /// Method is the name passed to SendMessage, and Data is the parsed argument or null. Entries
    /// marked isSkippable are not run during LoadCheckpoint's replay.
    /// </summary>
    [Serializable]
    public class ScriptEntry
    {
        public string Method;
        public object Data;
        public bool isSkippable;

        public ScriptEntry(string method, object data, bool isSkippable = false)
        {
            Method = method;
            Data = data;
            this.isSkippable = isSkippable;
        }
    }
	[Serializable]
    public class DialogueEntry
    {
        public Dialogue.Actors actor;
        public string Text;
    }
    #region Properties

    private const string LogPrefix = "ScriptEditor ";
    private int cache;
    private bool CheckpointLoaded;
    #endregion

    public List<Script> script = new List<Script>();
    /// <summary>
    /// Matches an unsigned run of digits with optional ".digits" groups. Parse uses it to choose
    /// between a float and a raw string.
    /// </summary>
    Regex regex = new Regex(@"^\d+(\.\d+)*$", RegexOptions.IgnoreCase);

    /// <summary>
    /// Starts at -1 so that the first NextStep, or the first step of the checkpoint walk, lands on
    /// entry 0.
    /// </summary>
    private int index = -1;
    private List<ScriptEntry> LevelScript = new List<ScriptEntry>();
    /// <summary>
    /// ShowDialogue entries index this list by their numeric parameter, so its order matters.
    /// </summary>
    public List<DialogueEntry> Dialogues = new List<DialogueEntry>();

    /// <summary>
    /// Polls every frame until LoadGameplayComponent reports isLoaded, then waits one frame more
    /// before Init builds and starts the script.
    /// </summary>
    IEnumerator Start()
    {
        while (!SingletonTemporary<LoadGameplayComponent>.GetInstance().isLoaded)
            yield return null;

        yield return null;

        Init();
    }

    private void Init()
    {
        LevelScript.Clear();

        foreach (Script s in script)
        {
            Parse(s.methodname, s.parameters);
        }

        // The checkpoint walk runs before Blackout is hidden and before the first NextStep.
        // CheckpointLoaded stays false until the walk ends, so replayed commands cannot advance
        // index themselves.
        LoadCheckpoint();
        Debug.Log(LogPrefix + "Blackout remove");
        // GameObject.Find only returns active objects, so Blackout must exist and be active here,
        // or SetActive is called on null.
        GameObject.Find("Blackout").SetActive(false);
        NextStep();
    }

    public void LoadCheckpoint()
    {
        Debug.Log(LogPrefix + "Checkpoint ckeck");
        // Runs only when some entry's name contains "Checkpoint"; otherwise CheckpointLoaded is
        // simply set.
        if (LevelScript.FindAll(query => query.Method.Contains("Checkpoint")).Count > 0)
        {
            // The saved value packs level * 10 + checkpoint number, as the Checkpoint methods
            // store it. For level 4, checkpoint 2 is 42: 42 / 10 = 4 matches the level, and 42 %
            // 10 = 2 picks Checkpoint2. A value saved for another level is reset to 0.
            if (PlayerDataManager.CurrentLevelCheckpoint != 0 && PlayerDataManager.CurrentLevelCheckpoint / 10 == PlayerDataManager.CurrentLevel)
            {   
                Debug.Log(LogPrefix + "Checkpoint found");
                string methodname = string.Empty;
                // A remainder outside 1-3 leaves methodname empty, and nothing is replayed.
                switch (PlayerDataManager.CurrentLevelCheckpoint % 10)
                {
                    case 1:
                        methodname = Methods.Checkpoint1.ToString();
                        break;
                    case 2:
                        methodname = Methods.Checkpoint2.ToString();
                        break;
                    case 3:
                        methodname = Methods.Checkpoint3.ToString();
                        break;
                }
                if (!string.IsNullOrEmpty(methodname))
                {
                    Debug.Log(LogPrefix + "Checkpoint " + methodname);
                    // Walks index through the entries before the checkpoint, executing only those
                    // not marked skippable in Parse. It stops with index just before the
                    // checkpoint, so Init's NextStep then runs the checkpoint entry itself. The
                    // checkpoint must be in LevelScript, or index runs past the end and the list
                    // indexer throws.
                    while (LevelScript[index + 1].Method != methodname)
                    {
                        index++;
                        if (!LevelScript[index].isSkippable)
                            ExecuteScript();
                    }
                    // The checkpoint's parameter names the object the player is placed at. It must
                    // have parsed to a string, or this cast throws.
                    Debug.Log((string)LevelScript[index + 1].Data);
                    SetPlayerToPoint(GameObject.Find((string)LevelScript[index + 1].Data).transform);
                }
            }
            else
            {
                PlayerDataManager.CurrentLevelCheckpoint = 0;
            }
        }

        CheckpointLoaded = true;
    }

    /// <summary>
    /// Casts 10 units down from Point and sets the CharacterController's capsule bottom on the hit.
    /// With center (0, 1, 0), height 2 and a hit at y = 0, the position y is 0 - 1 + 1 + Epsilon,
    /// so the capsule spans about y 0 to 2. The Raycast result is not checked, so there must be
    /// ground within 10 units below Point.
    /// </summary>
    private void SetPlayerToPoint(Transform Point)
    {
        Transform Player = GameObject.FindGameObjectWithTag("Player").transform;
        Ray r = new Ray(Point.position, Vector3.down);
        RaycastHit t;
        Physics.Raycast(r, out t, 10);
        CharacterController c = Player.gameObject.GetComponent<CharacterController>();
        Vector3 playerPosition = t.point - c.center + new Vector3(0, c.height / 2 + Mathf.Epsilon, 0);

        Player.position = playerPosition;
        Player.rotation = Point.rotation;
    }

    public void NextStep()
    {
        // Calls made during the checkpoint walk return here, leaving index under LoadCheckpoint's
        // control.
        if (!CheckpointLoaded)
            return;
        index++;
        // Past the end nothing runs, but index still grows with each call.
        if (index >= LevelScript.Count)
            return;
        ExecuteScript();
    }

    private void ExecuteScript()
    {
        // An entry with null Data is sent with no argument. With DontRequireReceiver, a name with
        // no matching method does nothing; since nothing then calls NextStep, the script waits at
        // that entry.
        if (LevelScript[index].Data != null)
            SendMessage(LevelScript[index].Method, LevelScript[index].Data, SendMessageOptions.DontRequireReceiver);
        else
            SendMessage(LevelScript[index].Method, SendMessageOptions.DontRequireReceiver);
    }

    void Parse(Methods methodname, string input)
    {
        if (methodname < 0)
            return;
        string method = methodname.ToString();
        bool isSkippable;
        // The listed cases are not skippable, so LoadCheckpoint replays them to rebuild scene
        // state. Every other command, including the other spawn commands, dialogue, goals, tips
        // and checkpoints, is left out of that replay.
        switch (methodname)
        {
            case Methods.StartSpawn:
            case Methods.StopSpawn:
            case Methods.ArenaOn:
            case Methods.ArenaOff:
            case Methods.Kill:
            case Methods.DestroyObject:
            case Methods.OpenDoor:
            case Methods.Interact:
            case Methods.DisableInteraction:
            case Methods.EnableInteraction:
            case Methods.UnlockDoor:
            case Methods.LockDoor:
            case Methods.HideObject:
            case Methods.ShowObject:
            case Methods.EndOfLevel:
            case Methods.SpawnDoctorZombie:
                isSkippable = false;
            break;
            default:
                isSkippable = true;
                break;
        }
        // An empty parameter gives null Data, so ExecuteScript calls the method without an
        // argument.
        if (input.Length <= 0)
        {
            LevelScript.Add(new ScriptEntry(method, null, isSkippable));
            return;
        }
        string originalInput = input;
        // Dots become commas before splitting, so "2.5" and "2,5" both give two parts and
        // Vector2(2, 5). Lowering the case serves the true/false test, while strings keep their
        // original case through originalInput.
        input = input.Replace('.', ',').ToLower();
        object data;
        // A parameter with four or more parts matches no case, and no entry is added.
        switch (input.Split(',').Length)
        {
            case 1:
            case 0:
                // The test is by substring, so any single-part parameter containing "true" in any
                // case becomes bool true.
                if (input.Contains("true"))
                {
                    LevelScript.Add(new ScriptEntry(method, true, isSkippable));
                    return;
                }
                if (input.Contains("false"))
                {
                    LevelScript.Add(new ScriptEntry(method, false, isSkippable));
                    return;
                }
                // Only digit strings reach Convert.ToSingle, so "12" becomes 12f. "-3" or "Door_1"
                // fail the pattern and stay strings in their original case.
                if (!regex.IsMatch(input))
                {
                    LevelScript.Add(new ScriptEntry(method, originalInput, isSkippable));
                    return;
                }
                LevelScript.Add(new ScriptEntry(method, Convert.ToSingle(input), isSkippable));
                return;
            case 2:
                // Each part goes through Convert.ToSingle, which throws FormatException when a
                // part is not a number.
                data = new Vector2(Convert.ToSingle(input.Split(',')[0]), Convert.ToSingle(input.Split(',')[1]));
                LevelScript.Add(new ScriptEntry(method, data, isSkippable));
                return;
            case 3:
                data = new Vector3(Convert.ToSingle(input.Split(',')[0]), Convert.ToSingle(input.Split(',')[1]), Convert.ToSingle(input.Split(',')[2]));
                LevelScript.Add(new ScriptEntry(method, data, isSkippable));
                return;
        }
    }

    #region Commands methods

    private void DestroyObject(string ObjectName)
    {
        Destroy(GameObject.Find(ObjectName));
        Debug.Log(LogPrefix + "Destroy " + ObjectName);
        NextStep();
    }

    /// <summary>
    /// Copies the player's health and medkit and grenade totals (Ammo plus Clip) into
    /// PlayerDataManager, reading them from the Agent_Human on the main camera. Checkpoints and
    /// EndOfLevel call it.
    /// </summary>
    static void StoreCollectables()
    {
        Agent_Human Player = Camera.main.GetComponent<Agent_Human>();
        PlayerDataManager.Health = Player.Health;
        PlayerDataManager.Medkit = Player.Medkit.Ammo + Player.Medkit.Clip;
        PlayerDataManager.Grenades = Player.Grenade.Ammo + Player.Grenade.Clip;
    }

    /// <summary>
    /// Saves level * 10 + 1, the value LoadCheckpoint decodes, so level 3 stores 31. LoadCheckpoint
    /// reads this entry's parameter as the object to place the player at.
    /// </summary>
    private void Checkpoint1(string position)
    {
        PlayerDataManager.CurrentLevelCheckpoint = PlayerDataManager.CurrentLevel * 10 + 1;
        StoreCollectables();
        SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Checkpoint", MessageBox.MessageType.Done, 5);
        Debug.Log(LogPrefix + "Checkpoint1 reached");
        NextStep();

    }

    private void Checkpoint2(string position)
    {
        PlayerDataManager.CurrentLevelCheckpoint = PlayerDataManager.CurrentLevel * 10 + 2;
        StoreCollectables();
        SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Checkpoint", MessageBox.MessageType.Done, 5);
        Debug.Log(LogPrefix + "Checkpoint2 reached");
        NextStep();
    }

    private void Checkpoint3(string position)
    {
        PlayerDataManager.CurrentLevelCheckpoint = PlayerDataManager.CurrentLevel * 10 + 3;
        StoreCollectables();
        SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Checkpoint", MessageBox.MessageType.Done, 5);
        Debug.Log(LogPrefix + "Checkpoint3 reached");
        NextStep();
    }

    private void ShowFireTip()
    {
        SingletonTemporary<MessageBox>.GetInstance().ShowFireTip(true);
        NextStep();
    }
    private void ShowSilenceTip()
    {
        SingletonTemporary<MessageBox>.GetInstance().ShowSilenceTip(true);
        NextStep();
    }

    private void ShowInteractTip()
    {
        SingletonTemporary<MessageBox>.GetInstance().ShowInteractTip(true);
        NextStep();
    }

    /// <summary>
    /// Sets Health to 0 on the AI_Agent rather than destroying the object. The named object must be
    /// active and carry AI_Agent.
    /// </summary>
    private void Kill(string ObjectName)
    {
        AI_Agent Zombie = GameObject.Find(ObjectName).GetComponent<AI_Agent>();
        Zombie.Health = 0;
        Debug.Log(LogPrefix + "Kill " + ObjectName, Zombie);
        NextStep();
    }

    /// <summary>
    /// GameObject.Find skips inactive objects, so a hidden target is looked up as a direct child of
    /// _Interaction instead, which the Transform search can reach.
    /// </summary>
    private void ShowObject(string ObjectName)
    {
        GameObject Target = GameObject.Find(ObjectName);
        if (Target == null)
        {
            Target = GameObject.Find("_Interaction").transform.FindChild(ObjectName).gameObject;
        }
        Target.SetActive(true);
        Debug.Log(LogPrefix + "Show " + ObjectName, Target);
        NextStep();
    }
    private void HideObject(string ObjectName)
    {
        GameObject Target = GameObject.Find(ObjectName);
        if (Target == null)
        {
            Target = GameObject.Find("_Interaction").transform.FindChild(ObjectName).gameObject;
        }
        Target.SetActive(false);
        Debug.Log(LogPrefix + "Hide " + ObjectName, Target);
        NextStep();
    }

    /// <summary>
    /// Does not call NextStep, so no later entry runs unless NextStep is called from elsewhere.
    /// </summary>
    private void EndOfLevel()
    {
        Singleton<RespawnManager>.GetInstance().StopSpawn();
        StoreCollectables();
        GameObject.Find("ObjectiveManager").SendMessage("GoalComplete");
        Debug.Log(LogPrefix + "Level Complete");
    }

    /// <summary>
    /// Only logs; the script holds at this entry until NextStep is called from outside.
    /// </summary>
    private void WaitForAction()
    {
        Debug.Log(LogPrefix + "Wait");
    }

    /// <summary>
    /// Hands the target name to the ObjectiveManager object and leaves the script waiting at this
    /// entry.
    /// </summary>
    private void GoTo(string ObjectName)
    {
        GameObject.Find("ObjectiveManager").SendMessage("SetGoToTarget", ObjectName);
        Debug.Log(LogPrefix + "GoTo " + ObjectName);
    }
    private void GoToHidden(string ObjectName)
    {
        GameObject.Find("ObjectiveManager").SendMessage("SetGoToTargetHidden", ObjectName);
        Debug.Log(LogPrefix + "GoToHidden " + ObjectName);
    }

    private void GoToAIAgent(string ObjectName)
    {
        GameObject.Find("ObjectiveManager").SendMessage("SetGoToTargetMoving", ObjectName);
        Debug.Log(LogPrefix + "GoToMoving " + ObjectName);
    }

    private void LockDoor(string ObjectName)
    {
        GameObject Door = GameObject.Find(ObjectName);
        Door.SendMessage("Lock");
        Debug.Log(LogPrefix + "Lock " + ObjectName, Door);
        NextStep();
    }

    private void UnlockDoor(string ObjectName)
    {
        GameObject Door = GameObject.Find(ObjectName);
        Door.SendMessage("Unlock");
        Debug.Log(LogPrefix + "Unlock " + ObjectName, Door);
        NextStep();
    }

    private void EnableInteraction(string ObjectName)
    {
        GameObject Interactable = GameObject.Find(ObjectName);
        Interactable.SendMessage("Enable");
        Debug.Log(LogPrefix + "Enable interaction " + ObjectName, Interactable);
        NextStep();
    }

    private void DisableInteraction(string ObjectName)
    {
        GameObject Interactable = GameObject.Find(ObjectName);
        Interactable.SendMessage("Disable");
        Debug.Log(LogPrefix + "Disable interaction " + ObjectName, Interactable);
        NextStep();
    }

    private void Interact(string ObjectName)
    {
        GameObject Door = GameObject.Find(ObjectName);
        Door.SendMessage("Interact", true);
        Debug.Log(LogPrefix + "Interact " + ObjectName, Door);
        NextStep();
    }

    private void OpenDoor(string ObjectName)
    {
        GameObject Door = GameObject.Find(ObjectName);
        Door.SendMessage("ForceOpen");
        Debug.Log(LogPrefix + "Open " + ObjectName, Door);
        NextStep();
    }

    /// <summary>
    /// n arrives as a float because Parse turns digit parameters into floats, so "2" selects
    /// Dialogues[2]. The script waits here until NextStep is called.
    /// </summary>
    private void ShowDialogue(float n)
    {
        Singleton<Dialogue>.GetInstance().ShowDialogue(Dialogues[(int)n].actor, Dialogues[(int)n].Text);
        Debug.Log(LogPrefix + "Show dialogue " + n);
    }

    private void ArenaOn()
    {
        Singleton<RespawnManager>.GetInstance().ArenaOn();
        Debug.Log(LogPrefix + "Arena On");
        NextStep();
    }

    private void ArenaOff()
    {
        Singleton<RespawnManager>.GetInstance().ArenaOff();
        Debug.Log(LogPrefix + "Arena Off");
        NextStep();
    }

    /// <summary>
    /// Each spawn command passes a spawn point name to RespawnManager. Of these, only
    /// SpawnDoctorZombie is replayed by LoadCheckpoint.
    /// </summary>
    private void SpawnRandomZombie(string ObjectName)
    {
        Singleton<RespawnManager>.GetInstance().SpawnAtPoint(ObjectName);
        Debug.Log(LogPrefix + "Spawn Random Zombie at " + ObjectName);
        NextStep();
    }

    private void SpawnDoctorZombie(string ObjectName)
    {
        Singleton<RespawnManager>.GetInstance().SpawnDoctorAtPoint(ObjectName);
        Debug.Log(LogPrefix + "Spawn Doctor Zombie at " + ObjectName);
        NextStep();
    }
    private void SpawnWorkerZombie(string ObjectName)
    {
        Singleton<RespawnManager>.GetInstance().SpawnWorkerAtPoint(ObjectName);
        Debug.Log(LogPrefix + "Spawn Worker Zombie at " + ObjectName);
        NextStep();
    }

    private void SpawnOfficeZombie(string ObjectName)
    {
        Singleton<RespawnManager>.GetInstance().SpawnOfficeAtPoint(ObjectName);
        Debug.Log(LogPrefix + "Spawn Office Zombie at " + ObjectName);
        NextStep();
    }

    private void SpawnHomelessZombie(string ObjectName)
    {
        Singleton<RespawnManager>.GetInstance().SpawnHomelessAtPoint(ObjectName);
        Debug.Log(LogPrefix + "Spawn Homeless Zombie at " + ObjectName + "</color");
        NextStep();
    }

    private void SpawnMilitaryZombie(string ObjectName)
    {
        Singleton<RespawnManager>.GetInstance().SpawnMilitaryAtPoint(ObjectName);
        Debug.Log(LogPrefix + "Spawn Military Zombie at " + ObjectName);
        NextStep();
    }

    private void SpawnCivillianZombie(string ObjectName)
    {
        Singleton<RespawnManager>.GetInstance().SpawnCivillianAtPoint(ObjectName);
        Debug.Log(LogPrefix + "Spawn Civillian Zombie at " + ObjectName);
        NextStep();
    }
	
	private void SpawnPoliceZombie(string ObjectName)
    {
        Singleton<RespawnManager>.GetInstance().SpawnPoliceAtPoint(ObjectName);
        Debug.Log(LogPrefix + "Spawn Police Zombie at " + ObjectName);
        NextStep();
    }

    private void StartSpawn()
    {
        Singleton<RespawnManager>.GetInstance().StartSpawn();
        Debug.Log(LogPrefix + "Start spawn");
        NextStep();
    }

    private void StopSpawn()
    {
        Singleton<RespawnManager>.GetInstance().StopSpawn();
        Debug.Log(LogPrefix + "Stop spawn");
        NextStep();
    }

	#endregion
}
