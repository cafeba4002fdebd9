/*
 * Builds the settings menu. Start finds the audio mixer that owns the group named Master.
 * FillSettings then fills Fields with dividers, sliders and toggles whose start values come from
 * PlayerDataManager. ConstructMenu clones a row or divider template for each field and wires each
 * control's change event to a handler. Each handler writes the new value back to PlayerDataManager
 * and applies it to the graphics optimizer, the mixer or a scene object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Audio;

public class Settings : MonoBehaviour {

	// ***********************************************

	// A generic sttings for all. You need to implement presenter for each controller type
	public class SettingsField {

		/// <summary>
		/// Label text of a row, or the heading text for a divider.
		/// </summary>
		public string description;
	}
	public class SettingsSlider : SettingsField{
		/// <summary>
		/// Called with the slider's value on each change; when null, the slider gets no listener.
		/// </summary>
		public OnValueChangedDelegate onValueChanged;
		public float minValue;
		public float maxValue;
		public float startValue;
		/// <summary>
		/// Copied to Slider.wholeNumbers, so the slider snaps to integer values.
		/// </summary>
		public bool wholenumbers;

		public SettingsSlider(
			string description,
			OnValueChangedDelegate onValueChanged = null,
			float minValue = 0,
			float maxValue = 1,
			float startValue = 0.5f,
			bool wholenumbers = false
		){
			this.description = description;
			this.onValueChanged = onValueChanged;
			this.minValue = minValue;
			this.maxValue = maxValue;
			this.startValue = startValue;
			this.wholenumbers = wholenumbers;
		}
	}

	public class SettingsToggle : SettingsField{
		public OnValueToggledDelegate onValueToggled;
		public bool startValue;

		public SettingsToggle(
			string description,
			OnValueToggledDelegate onValueToggled = null,
			bool startValue = false
		){
			this.description = description;
			this.onValueToggled = onValueToggled;
			this.startValue = startValue;
		}
	}
	/// <summary>
	/// Carries only a heading; ConstructMenu clones DividerTemplate instead of RowTemplate for it.
	/// </summary>
	public class SeetingsDivider : SettingsField{

		public SeetingsDivider(string description){
			this.description = description;
		}
	}
	public delegate void OnValueChangedDelegate(float value);
	public delegate void OnValueToggledDelegate(bool value);


	// ***********************************************

	public List<SettingsField> Fields = new List<SettingsField>();

	/// <summary>
	/// Prototype row holding a Slider, a Toggle and a Text; clones are parented beside it, and it
	/// is hidden once all rows are built.
	/// </summary>
	public GameObject RowTemplate;
	public GameObject DividerTemplate;
	public GameObject FireButton_Right;
	public GameObject RadarCamera;

	/// <summary>
	/// Mixer whose Music and Sounds parameters the volume handlers set; assigned in Start.
	/// </summary>
	AudioMixer Mixer;
	public UpdatePanelSize panel;



	void Start()
	{
		IEnumerable<AudioMixerGroup> query = Resources.FindObjectsOfTypeAll<AudioMixerGroup>();
		// Find returns null when no group is named Master, and reading audioMixer then throws
		// before the menu is built.
		Mixer = query.ToList().Find(query2 => query2.name == "Master").audioMixer;
		// Fields must be filled before ConstructMenu reads it.
		FillSettings();
		ConstructMenu();
	}

	void FillSettings(){


		Fields.Add(new SeetingsDivider("graphics"));
		// Quality steps over whole numbers 0 to 2, and the handler casts the float to int.
		Fields.Add(new SettingsSlider(
			"Quality",
			OnQualityValueChanged,
			0,
			2,
			PlayerDataManager.QualityLevel,
			true
			));

		Fields.Add(
			new SettingsToggle(
				"Antialiasing",
				OnAAValueToggled,
				PlayerDataManager.AA
				)
			);

		Fields.Add(new SeetingsDivider("audio"));
		// Volume sliders span -20 to 0, and the handlers pass the value unchanged to the mixer.
		Fields.Add(new SettingsSlider(
			"Music volume",
			OnMusicValueChanged,
			-20,
			0,
			PlayerDataManager.MusicLevel
			));
		Fields.Add(new SettingsSlider(
			"Sound volume",
			OnSoundValueChanged,
			-20,
			0,
			PlayerDataManager.SoundLevel
			));

		Fields.Add(new SeetingsDivider("control"));

		Fields.Add(
			new SettingsSlider(
				"Sensitivity",
				OnSensitivityValueChanged,
				0,
				3,
				PlayerDataManager.SensitivityLevel));

		Fields.Add(
			new SettingsToggle(
				"Auto fire",
				OnAutofireValueToggled,
				PlayerDataManager.AutoFire));

		Fields.Add(new SeetingsDivider ("game"));

		Fields.Add(
			new SettingsToggle(
				"Radar",
				OnRadarValueToggled,
				PlayerDataManager.Radar
				)
			);

		Fields.Add(
			new SettingsToggle(
				"Tutorial mode",  
				OnTutorialValueToggled,
				PlayerDataManager.Tutorial
				)
			);

		// The Halloween toggle is offered from 24 to 31 October, by the local clock at the moment
		// the menu is filled.
		if (DateTime.Now.Month == 10)
		{
			if (DateTime.Now.Day >= 24)
			{
				Fields.Add(new SettingsToggle (
					"Halloween mod", 
					OnHalloweenValueToggled,
					PlayerDataManager.Halloween
					)
					);
			}
		}
		// The Christmas window wraps the year end: 18 December through 7 January.
		if ((DateTime.Now.Month == 12 && DateTime.Now.Day >= 18) || (DateTime.Now.Month == 1 && DateTime.Now.Day <= 7))
		{
			Fields.Add(new SettingsToggle(
				"Chrismas mod", 
				OnChrismasValueToggled,
				PlayerDataManager.Christmas
				)
				);
		}
	}


	/// <summary>
	/// Rows appear in the order of Fields, since each clone is appended under the template's
	/// parent.
	/// </summary>
	void ConstructMenu(){
		foreach (SettingsField field in Fields){
			if (field is SeetingsDivider){
				GameObject divider = Instantiate(DividerTemplate);
				// Parenting the clone beside the template places it in the same layout, and the
				// template's scale is copied after SetParent.
				divider.transform.SetParent(DividerTemplate.transform.parent);
				divider.transform.localScale = DividerTemplate.transform.localScale;
				Text divieder_txt = divider.GetComponentInChildren<Text>();
				divieder_txt.text = field.description;
			}else{
				GameObject curr = Instantiate(RowTemplate);
				curr.transform.SetParent(RowTemplate.transform.parent);
				curr.transform.localScale = RowTemplate.transform.localScale;
				// Each row holds both controls; the one that doesn't match the field type is
				// deactivated below.
				Slider   s = curr.GetComponentInChildren<Slider>();    
				Toggle t = curr.GetComponentInChildren<Toggle>();
				Text txt = curr.GetComponentInChildren<Text>();

				txt.text = field.description;
					if (field is SettingsSlider){
						SettingsSlider current = ((SettingsSlider)field);
						s.minValue = current.minValue;
						s.maxValue = current.maxValue;
						// The value is set before the listener is added, so applying the start
						// value doesn't fire the handler; the toggle below follows the same order.
						s.value = current.startValue;
						s.wholeNumbers = current.wholenumbers;

						if (current.onValueChanged!=null)
							s.onValueChanged.AddListener(current.onValueChanged.Invoke);

						s.gameObject.SetActive(true);
						t.gameObject.SetActive(false);
					}
					if (field is SettingsToggle){
						SettingsToggle current = ((SettingsToggle)field);
						t.isOn = current.startValue;

						if (current.onValueToggled!=null)
							t.onValueChanged.AddListener(current.onValueToggled.Invoke);

						s.gameObject.SetActive(false);
						t.gameObject.SetActive(true);
					}
			}
		}

		// The templates are hidden after cloning so they neither show nor count as active children
		// when the panel resizes.
		RowTemplate.SetActive(false);
		DividerTemplate.SetActive(false);
		panel.SetTransform();

		// Resets the panel to its anchor after its size changes.
		panel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

	}



	#region Settings

	void OnQualityValueChanged(float value){
		// The cast truncates, so a value of 2.0 gives level 2; whole-number mode keeps the slider
		// on integers.
		PlayerDataManager.QualityLevel = (int)value;
		Singleton<GraphicsOptimizer>.GetInstance().Set();
	}

	void OnBloomValueToggled(bool value){
		PlayerDataManager.Bloom = value;
		Singleton<GraphicsOptimizer>.GetInstance().Bloom(value);
	}
	void OnSSAOValueToggled(bool value){
		PlayerDataManager.SSAO = value;
		Singleton<GraphicsOptimizer>.GetInstance().SSAO(value);
	}
	void OnAAValueToggled(bool value){
		PlayerDataManager.AA = value;
		Singleton<GraphicsOptimizer>.GetInstance().AA(value);
	}


	void OnMusicValueChanged(float value){
		PlayerDataManager.MusicLevel = value;
		Mixer.SetFloat("Music", value);
	}
	void OnSoundValueChanged(float value){
		PlayerDataManager.SoundLevel = value;
		Mixer.SetFloat("Sounds", value);
	}
	void OnSensitivityValueChanged(float value){
		PlayerDataManager.SensitivityLevel = value;
	}

	void OnAutofireValueToggled(bool value){
		PlayerDataManager.AutoFire = value;
		// The right fire button is shown only while auto fire is off.
		FireButton_Right.SetActive(!value);
	}

	void OnRadarValueToggled(bool value){
		PlayerDataManager.Radar = value;
		RadarCamera.SetActive(value);
	}

	void OnTutorialValueToggled(bool value){
		PlayerDataManager.Tutorial = value;
	}

	void OnHalloweenValueToggled(bool value){
		PlayerDataManager.Halloween = value;
	}
	void OnChrismasValueToggled(bool value){
		PlayerDataManager.Christmas = value;
	}

	#endregion

}
