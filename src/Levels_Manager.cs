/*
 * Holds the level list and moves the player between scenes, recording progress in
 * PlayerDataManager. NewGame and Continue both go through LoadLevel, which records the current
 * level or arena before loading its scene. UnlockNextLevel works from the current level: it marks
 * unlocked levels in prefs, then either queues the next level through AutoLoad and NextLevelID or
 * resets health and items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Levels_Manager : Singleton<Levels_Manager>
{
    [Serializable]
    public class Level
    {
        public Sprite Icon;
        public string Name;
        public string SceneName;
        public bool isArena;
        public int ByteData;
        public string UnlockIDs;
        public int NextLevelId;
    }

    [HideInInspector]
    public bool AutoLoad;

    public List<Level> Levels;

    [HideInInspector]
    public int NextLevelID = -1;

    public void NewGame()
    {
        PlayerDataManager.CurrentLevelCheckpoint = 0;

        PlayerDataManager.Health = 100;
        PlayerDataManager.Grenades = 0;
        PlayerDataManager.Medkit = 0;

        // This is index 0 in Levels, not the main menu, which LoadLevel reaches with -1.
        LoadLevel(0);
    }

    public void Continue()
    {
        LoadLevel(PlayerDataManager.CurrentLevel);
    }

    public int GetLevelIDbyName(string name)
    {
        for (int i = 0; i < Levels.Count; i++)
        {
            if (Levels[i].Name == name)
            {
                return i;
            }
        }
        // The first Name match wins; -1 means no level has that name.
        return -1;
    }

    public void LoadLevel(int ID)
    {
        // Clears any auto-load that UnlockNextLevel queued.
        AutoLoad = false;
        NextLevelID = -1;
        Singleton<PlayServices>.GetInstance().ShowLoader("Loading...", false, 0);
        
        if (ID == -1)
        {
			// Main Menu
            Singleton<PlayServices>.GetInstance().AnalyticsSendView("Main Menu");
            Application.LoadLevel(0);
        }
        else
        {
            PlayerDataManager.ByteData = Levels[ID].ByteData;

            if (!Levels[ID].isArena)
            {
                // An arena load leaves CurrentLevel untouched, so Continue still returns to the
                // last story level.
                PlayerDataManager.CurrentLevel = ID;
                PlayerDataManager.CurrentArena = -1;
            }
            else
            {
                PlayerDataManager.CurrentArena = ID;
            }

            Application.LoadLevel(Levels[ID].SceneName);
        }
    }

    public void UnlockNextLevel()
    {
        // The clamp keeps the index valid: -1 becomes 0, and 12 with 10 levels becomes 9.
        int id = Mathf.Clamp(PlayerDataManager.CurrentLevel, 0, Singleton<Levels_Manager>.GetInstance().Levels.Count - 1);
        Levels_Manager.Level _ThisLevel = Singleton<Levels_Manager>.GetInstance().Levels[id];
        // For example, "3 4" unlocks Levels[3] and Levels[4]; empty pieces from extra spaces are
        // skipped below.
        string[] SplitStr = _ThisLevel.UnlockIDs.Split(' ');

        foreach (string unlockID in SplitStr)
        {
            if (unlockID.Length > 0)
            {
                // The pref key is normally the target's scene name, but the index string is used
                // when the target shares the current level's scene.
                if (_ThisLevel.SceneName == Levels[Convert.ToInt32(unlockID)].SceneName)
                {
                    Debug.Log("Levels has same name - unlock ID " + unlockID);
                    PlayerDataManager.SetPrefs(unlockID, 1);
                }
                else
                {
                    Debug.Log("Unlock " + Levels[Convert.ToInt32(unlockID)].SceneName);
                    PlayerDataManager.SetPrefs(Levels[Convert.ToInt32(unlockID)].SceneName, 1);
                }
            }
        }

        // This only queues the next level; no scene is loaded here.
        if (_ThisLevel.NextLevelId != -1)
        {
            AutoLoad = true;
            NextLevelID = _ThisLevel.NextLevelId;
        }
        else
        {
            PlayerDataManager.CurrentLevelCheckpoint = 0;
            
            PlayerDataManager.Health = 100;
            PlayerDataManager.Grenades = 0;
            PlayerDataManager.Medkit = 0;
        }
    }
}
