using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// Shows one line of the level script on the dialogue panel. The line stays until it has been
/// read (MinTime plus TimePerChar for each character, in game time) or the player taps Next;
/// then the panel hides and the level script moves on.
/// </summary>
public class Dialogue : Singleton<Dialogue>
{
    private const string LogPrefix = "Dialogue ";

    public enum Actors
    {
        Player,
        Radio,
        Survivor
    }

    [System.Serializable]
    public class ActorInfo
    {
        public Actors Actor;
        public string Name;
        public Sprite Portrait;
    }

    public List<ActorInfo> ActorsInfo = new List<ActorInfo>();
    [Header("UI")]
    public GameObject Panel;
    public Text ActorName;
    public Text Line;
    public Image Portrait;
    [Header("Timing")]
    public float MinTime = 2.0f;
    public float TimePerChar = 0.05f;

    public bool isShowing;

    /// <summary>
    /// A copy in a newly loaded scene replaces one kept from an earlier scene, whose panel was
    /// unloaded with it.
    /// </summary>
    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Debug.Log(LogPrefix + "Replaces the one of an earlier scene");
            Destroy(_instance.gameObject);
        }
        _instance = this;
        InitOnAwake();
    }

    protected override void InitOnAwake()
    {
        SetPanel(false);
    }

    public void ShowDialogue(Actors actor, string text)
    {
        text = text ?? string.Empty;
        string line;
        if (!LocalizationManager.TryGetTermTranslation(text, out line))
        {
            line = text;
        }
        ActorInfo info = ActorsInfo.Find(query => query.Actor == actor);
        string actorName = (info != null && !string.IsNullOrEmpty(info.Name)) ? info.Name : actor.ToString();
        Debug.Log(LogPrefix + actorName + ": " + line);

        SetPanel(true);
        if (ActorName != null)
        {
            ActorName.text = actorName;
        }
        if (Line != null)
        {
            Line.text = line;
        }
        if (Portrait != null && info != null && info.Portrait != null)
        {
            Portrait.sprite = info.Portrait;
        }
        isShowing = true;
        StopAllCoroutines();
        StartCoroutine(HideWhenRead(MinTime + line.Length * TimePerChar));
    }

    /// <summary>
    /// The player's tap on the panel: the line counts as read.
    /// </summary>
    public void Next()
    {
        if (!isShowing)
        {
            return;
        }
        StopAllCoroutines();
        Close();
    }

    private IEnumerator HideWhenRead(float time)
    {
        yield return new WaitForSeconds(time);
        Close();
    }

    private void Close()
    {
        isShowing = false;
        SetPanel(false);
        // The script's ShowDialogue step waits for this.
        if (FindObjectsOfType<ScriptEditor>().Length > 0)
        {
            SingletonTemporary<ScriptEditor>.GetInstance().NextStep();
        }
    }

    /// <summary>
    /// The panel must not be this object: hiding it would stop the timer.
    /// </summary>
    private void SetPanel(bool show)
    {
        if (Panel != null && Panel != gameObject)
        {
            Panel.SetActive(show);
        }
    }
}
