/*
 * Singleton wrapping Google Play services, analytics and interstitial ads, plus a shared loading
 * overlay. Awake builds the ID list, finds the overlay, starts analytics tracking and reports the
 * main menu view. Login and score posting each show the overlay before an asynchronous call and
 * subscribe to a static event for its result; the callback hides the overlay and unsubscribes
 * itself. The overlay hides itself after 20 seconds unless HideLoader runs first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using ArabicSupport;
using GoogleMobileAds.Api;

public class PlayServices : Singleton<PlayServices> {
    public enum LeaderboardId
    {
        ArenaTop,
        PlayersTop
    }

    const string LogPrefix = "PlayServices ";
    GameObject Loader;//Show during connection
    Localize Message;
    Slider slider;
    const string MY_INTERSTISIALS_AD_UNIT_ID = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    /// <summary>
    /// Set only by the AdLoaded event handler and cleared once the ad is shown; ShowAD checks it.
    /// </summary>
    bool AdLoaded;
    /// <summary>
    /// Set when LoadAd is called; only the AdLoaded event handler clears it.
    /// </summary>
    public bool isAdLoading;
    /// <summary>
    /// String nodes from the embedded games ID XML that carry a name attribute.
    /// </summary>
    public List<XmlNode> resources;
    
    InterstitialAd interstitial;
    #region Analytics
    public void AnalyticsInit()
    {
        Debug.Log(LogPrefix + "Init analytics");
        SA_Singleton<AndroidGoogleAnalytics>.Instance.StartTracking();
    }
    public void AnalyticsSendView(string viewName)
    {
        Debug.Log(LogPrefix + "Try to send " + viewName + " view");
        SA_Singleton<AndroidGoogleAnalytics>.Instance.SendView(viewName);
    }
    public void AnalyticsSendEvent(string category, string action)
    {
        Debug.Log(LogPrefix + "Try to send " + category + " " + action);
        // The label slot carries the current local time as text.
        SA_Singleton<AndroidGoogleAnalytics>.Instance.SendEvent(category, action, DateTime.Now.ToString());
    }
    public void AnalyticsSendEvent(string category, string action, string label)
    {
        Debug.Log(LogPrefix + "Try to send " + category + " " + action);
        SA_Singleton<AndroidGoogleAnalytics>.Instance.SendEvent(category, action, label);
    }
    #endregion

    #region GoogleServices
    public string GetLeaderboardId(LeaderboardId id)
    {
        // Init fills this list, so the fallback only matters if this runs before Awake.
        resources = resources ?? LoadResources();
        // Each case returns the first string whose name contains both words, e.g.
        // leaderboard_top_arena for ArenaTop and leaderboard_top_players for PlayersTop;
        // achievement names with arena lack leaderboard and are skipped.
        switch (id)
        {
            case LeaderboardId.ArenaTop:
                return resources.Find((XmlNode query) => 
                    query.Attributes["name"].Value.Contains("arena") && query.Attributes["name"].Value.Contains("leaderboard")).InnerText;
            case LeaderboardId.PlayersTop:
                return resources.Find((XmlNode query) => 
                    query.Attributes["name"].Value.Contains("players") && query.Attributes["name"].Value.Contains("leaderboard")).InnerText;
        }
        // Reached only for an id outside the two enum values.
        return string.Empty;
    }
    #endregion

    void Awake()
    {
        // Init comes first so HideLoader finds the overlay and starts it hidden.
        Init();
        AnalyticsInit();
        AnalyticsSendView("Main Menu");
        HideLoader();
    }
    #region Ads
    public void PrepareAD () {
        Debug.Log(LogPrefix + "AD preparing...");
        // Any earlier ad object is destroyed before a new one replaces it.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        interstitial = new InterstitialAd(MY_INTERSTISIALS_AD_UNIT_ID);
        AdRequest request = new AdRequest.Builder()
                                    .Build();
        // With no network nothing is requested, so AdLoaded stays false and ShowAD returns false
        // until PrepareAD runs again while online.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            interstitial.LoadAd(request);
            isAdLoading = true;
        }
        // The handler belongs to this ad object only, so each new ad gets its own.
        interstitial.AdLoaded += (object sender, System.EventArgs e) =>
        {
            Debug.Log(LogPrefix + "AD Loaded");
            AdLoaded = true;
            isAdLoading = false;
        };
    }
    public bool ShowAD()
    {
        Debug.Log(LogPrefix + "Show AD");
        // When no ad has finished loading, nothing is shown and false is returned.
        if (AdLoaded)
        {
            AnalyticsSendView("AD");
            interstitial.Show();
            // The shown ad is destroyed once it is closed, not by PrepareAD. Cleared before
            // PrepareAD so the same ad is never shown twice; the next ad starts loading right away.
            InterstitialAd shown = interstitial;
            shown.AdClosed += (object sender, System.EventArgs e) => shown.Destroy();
            interstitial = null;
            AdLoaded = false;
            PrepareAD();
            return true;
        }
        return false;
    }
    #endregion

    void Init()
    {
        resources = LoadResources();
        GameObject loaderRoot = GameObject.Find("Loader");
        // Without a scene object named Loader only resources is filled and the overlay fields stay
        // null; ShowLoader and HideLoader call Init again while they are null.
        if (loaderRoot == null) { return; }
        // The expected layout: the first child of Loader is the overlay, whose first child carries
        // the Localize and which has a child named Slider.
        Loader = loaderRoot.transform.GetChild(0).gameObject;
        Message = Loader.transform.GetChild(0).gameObject.GetComponent<Localize>();
        slider = Loader.transform.FindChild("Slider").GetComponent<Slider>();
    }

    #region Logins
    void LoginCheck()
    {
        //Check login and login if not logged in
        if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
        {
                Login();
        }
    }
    public void LoginLogout()//Login/Logout button in options 
    {
        // When DefaultLogin did nothing, a connected player is logged out and any other state that
        // is not disconnected starts a login.
        if (!DefaultLogin())
        {
            if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
            {
                Login();
            }
            else
            {
                Logout();
            }
        }
    }

    public void Login()//Simple login 
    {
        // Offline, a native dialog is shown and neither the overlay nor the event subscription is
        // set up.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            AndroidMessage.Create("Network problem", "Internet connection required to use Google Play Services");
            return;
        }
        ShowLoader("Connecting...");
        // The handler removes itself when a result arrives.
        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
        SA_Singleton<GooglePlayConnection>.Instance.Connect();
    }
    private void ActionConnectionResultReceived(GooglePlayConnectionResult result) //Callbacl for the login function
    {
        HideLoader();
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        if (result.IsSuccess)
        {
            Debug.Log(LogPrefix + "Login Success");
        }
        else
        {
            Debug.Log(LogPrefix + "Login Error");
            // Codes not listed here only log the error.
            switch (result.code)
            {
                case GP_ConnectionResultCode.DATE_INVALID:
                    AndroidMessage.Create("Connection Error", "Date or time invalid");
                    break;
                case GP_ConnectionResultCode.INTERRUPTED:
                    AndroidMessage.Create("Connection Error", "Invalid Account");
                    break;
                case GP_ConnectionResultCode.LICENSE_CHECK_FAILED:
                    AndroidMessage.Create("Connection Error", "License check failed");
                    break;
                case GP_ConnectionResultCode.NETWORK_ERROR:
                    AndroidMessage.Create("Connection Error", "Nework Error");
                    break;
                case GP_ConnectionResultCode.SERVICE_MISSING:
                case GP_ConnectionResultCode.SERVICE_VERSION_UPDATE_REQUIRED:
                case GP_ConnectionResultCode.SERVICE_DISABLED:
                case GP_ConnectionResultCode.SERVICE_INVALID:
                case GP_ConnectionResultCode.CANCELED:
                    AndroidMessage.Create("Connection Error", "Check Google Play Services updates and try again");
                    break;
            }
        }
    }
    public bool DefaultLogin()//Login always for the achievments and leaderboards
    {
        // Only the disconnected state triggers a login; the return value tells callers whether one
        // was started.
        if (GooglePlayConnection.State == GPConnectionState.STATE_DISCONNECTED)
        {
            Login();
            return true;
        }
        else
            return false;
    }
    public void Logout()
    {
        SA_Singleton<GooglePlusAPI>.Instance.ClearDefaultAccount();
    }
    public void ChangeUser()//Logout and Login, could be used in the future 
    {
        Logout();
        // Logout leaves the state connected, so the connection is closed before the new login.
        SA_Singleton<GooglePlayConnection>.Instance.Disconnect();
        // LoginCheck logs in again as long as the state is no longer connected.
        LoginCheck();
    }
    #endregion
    #region Show UI
    public void ShowAchievements()
    {
        // Achievement and leaderboard screens open only while connected; otherwise these calls do
        // nothing.
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
        {
            SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
        }
    }
    public void ShowLeaderboard()
    {
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
        {
            SA_Singleton<GooglePlayManager>.Instance.ShowLeaderBoardsUI();
        }
    }
    #endregion

    public void PostScore(int score, LeaderboardId id)
    {
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
        {
            // The overlay and handler are set up only when connected; otherwise the score is not
            // sent and nothing is shown.
            ShowLoader("Sync player score... Please be patient!");
            GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;
            // The board id comes from the embedded XML via GetLeaderboardId.
            SA_Singleton<GooglePlayManager>.Instance.SubmitScoreById(GetLeaderboardId(id), score);
        }
    }

    void OnScoreSubmited(GP_LeaderboardResult result)
    {
        HideLoader();
        GooglePlayManager.ActionScoreSubmited -= OnScoreSubmited;
        // Success just hides the overlay; failure also shows a native dialog.
        if (!result.isSuccess)
        {
            AndroidMessage.Create("Score updating error", "Score cannot be submited, try reconnect");
        }
    }

    #region Loader
    public void ShowLoader (string text, bool showslider = false, float slidervalue = 0f)
    {
        if (Loader == null || Message == null)
        {
            Init();
        }
        // text is passed to Localize as a term.
        if (Message != null)
            Message.SetTerm(text, null);
        if (Loader != null)
            Loader.SetActive(true);
        if (slider != null)
        {
            slider.gameObject.SetActive(showslider);
            // The value is set even when the slider is hidden; e.g. ShowLoader("Connecting...")
            // hides it and sets it to 0.
            slider.value = slidervalue;
        }
        // Each call starts its own 20 second timeout; the first to expire hides the overlay and,
        // through HideLoader, stops the rest.
        StartCoroutine(LoaderTimeout());
    }
    public void HideLoader()
    {
        // This also cancels every pending LoaderTimeout, since it stops all coroutines started by
        // this component.
        StopAllCoroutines();
        if (Loader == null)
        {
            Init();
        }
        if (Loader != null)
        {
            Loader.SetActive(false);
        }
    }

    IEnumerator LoaderTimeout()
    {
        yield return new WaitForSeconds(20f);
        Debug.Log(LogPrefix + "Loader Timeout");
        HideLoader();
    }
    #endregion
    List<XmlNode> LoadResources()
    {
        string res = @"<?xml version=""1.0"" encoding=""utf-8""?>
	<!--
	Google Play game services IDs.
	Save this file as res/values/games-ids.xml in your project.
	-->
	<resources>
	<string name=""app_id"">YOUR_APP_ID</string>
	<string name=""achievement_headshot"">YOUR_ACHIEVEMENT_HEADSHOT_ID</string>
	<string name=""achievement_break_it"">YOUR_ACHIEVEMENT_BREAK_IT_ID</string>
	<string name=""achievement_stay_away"">YOUR_ACHIEVEMENT_STAY_AWAY_ID</string>
	<string name=""achievement_clear_hands"">YOUR_ACHIEVEMENT_CLEAR_HANDS_ID</string>
	<string name=""achievement_speed_run"">YOUR_ACHIEVEMENT_SPEED_RUN_ID</string>
	<string name=""achievement_early_bird"">YOUR_ACHIEVEMENT_EARLY_BIRD_ID</string>
	<string name=""achievement_killer"">YOUR_ACHIEVEMENT_KILLER_ID</string>
	<string name=""achievement_assassin"">YOUR_ACHIEVEMENT_ASSASSIN_ID</string>
	<string name=""achievement_ironhanded"">YOUR_ACHIEVEMENT_IRONHANDED_ID</string>
	<string name=""achievement_arena_monster"">YOUR_ACHIEVEMENT_ARENA_MONSTER_ID</string>
	<string name=""achievement_arena_hero"">YOUR_ACHIEVEMENT_ARENA_HERO_ID</string>
	<string name=""achievement_arena_legend"">YOUR_ACHIEVEMENT_ARENA_LEGEND_ID</string>
	<string name=""achievement_arena_survivor"">YOUR_ACHIEVEMENT_ARENA_SURVIVOR_ID</string>
	<string name=""achievement_arena_dodger"">YOUR_ACHIEVEMENT_ARENA_DODGER_ID</string>
	<string name=""achievement_arena_immortal"">YOUR_ACHIEVEMENT_ARENA_IMMORTAL_ID</string>
	<string name=""leaderboard_top_arena"">YOUR_LEADERBOARD_TOP_ARENA_ID</string>
	<string name=""leaderboard_top_players"">YOUR_LEADERBOARD_TOP_PLAYERS_ID</string>
	</resources>";

        List<XmlNode> list = new List<XmlNode>();
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(res);
        XmlNode root = doc.DocumentElement;
        foreach (XmlNode node in root.ChildNodes)
        {
            // The name check skips non-element children such as text or comments, and entries
            // without a name attribute are left out because the lookups read that attribute.
            if (node.Name.Equals("string") && node.Attributes["name"] != null)
            {
                list.Add(node);
            }
        }
        return list;
    }
}
