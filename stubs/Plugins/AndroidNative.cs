// Stand-in for the Android native plugin: hidden singletons, a local sign-in and game service, analytics, dialogs, package info.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// A hidden DontDestroyOnLoad MonoBehaviour, made on first use (again once the old one was destroyed or the host reset).
public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (!HasInstance)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }

    public static bool HasInstance { get { return instance != null && instance.gameObject.sceneField == Host.ddolScene; } }
}

// Runs the plugin's answers a frame later, as the native side calls back.
internal class PluginRunner : SA_Singleton<PluginRunner>
{
    public static void NextFrame(Action action) { Instance.StartCoroutine(Later(action)); }

    static IEnumerator Later(Action action)
    {
        yield return null;
        action();
    }
}

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }
public enum GP_ConnectionResultCode { SUCCESS, SERVICE_MISSING, SERVICE_VERSION_UPDATE_REQUIRED, SERVICE_DISABLED, SERVICE_INVALID, NETWORK_ERROR, LICENSE_CHECK_FAILED, CANCELED, INTERRUPTED, DATE_INVALID }
public enum GPBoardTimeSpan { ALL_TIME, WEEK, TODAY }
public enum GPCollectionType { GLOBAL, FRIENDS }
public enum AndroidDialogResult { YES, NO, CLOSED }

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;
    public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayResult
{
    public bool isSuccess;
    public string message;
    public GooglePlayResult(bool success) { isSuccess = success; message = success ? "" : "Network error"; }
}

public class GP_LeaderboardResult : GooglePlayResult
{
    public GPLeaderBoard Leaderboard;
    public GP_LeaderboardResult(GPLeaderBoard board, bool success) : base(success) { Leaderboard = board; }
}

public class GooglePlayerTemplate
{
    public string playerId;
    public string name;
}

public class GPScore
{
    public string LeaderboardId;
    public string PlayerId;
    public long LongScore;
    public int Rank;
    public DateTime Time;
}

public class GPAchievement
{
    public string Id;
    public bool Unlocked;
    public int CurrentSteps;
}

// A leaderboard as last loaded: ranked scores per time span and collection.
public class GPLeaderBoard
{
    public string Id;
    internal string playerId;
    internal readonly Dictionary<int, List<GPScore>> scores = new Dictionary<int, List<GPScore>>();

    public List<GPScore> GetScoresList(GPBoardTimeSpan span, GPCollectionType collection)
    {
        List<GPScore> list;
        return scores.TryGetValue((int)span * 10 + (int)collection, out list) ? list : new List<GPScore>();
    }

    public GPScore GetScore(int rank, GPBoardTimeSpan span, GPCollectionType collection) { return GetScoresList(span, collection).Find(s => s.Rank == rank); }
    public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection) { return GetScoresList(span, collection).Find(s => s.PlayerId == playerId); }
}

// Sign-in: Connect succeeds a frame later with GooglePlayManager's local player (fails with NETWORK_ERROR offline).
public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static event Action ActionPlayerConnected;
    public static event Action ActionPlayerDisconnected;
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

    public static GPConnectionState State { get { return HasInstance ? Instance.state : GPConnectionState.STATE_DISCONNECTED; } }

    public void Connect()
    {
        if (state == GPConnectionState.STATE_CONNECTING) return;
        bool wasConnected = state == GPConnectionState.STATE_CONNECTED;
        state = GPConnectionState.STATE_CONNECTING;
        PluginRunner.NextFrame(() =>
        {
            GooglePlayConnectionResult result = new GooglePlayConnectionResult();
            if (Application.internetReachability == NetworkReachability.NotReachable) result.code = GP_ConnectionResultCode.NETWORK_ERROR;
            state = result.IsSuccess ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;
            // Connecting signs no account in: success rests only on internet reachability, and the
            // player is always the fixed LocalPlayerId and LocalPlayerName, while the real plugin
            // gets the result and the player from Google Play services.
            if (result.IsSuccess) GooglePlayManager.Instance.player = new GooglePlayerTemplate { playerId = GooglePlayManager.LocalPlayerId, name = GooglePlayManager.LocalPlayerName };
            Debug.Log("GooglePlayConnection: " + result.code);
            if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(result);
            if (result.IsSuccess && !wasConnected && ActionPlayerConnected != null) ActionPlayerConnected();
            if (!result.IsSuccess && wasConnected && ActionPlayerDisconnected != null) ActionPlayerDisconnected();
        });
    }

    public void Disconnect()
    {
        if (state == GPConnectionState.STATE_DISCONNECTED) return;
        state = GPConnectionState.STATE_DISCONNECTED;
        if (ActionPlayerDisconnected != null) ActionPlayerDisconnected();
    }
}

public class GooglePlusAPI : SA_Singleton<GooglePlusAPI>
{
    // Forgets the signed-in account, which disconnects.
    public void ClearDefaultAccount()
    {
        Debug.Log("GooglePlusAPI: default account cleared");
        if (GooglePlayConnection.HasInstance) GooglePlayConnection.Instance.Disconnect();
    }
}

// The game service. Keeps every submitted score and the achievements; loading a leaderboard fills it, a frame
// later, with each player's best score ranked per time span and collection. Fails when offline or signed out.
public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public static string LocalPlayerId = "player_0001";
    public static string LocalPlayerName = "Player";

    public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;
    public static event Action<GP_LeaderboardResult> ActionScoresListLoaded;
    public static event Action<GP_LeaderboardResult> ActionScoreSubmited;

    public GooglePlayerTemplate player;
    public readonly List<GPScore> SubmittedScores = new List<GPScore>();
    public readonly List<GPAchievement> Achievements = new List<GPAchievement>();
    readonly Dictionary<string, GooglePlayerTemplate> others = new Dictionary<string, GooglePlayerTemplate>();
    readonly HashSet<string> friends = new HashSet<string>();
    readonly Dictionary<string, GPLeaderBoard> boards = new Dictionary<string, GPLeaderBoard>();

    static bool Online
    {
        get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED && Application.internetReachability != NetworkReachability.NotReachable; }
    }

    public GooglePlayerTemplate GetPlayerById(string playerId)
    {
        GooglePlayerTemplate p;
        if (player != null && player.playerId == playerId) return player;
        return playerId != null && others.TryGetValue(playerId, out p) ? p : null;
    }

    public GPLeaderBoard GetLeaderBoard(string leaderboardId)
    {
        GPLeaderBoard board;
        if (!boards.TryGetValue(leaderboardId, out board)) boards[leaderboardId] = board = new GPLeaderBoard { Id = leaderboardId };
        return board;
    }

    // For the host and tests: another player's score, kept as if submitted at that time (default now).
    public void AddScore(string leaderboardId, string playerId, string playerName, long score, bool friend = false, DateTime? time = null)
    {
        others[playerId] = new GooglePlayerTemplate { playerId = playerId, name = playerName };
        if (friend) friends.Add(playerId);
        Keep(leaderboardId, playerId, score, time ?? DateTime.Now);
    }

    void Keep(string leaderboardId, string playerId, long score, DateTime time)
    {
        SubmittedScores.Add(new GPScore { LeaderboardId = leaderboardId, PlayerId = playerId, LongScore = score, Time = time });
        GetLeaderBoard(leaderboardId);
    }

    // Each player's best kept score in the span and collection, ranked 1, 2, 3... (a tie: the earlier first).
    public List<GPScore> Rank(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection)
    {
        DateTime now = DateTime.Now;
        string me = player != null ? player.playerId : null;
        List<GPScore> ranked = SubmittedScores
            .Where(s => s.LeaderboardId == leaderboardId
                && (span != GPBoardTimeSpan.TODAY || s.Time.Date == now.Date)
                && (span != GPBoardTimeSpan.WEEK || s.Time >= now.AddDays(-7))
                && (collection == GPCollectionType.GLOBAL || s.PlayerId == me || friends.Contains(s.PlayerId)))
            .GroupBy(s => s.PlayerId)
            .Select(g => g.OrderByDescending(s => s.LongScore).ThenBy(s => s.Time).First())
            .OrderByDescending(s => s.LongScore).ThenBy(s => s.Time)
            .Select(s => new GPScore { LeaderboardId = leaderboardId, PlayerId = s.PlayerId, LongScore = s.LongScore, Time = s.Time })
            .ToList();
        for (int i = 0; i < ranked.Count; i++) ranked[i].Rank = i + 1;
        return ranked;
    }

    // Top maxResults and the player's own entry.
    void Fill(GPLeaderBoard board, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
    {
        board.playerId = player != null ? player.playerId : null;
        board.scores[(int)span * 10 + (int)collection] = Rank(board.Id, span, collection).Where(s => s.Rank <= maxResults || s.PlayerId == board.playerId).ToList();
    }

    public void LoadLeaderBoards()
    {
        PluginRunner.NextFrame(() =>
        {
            bool ok = Online;
            if (ok)
                foreach (GPLeaderBoard board in boards.Values)
                    foreach (GPBoardTimeSpan span in Enum.GetValues(typeof(GPBoardTimeSpan)))
                    {
                        Fill(board, span, GPCollectionType.GLOBAL, int.MaxValue);
                        Fill(board, span, GPCollectionType.FRIENDS, int.MaxValue);
                    }
            if (ActionLeaderboardsLoaded != null) ActionLeaderboardsLoaded(new GooglePlayResult(ok));
        });
    }

    public void LoadTopScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
    {
        PluginRunner.NextFrame(() =>
        {
            bool ok = Online;
            if (ok) Fill(GetLeaderBoard(leaderboardId), span, collection, maxResults);
            if (ActionScoresListLoaded != null) ActionScoresListLoaded(new GP_LeaderboardResult(GetLeaderBoard(leaderboardId), ok));
        });
    }

    public void SubmitScoreById(string leaderboardId, long score)
    {
        PluginRunner.NextFrame(() =>
        {
            bool ok = Online;
            // The score is kept only in this object's memory and is gone when the app closes; the
            // real plugin submits it to the Google Play leaderboard service.
            if (ok) Keep(leaderboardId, player.playerId, score, DateTime.Now);
            Debug.Log("GooglePlayManager: score " + score + " to " + leaderboardId + (ok ? " kept" : " failed"));
            if (ActionScoreSubmited != null) ActionScoreSubmited(new GP_LeaderboardResult(GetLeaderBoard(leaderboardId), ok));
        });
    }

    GPAchievement Achievement(string achievementId)
    {
        if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED) return null;
        GPAchievement a = Achievements.Find(x => x.Id == achievementId);
        if (a == null) Achievements.Add(a = new GPAchievement { Id = achievementId });
        return a;
    }

    public void UnlockAchievementById(string achievementId)
    {
        GPAchievement a = Achievement(achievementId);
        if (a == null || a.Unlocked) return;
        a.Unlocked = true;
        Debug.Log("GooglePlayManager: achievement unlocked " + achievementId);
    }

    public void IncrementAchievementById(string achievementId, int steps)
    {
        GPAchievement a = Achievement(achievementId);
        if (a == null) return;
        a.CurrentSteps += steps;
        Debug.Log("GooglePlayManager: achievement " + achievementId + " at " + a.CurrentSteps + " steps");
    }

    public void ShowAchievementsUI()
    {
        // No achievements screen opens here; the kept list is only logged, whereas the real call
        // shows the native Google Play achievements UI.
        Debug.Log("GooglePlayManager: achievements UI, " + Achievements.Count + " kept");
        foreach (GPAchievement a in Achievements) Debug.Log("  " + a.Id + (a.Unlocked ? " unlocked" : " locked") + (a.CurrentSteps > 0 ? ", steps " + a.CurrentSteps : ""));
    }

    /// <summary>
    /// Only logs the number of boards; the real call opens the native Google Play leaderboards UI.
    /// </summary>
    public void ShowLeaderBoardsUI() { Debug.Log("GooglePlayManager: leaderboards UI, " + boards.Count + " boards"); }
}

public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics>
{
    /// <summary>
    /// These analytics calls only log; unlike the real plugin, nothing is sent to Google Analytics.
    /// </summary>
    public void StartTracking() { Debug.Log("Analytics: tracking started"); }
    public void SendView(string viewName) { Debug.Log("Analytics: view " + viewName); }
    public void SendEvent(string category, string action, string label) { Debug.Log("Analytics: event " + category + " / " + action + " / " + label); }
}

// A native message box: only logged.
public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log("AndroidMessage: " + title + ": " + message);
        return new AndroidMessage();
    }
}

// A native yes/no dialog: logged; ActionComplete a frame later with Answer.
public class AndroidDialog
{
    public static AndroidDialogResult Answer = AndroidDialogResult.YES;
    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        Debug.Log("AndroidDialog: " + title + ": " + message + " [" + yes + "] [" + no + "]");
        AndroidDialog dialog = new AndroidDialog();
        PluginRunner.NextFrame(() =>
        {
            Debug.Log("AndroidDialog: " + title + " answered " + Answer);
            // No user picks the answer here: every dialog completes with the static Answer,
            // whereas the real dialog reports the button the user pressed.
            if (dialog.ActionComplete != null) dialog.ActionComplete(Answer);
        });
        return dialog;
    }
}

public class PackageAppInfo
{
    public string packageName;
    public string versionName;
    public string versionCode;
}

// Package info, a frame later, from the game assembly ("Game", else the entry one): versionName "major.minor", versionCode the build.
public class AndroidAppInfoLoader : SA_Singleton<AndroidAppInfoLoader>
{
    public static event Action<PackageAppInfo> ActionPacakgeInfoLoaded;

    public void LoadPackageInfo()
    {
        Assembly game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game") ?? Assembly.GetEntryAssembly();
        AssemblyName name = game.GetName();
        Version v = name.Version ?? new Version(1, 0);
        // The package name is built from the assembly name under com.example instead of being read
        // from the installed Android package, as the real loader does.
        PackageAppInfo info = new PackageAppInfo { packageName = "com.example." + name.Name.ToLowerInvariant(), versionName = v.Major + "." + v.Minor, versionCode = Math.Max(v.Build, 0).ToString() };
        PluginRunner.NextFrame(() => { if (ActionPacakgeInfoLoaded != null) ActionPacakgeInfoLoaded(info); });
    }
}
