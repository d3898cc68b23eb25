using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Utility script to toggle an option regarding the game's windowed / fullscreen state.
/// </summary>
public class WindowedToggle : MonoBehaviour {
	void Start () {
		if(GetComponent<Toggle>() != null){
			GetComponent<Toggle>().isOn = !Screen.fullScreen;
		}
	}

	/// <summary>
	/// Unlike SettingToggle setters, this stores the key without calling PlayerPrefs.Save.
	/// </summary>
	public void SetWindowed(bool on){
		Screen.fullScreen = !on;
		PlayerPrefs.SetInt("is_windowed", (on?1:0));
	}
}
