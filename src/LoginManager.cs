/*
 * Drives the Google Play login panel and keeps local progress in step with the online
 * leaderboards. While enabled, it listens for connect and disconnect, stored-value tampering and
 * player updates. On connect it shows the account UI and resets local data if a different account
 * signed in. It then loads the leaderboards and compares local XP and arena score with the
 * player's all-time global scores. If either local value is higher, both local values are posted;
 * otherwise the online values overwrite the local ones.
 */
using UnityEngine;
using UnityEngine.UI;


using CodeStage.AntiCheat.ObscuredTypes;

public class LoginManager : MonoBehaviour 
{
	public GameObject AchievementsButton;
    public GameObject ArenaTop;
    public GameObject PlayersTop;
    public GameObject UserInfo;
    public GameObject Leaderboard;

    [Space(10)]
    public GameObject LoginTip;
    public GameObject LogoutTip;
    public RankIcon Icon;
    public Text PlayerName;
    public UpdatePanelSize SizeUpdater;

    /// <summary>
    /// These hold the all-time global scores read, or the local values posted, in
    /// OnLeaderBoardsLoaded.
    /// </summary>
    int PlayerScore;
    int ArenaScore;
	
	/// <summary>
	/// Registers the tamper handler and connection events each time the panel is enabled (OnDisable
	/// removes them); if already connected and online, connect handling runs at once.
	/// </summary>
	void OnEnable()
    {
        ObscuredPrefs.onAlterationDetected += Cheater;
        // UserInfo stays hidden until Connected shows it.
        UserInfo.SetActive(false);
        StatisticsManager.GetInstance().time = 0;
        PlayServices.GetInstance().HideLoader();

        GooglePlayConnection.ActionPlayerConnected += Connected;
        GooglePlayConnection.ActionPlayerDisconnected += Disconnected;

        PlayerDataManager.UpdatePlayer += UpdatePlayer;

		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED && Application.internetReachability != NetworkReachability.NotReachable)
        {
            Connected();
		}
	}

    /// <summary>
    /// Runs when ObscuredPrefs reports altered stored values. It sends an analytics event, shows a
    /// 5-second warning and makes the same Exterminatus call that Connected makes on an account
    /// change.
    /// </summary>
    void Cheater()
    {
        PlayServices.GetInstance().AnalyticsSendEvent("Misc", "Cheating");

        MessageBox.GetInstance().ShowMessage("Cheating detected! Have fun!", MessageBox.MessageType.Warning, 5f);
        PlayerDataManager.Exterminatus();
    }

	void OnDisable(){

        GooglePlayConnection.ActionPlayerConnected -= Connected;
        GooglePlayConnection.ActionPlayerDisconnected -= Disconnected;

        PlayerDataManager.UpdatePlayer -= UpdatePlayer;
        ObscuredPrefs.onAlterationDetected -= Cheater;
	}

    void UpdatePlayer()
    {

    }
	
    public void LoginLogout()
    {
        PlayServices.GetInstance().LoginLogout();
    }

	public void ShowAchievements(){
        PlayServices.GetInstance().ShowAchievements();
	}

    void Connected()
    {
        if (LoginTip != null)
        {
            LoginTip.SetActive(false);
        }

        if (LogoutTip != null)
        {
            LogoutTip.SetActive(true);
        }

        if (PlayerName != null)
        {
            PlayerName.text = GooglePlayManager.Instance.player.name;
        }

        // PlayerDataManager.PlayerName stores the Google Play player ID. When it differs from the
        // signed-in ID, Exterminatus runs before the new ID is stored.
        if (PlayerDataManager.PlayerName != GooglePlayManager.Instance.player.playerId)
        {
            PlayerDataManager.Exterminatus();
            PlayerDataManager.PlayerName = GooglePlayManager.Instance.player.playerId;
        }      

        PlayServices.GetInstance().ShowLoader("Receiving player data...", false);
        // The handler is attached before the load and removes itself when the result arrives.
        GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
        GooglePlayManager.Instance.LoadLeaderBoards();
        
        if (AchievementsButton != null)
        {
            AchievementsButton.SetActive(true);
        }

        if (ArenaTop != null)
        {
            ArenaTop.SetActive(true);
        }

        if (PlayersTop != null)
        {
            PlayersTop.SetActive(true);
        }

        if (UserInfo != null)
        {
            UserInfo.SetActive(true);
        }

        if (SizeUpdater != null)
        {
            SizeUpdater.SetTransform();
        }
    }

    void Disconnected()
    {
        if (AchievementsButton != null)
        {
            AchievementsButton.SetActive(false);
        }

        if (ArenaTop != null)
        {
            ArenaTop.SetActive(false);
        }

        if (PlayersTop != null)
        {
            PlayersTop.SetActive(false);
        }

        if (UserInfo != null)
        {
            UserInfo.SetActive(false);
        }

        if (Leaderboard != null)
        {
            Leaderboard.SetActive(false);
        }

        if (LoginTip != null)
        {
            LoginTip.SetActive(true);
        }

        if (LogoutTip != null)
        {
            LogoutTip.SetActive(false);
        }
    }

    void OnLeaderBoardsLoaded(GooglePlayResult result)
    {        
        PlayServices.GetInstance().HideLoader();
        GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
                
        if (result.isSuccess)
        {
            GPLeaderBoard board = GooglePlayManager.Instance.GetLeaderBoard(PlayServices.GetInstance().GetLeaderboardId(PlayServices.LeaderboardId.PlayersTop));
            GPLeaderBoard arenaboard = GooglePlayManager.Instance.GetLeaderBoard(PlayServices.GetInstance().GetLeaderboardId(PlayServices.LeaderboardId.ArenaTop));

            PlayerScore = 0;
            ArenaScore = 0;

            // Always reads all-time global scores, regardless of the filter chosen in the
            // leaderboard table.
            GPScore boardScore = board.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
            GPScore arenaboardScore = arenaboard.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
            PlayerScore = boardScore != null ? (int)boardScore.LongScore : 0;
            ArenaScore = arenaboardScore != null ? (int)arenaboardScore.LongScore : 0;

            PlayServices.GetInstance().PostScore(0, PlayServices.LeaderboardId.PlayersTop);
            PlayServices.GetInstance().PostScore(0, PlayServices.LeaderboardId.ArenaTop);

            Debug.Log(PlayerDataManager.XP);
            Debug.Log(PlayerScore);

            // For example, local XP 1200 against an online score of 900 makes this true, so local
            // XP and local arena are both posted. If neither local value is higher, the else
            // branch copies the online values into local data.
            if (PlayerDataManager.XP > PlayerScore || PlayerDataManager.Arena > ArenaScore)
            {
                PlayerScore = PlayerDataManager.XP;
                ArenaScore = PlayerDataManager.Arena;

                PlayServices.GetInstance().PostScore(PlayerScore, PlayServices.LeaderboardId.PlayersTop);
                PlayServices.GetInstance().PostScore(ArenaScore, PlayServices.LeaderboardId.ArenaTop);
                if (Icon != null)
                {
                    Icon.Value = StatisticsManager.GetInstance().GetLevelByXP(PlayerScore);
                }
            }
            else
            {
                if (Icon != null)
                {
                    Icon.Value = StatisticsManager.GetInstance().GetLevelByXP(PlayerScore);
                }
                // Local progress that is equal to or lower than the online scores is replaced by
                // them.
                PlayerDataManager.XP = PlayerScore;
                PlayerDataManager.Arena = ArenaScore;
            }
        }
        else
        {
            // If the leaderboards fail to load, a message is shown and the player is logged out of
            // Play Services.
            AndroidMessage.Create("Connection required!", "Network connection required to use Google Play Games service in this game.");
            PlayServices.GetInstance().Logout();
        }
    }
}
