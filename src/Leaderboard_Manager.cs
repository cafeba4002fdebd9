/*
 * Shows a Google Play leaderboard in a table whose direct children are GPGRow rows. A request
 * resets the rows and shows a loader. It then subscribes a handler to ActionScoresListLoaded and
 * asks for as many top scores as there are rows. The handler removes itself and hides the loader.
 * On success it fills the rows; on failure it reports the error, logs out and hides the panel. The
 * time-span and friends/global buttons change the shared TimeSpan and Group, then reload whichever
 * board's title is active.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Leaderboard_Manager : MonoBehaviour
{
    const string LogAdd = "Leaderboard_Manager ";

    public GameObject TopPlayersTitle;
    public GameObject TopArenaTitle;
    public Button Today;
    public Button Week;
    public Button AllTime;
    public Button Friends;
    public Button Global;

    GPLeaderBoard Data;
    GPScore Entry;

    /// <summary>
    /// Group holds the enum's default value until SetFriends or SetAllUsers runs.
    /// </summary>
    GPCollectionType Group;
    List<GPGRow> Rows = new List<GPGRow>();
    List<SetUIColor> Colors = new List<SetUIColor>();

    GPBoardTimeSpan TimeSpan = GPBoardTimeSpan.ALL_TIME;

    /// <summary>
    /// Every direct child must carry a GPGRow. Each row adds three SetUIColor entries, so Colors
    /// holds three times as many items as Rows.
    /// </summary>
    void GetComponents()
    {
        foreach (Transform child in transform)
        {
            GPGRow row = child.GetComponent<GPGRow>();
            Rows.Add(row);
            Colors.Add(row.Position.gameObject.GetComponent<SetUIColor>());
            Colors.Add(row.Name.gameObject.GetComponent<SetUIColor>());
            Colors.Add(row.Score.gameObject.GetComponent<SetUIColor>());
        }
    }

    void ResetTable()
    {
        PlayServices.GetInstance().ShowLoader("Loading...", false);

        // The lists are built lazily on the first reset. LoadTopScores reads Rows.Count, which is
        // 0 until this runs.
        if (Rows.Count == 0 || Colors.Count == 0)
        {
            GetComponents();
        }

        for(int i=0; i<Colors.Count; ++i)
        {
            // FillTable paints the player's row white, and each reset calls UpdateUIColor on those
            // same text objects before the rows are refilled.
            Colors[i].UpdateUIColor();
        }

        for (int i = 0; i < Rows.Count; ++i)
        {
            // Each row becomes a numbered placeholder, for example "1." with an empty name, a
            // blank score (-1) and rank icon 0.
            Rows[i].SetRow(((i + 1).ToString() + "."), string.Empty, -1, false);
        }
    }
   
    public void UpdatePlayersLeaderboard()
    {
        GameObject.Find("UI").transform.FindChild("GPGInfo").gameObject.SetActive(true);
        GameObject.Find("UI").transform.FindChild("GPGInfo/GPGInfo").gameObject.SetActive(true);
        ResetTable();

        TopPlayersTitle.SetActive(true);
        TopArenaTitle.SetActive(false);
        // The handler is attached before the request so that it is in place when the result
        // arrives.
        GooglePlayManager.ActionScoresListLoaded += OnPlayersLeaderBoardsLoaded;       
        GooglePlayManager.Instance.LoadTopScores(PlayServices.GetInstance().GetLeaderboardId(PlayServices.LeaderboardId.PlayersTop), TimeSpan, Group, Rows.Count);
    }

    public void UpdateArenaLeaderboard()
    {
        GameObject.Find("UI").transform.FindChild("GPGInfo").gameObject.SetActive(true);
        GameObject.Find("UI").transform.FindChild("GPGInfo/GPGInfo").gameObject.SetActive(true);
        ResetTable();

        TopPlayersTitle.SetActive(false);
        TopArenaTitle.SetActive(true);
        GooglePlayManager.ActionScoresListLoaded += OnArenaLeaderBoardsLoaded;
        GooglePlayManager.Instance.LoadTopScores(PlayServices.GetInstance().GetLeaderboardId(PlayServices.LeaderboardId.ArenaTop), TimeSpan, Group, Rows.Count);
    }
    
    /// <summary>
    /// When the device is offline, a fixed network message is shown; otherwise the service's own
    /// message is shown. Both paths log out of Play Services and hide this table's parent object.
    /// </summary>
    void ErrorLoading(string errormessage)
    {
        Debug.Log(LogAdd + "Error loading");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            AndroidMessage.Create("Network problem", "Internet connection required to use Google Play Services");
        }
        else
        {
            AndroidMessage.Create("Error loading leaderboard", errormessage + "\n\nYou will be disconneted");
        }

        PlayServices.GetInstance().Logout();

        transform.parent.gameObject.SetActive(false);
    }

    void FillTable(PlayServices.LeaderboardId id)
    {
        // Reads the board from GooglePlayManager's cache, which the completed LoadTopScores
        // request has filled.
        Data = GooglePlayManager.Instance.GetLeaderBoard(PlayServices.GetInstance().GetLeaderboardId(id));

        // Entry is reused: first for the current player's score, then for each rank in the loop.
        Entry = Data.GetCurrentPlayerScore(TimeSpan, Group);

        // A PlayerPosition of 0 means the player has no score in this time span and group.
        int PlayerPosition = 0;
        long PlayerScore = 0;
        if (Entry != null)
        {
            PlayerPosition = Entry.Rank;
            PlayerScore = Entry.LongScore;
        }

        for (int i = 0; i < Rows.Count; ++i)
        {
            // Ranks are 1-based. Ranks with no entry keep the placeholder set by ResetTable.
            Entry = Data.GetScore(i + 1, TimeSpan, Group);

            if (Entry != null)
            {
                // The player's own row is highlighted in white when it falls inside the table.
                if (i + 1 == PlayerPosition)
                {
                    Rows[i].Name.color = Color.white;
                    Rows[i].Score.color = Color.white;
                    Rows[i].Position.color = Color.white;
                }
                // The score is cast to int, and the rank icon is shown only on the players board.
                Rows[i].SetRow(((i + 1).ToString() + "."), GooglePlayManager.Instance.GetPlayerById(Entry.PlayerId).name, (int)Entry.LongScore, id == PlayServices.LeaderboardId.PlayersTop);
            }
        }

        // When the player ranks below the visible rows, the last row is overwritten with the
        // player's real rank. For example, with 10 rows and rank 57, row 10 shows "57." with the
        // player's name and score.
        if (PlayerPosition > Rows.Count && PlayerPosition != 0)
        {
            Rows[Rows.Count - 1].Name.color = Color.white;
            Rows[Rows.Count - 1].Score.color = Color.white;
            Rows[Rows.Count - 1].Position.color = Color.white;
            Rows[Rows.Count - 1].SetRow(PlayerPosition.ToString() + ".", GooglePlayManager.Instance.player.name, (int)PlayerScore, id == PlayServices.LeaderboardId.PlayersTop);
        }
    }

    void OnArenaLeaderBoardsLoaded(GP_LeaderboardResult result)
    {
        Debug.Log(LogAdd + "Arena Top loaded");
        // Unsubscribing first stops a later players-board load from also calling this handler.
        GooglePlayManager.ActionScoresListLoaded -= OnArenaLeaderBoardsLoaded;

        PlayServices.GetInstance().HideLoader();
        if (result.isSuccess)
        {
            FillTable(PlayServices.LeaderboardId.ArenaTop);
        }
        else
        {
            ErrorLoading(result.message);
        }
    }

    void OnPlayersLeaderBoardsLoaded(GP_LeaderboardResult result)
    {
        Debug.Log(LogAdd + "Players Top loaded");
        GooglePlayManager.ActionScoresListLoaded -= OnPlayersLeaderBoardsLoaded;

        PlayServices.GetInstance().HideLoader();
        if (result.isSuccess)
        {
            FillTable(PlayServices.LeaderboardId.PlayersTop);
        }
        else
        {
            ErrorLoading(result.message);
        }
    }

    /// <summary>
    /// Each time-span setter disables its own button and enables the other two, so the active
    /// choice cannot be clicked again.
    /// </summary>
    public void SetToday()
    {
        TimeSpan = GPBoardTimeSpan.TODAY;

        Today.interactable = false;
        Week.interactable = true;
        AllTime.interactable = true;

        UpdateCurrentLeaderboard();
    }

    public void SetWeek()
    {
        TimeSpan = GPBoardTimeSpan.WEEK;

        UpdateCurrentLeaderboard();

        Today.interactable = true;
        Week.interactable = false;
        AllTime.interactable = true;
    }

    public void SetAllTime()
    {
        TimeSpan = GPBoardTimeSpan.ALL_TIME;

        Today.interactable = true;
        Week.interactable = true;
        AllTime.interactable = false;

        UpdateCurrentLeaderboard();
    }

    public void SetFriends()
    {
        Group = GPCollectionType.FRIENDS;

        Friends.interactable = false;
        Global.interactable = true;

        UpdateCurrentLeaderboard();
    }

    public void SetAllUsers()
    {
        Group = GPCollectionType.GLOBAL;

        Friends.interactable = true;
        Global.interactable = false;

        UpdateCurrentLeaderboard();
    }

    /// <summary>
    /// Reloads the board whose title is active. If neither title is active, nothing is requested.
    /// </summary>
    void UpdateCurrentLeaderboard()
    {
        if (TopPlayersTitle.activeSelf)
        {
            UpdatePlayersLeaderboard();
        }

        if (TopArenaTitle.activeSelf)
        {
            UpdateArenaLeaderboard();
        }
    }
}
