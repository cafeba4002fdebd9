/*
 * Handles the end-of-level buttons. Each button restores normal time scale, then runs a coroutine
 * that shows a loader, tries to show or prepare an ad when online, and then loads the menu, the
 * same level, or the next level through Levels_Manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EndGame : MonoBehaviour 
{
    enum LoadNext
    { ThisLevel, NextLevel, Menu }

    public void toMenu()
    {
         // WaitForSeconds runs on scaled time, so the one-second wait in ADChecker would not
         // finish while the game is paused at time scale 0.
         Time.timeScale = 1;
        StartCoroutine(ADChecker(LoadNext.Menu));
    }

    public void Replay()
    {
         Time.timeScale = 1;
        StartCoroutine(ADChecker(LoadNext.ThisLevel));
    }

    public void Next()
    {
         Time.timeScale = 1;
        // Moving to the next level starts it from checkpoint 0.
        PlayerDataManager.CurrentLevelCheckpoint = 0;
        StartCoroutine(ADChecker(LoadNext.NextLevel));
    }

    IEnumerator ADChecker(LoadNext next)
    {

        yield return null;
        PlayServices.GetInstance().ShowLoader("Loading...");

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // An ad is shown only when none is still loading; otherwise another load is requested.
            if(!PlayServices.GetInstance().isAdLoading)
            {
                PlayServices.GetInstance().ShowAD();
            }
            else
            {
                PlayServices.GetInstance().PrepareAD();
            }

            yield return new WaitForSeconds(1);
        }
        else
        {
            Debug.Log("No internet");
        }

        if (next == LoadNext.NextLevel)
        {
            if (Levels_Manager.GetInstance().AutoLoad)
            {
                // With AutoLoad on but no next level ID (a negative value), nothing is loaded and
                // the loader stays up.
                if (Levels_Manager.GetInstance().NextLevelID >= 0)
                {
                    Levels_Manager.GetInstance().LoadLevel(Levels_Manager.GetInstance().NextLevelID);
                }                
            }
            else
            {
                // -1 is the same value the Menu branch passes.
                Levels_Manager.GetInstance().LoadLevel(-1);
            }
        }

        if (next == LoadNext.ThisLevel)
        {
            // A non-negative CurrentArena takes priority over CurrentLevel when replaying.
            if (PlayerDataManager.CurrentArena >= 0)
            {
                Levels_Manager.GetInstance().LoadLevel(PlayerDataManager.CurrentArena);
            }
            else
            {
                Levels_Manager.GetInstance().LoadLevel(PlayerDataManager.CurrentLevel);
            }
        }

        if (next == LoadNext.Menu)
        {
            Levels_Manager.GetInstance().LoadLevel(-1);
        }
    }
}
