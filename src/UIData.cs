/*
 * Drives the in-game HUD. Awake records the level implied by saved XP, finds the Master mixer,
 * sets up the XP bar, and subscribes to StatisticsManager's XP and level events and to
 * PlayerDataManager.UpdateUI. It also applies the saved volumes, fire button visibility and radar
 * state. OnDestroy unsubscribes the same handlers so they stop reaching a destroyed component.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Audio;

public class UIData : MonoBehaviour {

	[Header("Player")]
	public Text Health;
	public Text Medkit;
	public Text Grenades;
	public Slider XPSlider;
	public Text Level;

	/// <summary>
	/// Level at scene start; UpdateLevel shows the level-up message only once the current level
	/// exceeds it.
	/// </summary>
	int StartLevel;

	[Header("Weapon")]
	public Text ClipSize;
	public Text Ammo;
	public Slider Clip;

	public GameObject FireButton_Right;
	AudioMixer Mixer;
	public Agent_Human Player;

	void Awake(){
		StartLevel = Singleton<StatisticsManager>.GetInstance().GetLevelByXP(PlayerDataManager.XP);

		IEnumerable<AudioMixerGroup> query = Resources.FindObjectsOfTypeAll<AudioMixerGroup>();
		Mixer = query.ToList().Find(query2 => query2.name == "Master").audioMixer;

		// UpdateLevel runs first so the slider's range is set before UpdateXP assigns a value,
		// which the slider clamps to that range.
		UpdateLevel();
		UpdateXP();


		Singleton<StatisticsManager>.GetInstance().OnXPChanged += UpdateXP;
		Singleton<StatisticsManager>.GetInstance().OnPlayerLevelChanged += UpdateLevel;

		PlayerDataManager.UpdateUI += UpdateUI; 

		// Применяем сохранённые уровни звука и музыки
		Mixer.SetFloat("Sounds", PlayerDataManager.SoundLevel);
		Mixer.SetFloat("Music", PlayerDataManager.MusicLevel);

		FireButton_Right.SetActive(!PlayerDataManager.AutoFire);

		// Камера радара включена только при включённом радаре
		GameObject.FindGameObjectWithTag("RadarCamera").SetActive(PlayerDataManager.Radar);
	}

	void OnDestroy(){
		PlayerDataManager.UpdateUI -= UpdateUI; 

		// GetInstance returns null once the application is quitting, so unsubscribing is skipped
		// then.
		if (Singleton<StatisticsManager>.GetInstance() != null){
			Singleton<StatisticsManager>.GetInstance().OnXPChanged -= UpdateXP;
			Singleton<StatisticsManager>.GetInstance().OnPlayerLevelChanged -= UpdateLevel;
		}
	}

	void UpdateUI(){
		Health.text = Player.Health.ToString();
		// The medkit row is hidden when ammo plus clip is zero; grenades follow the same rule.
		Medkit.transform.parent.gameObject.SetActive(Player.Medkit.Ammo + Player.Medkit.Clip > 0);
		Medkit.text = (Player.Medkit.Ammo+Player.Medkit.Clip).ToString();

		Grenades.transform.parent.gameObject.SetActive(Player.Grenade.Ammo + Player.Grenade.Clip > 0);
		Grenades.text = (Player.Grenade.Ammo+Player.Grenade.Clip).ToString();
	}

	void UpdateXP(){
		XPSlider.value = 
			Singleton<StatisticsManager>.GetInstance().XP;
	}

	void UpdateLevel(){

		if (Singleton<StatisticsManager>.GetInstance().PlayerLevel > StartLevel)
			SingletonTemporary<MessageBox>.GetInstance().ShowMessage("level up!", MessageBox.MessageType.Done, 5);

		// The bar spans the previous level's value to the current level's; level 3 uses
		// GetLevelValue(2) to GetLevelValue(3).
		XPSlider.minValue = 
			Singleton<StatisticsManager>.GetInstance().GetLevelValue(
				Singleton<StatisticsManager>.GetInstance().PlayerLevel-1
			);

		XPSlider.maxValue = 
			Singleton<StatisticsManager>.GetInstance().GetLevelValue(
				Singleton<StatisticsManager>.GetInstance().PlayerLevel
			);

		Level.text =
			Singleton<StatisticsManager>.GetInstance().PlayerLevel.ToString();
	}

}
