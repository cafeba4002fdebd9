/*
 * Switches the menu between the New Game and Continue buttons on each enable, based on saved
 * progress.
 */
using UnityEngine;

public class NewGameContinue : MonoBehaviour { 
    
    //Menu
    public GameObject NewGame;
    public GameObject Continue;

	void OnEnable() 
    {
        // New Game shows only at level 0 with a checkpoint divisible by 10. Checkpoint 0 or 10
        // shows New Game, while 3 shows Continue.
        NewGame.SetActive(PlayerDataManager.CurrentLevel == 0 && PlayerDataManager.CurrentLevelCheckpoint % 10 == 0);
        Continue.SetActive(!NewGame.activeSelf);
    }

}
