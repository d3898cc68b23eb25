/*
 * Fills the attached Dropdown with seven fixed language names and selects the stored int setting,
 * whose default can come from the system language. Changes are written back through
 * SettingToggle's PlayerPrefs storage.
 */
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

/// <summary>
/// Utility script to toggle a setting.
/// </summary>
public class SettingDropdown : MonoBehaviour {
	public string settingName = "";
	public bool useLanguageAsDefault = true;
	public int defaultState;

	void Start () {
		Dropdown dropdown = GetComponent<Dropdown>();
		if (dropdown!=null) {
			dropdown.options = new System.Collections.Generic.List<Dropdown.OptionData>{
				new Dropdown.OptionData("English"),
				new Dropdown.OptionData("Français"),
				new Dropdown.OptionData("Italiano"),
				new Dropdown.OptionData("Deutsch"),
				new Dropdown.OptionData("español (España)"),
				new Dropdown.OptionData("简体中文"),
				new Dropdown.OptionData("русский")
			};
			// If the system language is in both supported lists, its index in supportedLanguages
			// is the default. If it is only in the primary list, the default is 0.
			if (useLanguageAsDefault) {
				if (Dialog.supportedLanguages.Contains (Application.systemLanguage)) {
					int defaultVal = 0;
					SystemLanguage curlang = Application.systemLanguage;
					if (Dialog.secondarySupportedLanguages.Contains (curlang)) {
						defaultVal = Dialog.supportedLanguages.IndexOf (curlang);
					}
					// A stored value overrides the computed default.
					dropdown.value = SettingToggle.GetIntSetting (settingName, defaultVal);

				} else
					dropdown.value = SettingToggle.GetIntSetting (settingName, defaultState);
			} else
				dropdown.value = SettingToggle.GetIntSetting (settingName, defaultState);

		}
	}
	
	public void SetSetting (int val) {
		SettingToggle.SetIntSetting (settingName, val);
	}
}
