/*
 * Switches UI panels for the pause, settings and end-of-game states. Showing pause freezes time at
 * scale 0, and hiding it restores 1. Settings replaces Pause while open and brings it back on
 * close, and each end state also shows Statistics.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {

	//********************************

	public GameObject Settings;
	public GameObject Statistics;
	public GameObject GameOver;
	public GameObject LevelComplete;
	public GameObject Pause;
	public GameObject EndGame;
	public GameObject InGameUI;
	public GameObject RadarUI;

	//********************************


	public void _EndGame(){
		Pause.SetActive(false);
		EndGame.SetActive(true);
		Statistics.SetActive(true);
	}

	public void _GameOver(){
		GameOver.SetActive(true);
		Statistics.SetActive(true);
	}
	
	public void _LevelComplete(){
		LevelComplete.SetActive(true);
		Statistics.SetActive(true);
	}

	public void _PauseShow(){
		FreezeTime();
		InGameUI.SetActive(false);
		RadarUI.SetActive(false);
		Pause.SetActive(true);
	}
	public void _PauseHide(){
		UnFreezeTime();
		InGameUI.SetActive(true);
		RadarUI.SetActive(true);
		Pause.SetActive(false);
	}

	public void _SettingsShow(){
		Pause.SetActive(false);
		Settings.SetActive(true);
	}
	public void _SettingsHide(){
		Settings.SetActive(false);
		Pause.SetActive(true);
	}

	public void HideGameObject(GameObject toHide) 
	{
		toHide.SetActive(false);
	}

	public void FreezeTime(){
		// A scale of 0 stops scaled time; showing the statistics screen sets it back to 1.
		Time.timeScale = 0;
	}

	public void UnFreezeTime(){
		Time.timeScale = 1;
	}

}
