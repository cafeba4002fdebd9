/*
 * Maps each AchievementList value to a Google Play achievement ID once at Start, then turns unlock
 * requests into Google Play unlock or increment calls. IDs come from the XML resources held by
 * PlayServices, and requests are dropped while Google Play is not connected.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

public class Achievement_Unlocker : Singleton<Achievement_Unlocker> {

    const string LogAdd = "Achievement_Unlocker ";

    [Serializable]
    public class Achievement
    {
        public AchievementList Name;
        public string ID;
        public bool Incremental;
        public Achievement(AchievementList _name, string _id, bool _increment)
        {
            Name = _name;
            ID = _id;
            Incremental = _increment;
        }
    }

	public enum AchievementList
	{
		achievement_headshot,
        achievement_break_it,
        achievement_stay_away,
        achievement_clear_hands,
        achievement_speed_run,
        achievement_early_bird,

        achievement_killer,
        achievement_assassin,
        achievement_ironhanded,

        achievement_arena_monster,
        achievement_arena_hero,
        achievement_arena_legend,     
        achievement_arena_survivor,
        achievement_arena_dodger,   
        achievement_arena_immortal          
	}

    public List<Achievement> AllAchievement = new List<Achievement>();

    /// <summary>
    /// Returns the first entry with a matching Name. It returns null when LoadAchievements found no
    /// resource for that value, and callers then do nothing.
    /// </summary>
    Achievement GetAchievement(AchievementList id)
    {
        return AllAchievement.Find(query => query.Name == id);
    }

    void Start()
    {
        LoadAchievements();
    }

    void LoadAchievements()
    {
        foreach (AchievementList current in Enum.GetValues(typeof(AchievementList)))
        {
            // The match is a substring test on each resource's name attribute, so the first
            // resource whose name contains the enum text wins.
            XmlNode node = PlayServices.GetInstance().resources.Find(query => query.Attributes["name"].Value.Contains(current.ToString()));
            if (node != null)
            {
                // The kill-count achievements are incremental: their unlocks add the value as
                // steps. The others are unlocked outright and the value is ignored.
                bool incremental = current == AchievementList.achievement_killer || current == AchievementList.achievement_assassin || current == AchievementList.achievement_ironhanded;
                // The Google Play ID is the resource node's inner text.
                AllAchievement.Add(new Achievement(current, node.InnerText, incremental));
            }
            else
            {
                // Missing IDs are only logged, and every later unlock request for that value is
                // silently skipped.
                Debug.Log("Unable to find " + current + " id");
            }
        }
    }

    public void UnlockAchievement(AchievementList id)
    {
        // Passes 0 as the value, so an incremental achievement called through this overload is
        // incremented by zero steps.
        UnlockAchievement(id, 0);
    }

    public void UnlockAchievement(AchievementList id, int value)
    {
        // Requests made while disconnected are not queued; they are lost.
        if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED) 
		{
			return;
		}

        Achievement achievement = GetAchievement(id);
        if (achievement != null)
        {
            if (achievement.Incremental)
            {
                GooglePlayManager.Instance.IncrementAchievementById(achievement.ID, value);
            }
            else
            {
                GooglePlayManager.Instance.UnlockAchievementById(achievement.ID);
            }
        }
    }

    /// <summary>
    /// All three achievements get the same kill count as steps toward their thresholds.
    /// </summary>
    public void CheckAllAchievements()
    {
        UnlockAchievement(AchievementList.achievement_killer, StatisticsManager.GetInstance().Kills);
        UnlockAchievement(AchievementList.achievement_assassin, StatisticsManager.GetInstance().Kills);
        UnlockAchievement(AchievementList.achievement_ironhanded, StatisticsManager.GetInstance().Kills);
    }
}
