/*
 * Runs whenever the statistics screen is enabled. It calls PutAllBack on the respawn and effect
 * managers when they exist, and sets the mixer's Sounds parameter to -80. It then fills the text
 * fields from StatisticsManager, saves XP and posts scores, checks achievements once per
 * component, and restores a time scale of 1. In endless survival mode it also unlocks kill and
 * time achievements and posts gained XP to the arena leaderboard.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System.Linq;
using System.Collections.Generic;

public class Statistic_Loader : MonoBehaviour {

	public Text Time;
	public Text Shots;
	public Text Accuracy;
	public Text Kills;
	public Text Headshots;
	public Text Legshots;
	public Text Armshots;
	public Text XP;

	bool AchievementsChecked = false;

	void OnEnable(){
        // The FindObjectsOfType check comes first because GetInstance would create a new manager
        // when none is in the scene.
        if (FindObjectsOfType<RespawnManager>().Length > 0)
            Singleton<RespawnManager>.GetInstance().PutAllBack();

		if (FindObjectsOfType<EffectManager>().Length > 0)
			Singleton<EffectManager>.GetInstance().PutAllBack();

		MuteSounds();
		UpdateUI();
		PostScores();

		UnlockAchievements();

		// Restores normal speed after a freeze such as UIManager.FreezeTime's scale of 0.
		UnityEngine.Time.timeScale = 1;
	}

	static void PostScores(){	
		// The XP total is saved to player data before posting.
		PlayerDataManager.XP = 
			Singleton<StatisticsManager>.GetInstance().XP;
		
		Singleton<PlayServices>.GetInstance().PostScore(
			Singleton<StatisticsManager>.GetInstance().XP,
			PlayServices.LeaderboardId.PlayersTop);

		// The game type is parsed from PlayerDataManager.ByteData; other modes skip the arena
		// achievements and the leaderboard.
		if (ByteDataParser.ParseByteData(PlayerDataManager.ByteData).GameType == ByteDataParser.BData._GameType.SurvivalEndless){

            // The tiers are checked independently, so a run with 55 kills unlocks both the 20 and
            // the 50 tier in one pass.
            if (Singleton<StatisticsManager>.GetInstance().Kills >= 20)
                Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_arena_monster);

            if (Singleton<StatisticsManager>.GetInstance().Kills >= 50)
                Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_arena_hero);

            if (Singleton<StatisticsManager>.GetInstance().Kills >= 100)
                Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_arena_legend);



            // time is in seconds: the thresholds are 1, 5 and 10 minutes.
            if (Singleton<StatisticsManager>.GetInstance().time >= 60)
                Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_arena_survivor);

            if (Singleton<StatisticsManager>.GetInstance().time >= 300)
                Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_arena_dodger);

            if (Singleton<StatisticsManager>.GetInstance().time >= 600)
                Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_arena_immortal);



            // The arena board gets GetXPGained, whereas the PlayersTop post above used XP.
            Singleton<PlayServices>.GetInstance().PostScore(
				Singleton<StatisticsManager>.GetInstance().GetXPGained(),
				PlayServices.LeaderboardId.ArenaTop);
		}
	}

	void UnlockAchievements(){
		// The flag persists across re-enables, so CheckAllAchievements runs at most once per
		// component lifetime.
		if (AchievementsChecked)
			return;
		AchievementsChecked = true;

		Singleton<Achievement_Unlocker>.GetInstance().CheckAllAchievements();
	}



	static void MuteSounds(){

		IEnumerable<AudioMixerGroup> query = 
			Resources.FindObjectsOfTypeAll<AudioMixerGroup>();
		// Throws if no mixer group is named Master.
		query.ToList().Find(
			query2 => query2.name == "Master"
			).audioMixer.SetFloat(
				"Sounds",
				-80
			);
	}

	void UpdateUI(){

		Time.text = Singleton<StatisticsManager>.GetInstance().GetTimeAsString();

		Shots.text = Singleton<StatisticsManager>.GetInstance().Shots.ToString();

		Accuracy.text = GetPercentage(Singleton<StatisticsManager>.GetInstance().Hits, Singleton<StatisticsManager>.GetInstance().Shots);

		Kills.text = Singleton<StatisticsManager>.GetInstance().Kills.ToString();
		Headshots.text = GetPercentage(Singleton<StatisticsManager>.GetInstance().HeadShots, Singleton<StatisticsManager>.GetInstance().Shots);
		Armshots.text = GetPercentage(Singleton<StatisticsManager>.GetInstance().ArmShots, Singleton<StatisticsManager>.GetInstance().Shots);
		// Leg shots are divided by 8 and truncated before the percentage: 20 leg shots out of 100
		// shots gives 2, so 2%.
		Legshots.text = GetPercentage((int)(Singleton<StatisticsManager>.GetInstance().LegShots/8f), Singleton<StatisticsManager>.GetInstance().Shots);

		XP.text = Singleton<StatisticsManager>.GetInstance().GetXPGained().ToString();
	}
	string GetPercentage(int part, int full){
		if (full != 0)
		{
			// Truncates toward zero: 2 of 3 gives 66%, not 67%.
			return ((int)(((float)part / (float)full) * 100.0f)).ToString() + "%";
		}else{
			// Zero shots would divide by zero, so they read 0%.
			return "0%";
		}
	}
}
