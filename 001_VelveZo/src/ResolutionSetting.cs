/*
 * Builds a width-sorted list of screen resolutions, merged with a fixed set of common sizes, and
 * drives a Slider and/or Dropdown on the same GameObject to pick one. Picking an entry only stores
 * the pending width, height and refresh and shows the apply text. ApplySetting then changes the
 * screen and persists the values through SettingToggle's PlayerPrefs keys. The list is rebuilt on
 * enable and when windowed mode changes, so the control indices refer to the latest list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Oxenfree;

public class ResolutionSetting : MonoBehaviour {
	public Text resolutionText;
	public Text applyText;
	private Slider _slider;
	private Dropdown _dropDown;
	private int _currentWidth = 1920;
	private int _currentHeight = 1080;
	private int _currentRefresh = 60;
	/// <summary>
	/// -1 means the current screen size has not been found in the list yet.
	/// </summary>
	private int _currentResIndex = -1;
	private List<Resolution> _resolutions = new List<Resolution>();
	// Use this for initialization
	void Awake () {
		if (GetComponent<Slider> () != null) {
			_slider = GetComponent<Slider>();
		}
		if (GetComponent<Dropdown>()!=null) {
			_dropDown = GetComponent<Dropdown>();
		}
		OnControlModeUpdate (ControlModeManager.main.controlMode);
		// Builds the list once in Awake; OnEnable, which runs afterward, builds it again.
		OnWindowed (!Screen.fullScreen);
	}
	void OnEnable () {
		InitializeResolutions ();
		ControlModeManager.onModeChanged += OnControlModeUpdate;
	}
	void OnDisable () {
		ControlModeManager.onModeChanged -= OnControlModeUpdate;
	}

	void OnControlModeUpdate(ControlMode newMode) {
	}

	public void OnWindowed (bool windowed) {
		InitializeResolutions ();
	}
	
	public void InitializeResolutions () {
		_currentWidth = Screen.width;
		_currentHeight = Screen.height;
		// Refresh comes from the saved setting and falls back to the monitor's current refresh
		// rate.
		_currentRefresh = SettingToggle.GetIntSetting ("resolution_refresh", Screen.currentResolution.refreshRate);
		var resOptions = new List<Resolution>(Screen.resolutions);
		var otherOptions = new List<Resolution>();
		otherOptions.Add (new Resolution {width = 640, height = 480});
		otherOptions.Add (new Resolution {width = 800, height = 600});
		otherOptions.Add (new Resolution {width = 1280, height = 720});
		otherOptions.Add (new Resolution {width = 1366, height = 768});
		otherOptions.Add (new Resolution {width = 1280, height = 800});
		otherOptions.Add (new Resolution {width = 1440, height = 900});
		otherOptions.Add (new Resolution {width = 1600, height = 900});
		otherOptions.Add (new Resolution {width = 1280, height = 960});
		otherOptions.Add (new Resolution {width = 1680, height = 1050});
		otherOptions.Add (new Resolution {width = 1920, height = 1080});
		// Union drops exact duplicates, and GroupBy keeps the first entry per width and height
		// whatever its refresh rate, so screen-reported modes win over the fixed ones. OrderBy
		// sorts by width only, so 1280x720, 1280x800 and 1280x960 keep their grouped order.
		_resolutions = resOptions.Union (otherOptions).GroupBy (r => new {r.width, r.height}).Select (grp => grp.First()).OrderBy(r=>r.width).ToList ();

		_currentResIndex = -1;
		for (int i = 0; i < _resolutions.Count; i++) {
			Resolution r = _resolutions [i];
			if ((r.height == _currentHeight) && (r.width == _currentWidth)) {
				_currentResIndex = _resolutions.IndexOf(r);
				break;
			}
		}
		// A window size not in the list, e.g. 1000x700, is appended at the end, outside the width
		// order, and selected.
		if (_currentResIndex == -1) {
			_resolutions.Add (new Resolution { width = _currentWidth, height = _currentHeight});
			_currentResIndex = _resolutions.Count-1;
		}
		
		if (_slider) {
			_slider.minValue = 0;
			_slider.maxValue = _resolutions.Count - 1;
			_slider.value = Mathf.Clamp((float)_currentResIndex, _slider.minValue, _slider.maxValue);
		}
		if(_dropDown){
			SetResolutionValues(_dropDown);
			// SetValueWithoutNotify keeps SetSettingDropDown from firing and showing the apply
			// text during setup.
			_dropDown.SetValueWithoutNotify (_currentResIndex);
		}
		UpdateText ();
	}
	
	void UpdateText () {
		resolutionText.text = _currentWidth.ToString () + " x " + _currentHeight.ToString ();
	}

	public void SetSetting(float sliderValue) {
		if (_resolutions.Count == 0) {
			return;
		}
		// The value is truncated, so 3.7 selects index 3.
		_currentResIndex = (int)sliderValue;
		Resolution r = _resolutions[_currentResIndex];
		_currentHeight = r.height;
		_currentWidth = r.width;
		// The fixed entries carry no refresh rate, so picking one sets refresh to the struct
		// default 0.
		_currentRefresh = r.refreshRate;
		UpdateText ();
		if (applyText) {
			applyText.gameObject.SetActive(true);
		}
	}
	
	public void SetSettingDropDown(int dropDownValue) {
		SetSetting (dropDownValue);
	}
	
	/// <summary>
	/// When both controls exist, the dropdown's value is applied last and wins.
	/// </summary>
	public void SetSettingCurrent() {
		if (_slider) {
			SetSetting(_slider.value);
		}
		if (_dropDown) {
			SetSetting(_dropDown.value);
		}
	}
	public void ApplySetting() {
		// FindObjectsOfType returns active objects only, so inactive scalers are not toggled
		// around the resize.
		foreach (CanvasScaler cs in FindObjectsOfType<CanvasScaler>()) {
			cs.enabled = false;
		}
		Screen.SetResolution (_currentWidth, _currentHeight, Screen.fullScreen, _currentRefresh);
		foreach (CanvasScaler cs in FindObjectsOfType<CanvasScaler>()) {
			cs.enabled = true;
		}
		SettingToggle.SetIntSetting ("resolution_width", _currentWidth);
		SettingToggle.SetIntSetting ("resolution_height", _currentHeight);
		SettingToggle.SetIntSetting ("resolution_refresh", _currentRefresh);
	}
	
	/// <summary>
	/// Records the monitor's current resolution and windowed flag rather than any instance's
	/// pending values.
	/// </summary>
	public static void SaveCurrentWSAWindowSize() {
		SettingToggle.SetIntSetting ("resolution_width", Screen.currentResolution.width);
		SettingToggle.SetIntSetting ("resolution_height", Screen.currentResolution.height);
		SettingToggle.SetIntSetting ("resolution_refresh", Screen.currentResolution.refreshRate);
		SettingToggle.SetSettingStatic ("is_windowed", !Screen.fullScreen);
	}
	public void SetResolutionValues(Dropdown dropDown)
	{
		List<Dropdown.OptionData> Options = new List<Dropdown.OptionData>();
		
		foreach (Resolution r in _resolutions)
		{
			// Options follow _resolutions order, so a dropdown index maps directly to a list
			// index.
			Dropdown.OptionData OptionData = new Dropdown.OptionData(string.Format("{0} x {1}",r.width, r.height));
			Options.Add(OptionData);
		}
		dropDown.options = Options;
	}
}
