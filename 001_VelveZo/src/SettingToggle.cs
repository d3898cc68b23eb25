/*
 * Stores bool and int settings in PlayerPrefs, with bools kept as 1 or 0, and sets a Toggle on the
 * same GameObject from them. The user-specific variants append the social local user's id to the
 * key, so each signed-in user gets separate values. Each setter calls PlayerPrefs.Save right away.
 * A nested singleton keeps a separate in-memory copy of bool and int settings that serializes to
 * JSON with "bools" and "ints" sections.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Utility script to toggle a setting.
/// </summary>
public class SettingToggle : MonoBehaviour
{
	public string settingName = "";
	public bool defaultState;
	public bool userSpecific;
	public Toggle GroupToggle;

	private void Start ()
	{
		if (GetComponent<Toggle> () != null) {
			// userSpecific selects which key form is read: the plain key or the one with the user
			// id appended.
			if (!userSpecific)
				GetComponent<Toggle> ().isOn = GetSetting (settingName, defaultState);
			else
				GetComponent<Toggle> ().isOn = GetAlwaysUserSpecificSettingStatic (settingName, defaultState);
		}
	}

	public void SetAlwaysUserSpecificSetting (bool on)
	{
		SetAlwaysUserSpecificSettingStatic (settingName, on);
	}

	public void SetSetting (bool on)
	{
		SetSettingStatic (settingName, on);

		// Turning this toggle off switches the group toggle on, so this path never leaves both
		// off.
		if (GroupToggle != null && !on) {
			GroupToggle.isOn = true;
		}
	}

	public static bool GetAlwaysUserSpecificSettingStatic (string sName, bool def)
	{
		if (Social.Active != null && Social.Active.localUser != null) {
			// Key k becomes k_ followed by the user id. Without a local user the plain key is used
			// and shares the global value.
			sName = sName + "_" + Social.Active.localUser.id;
		}
		// Any stored value above 0 reads as true; a missing key yields def.
		return (PlayerPrefs.GetInt (sName, def ? 1 : 0) > 0);
	}

	public static void SetAlwaysUserSpecificSettingStatic (string sName, bool on)
	{
		if (Social.Active != null && Social.Active.localUser != null) {
			sName = sName + "_" + Social.Active.localUser.id;
		}
		PlayerPrefs.SetInt (sName, (on ? 1 : 0));
		PlayerPrefs.Save ();
	}

	public static int GetAlwaysUserSpecificSettingIntStatic (string sName, int def)
	{
		if (Social.Active != null && Social.Active.localUser != null) {
			sName = sName + "_" + Social.Active.localUser.id;
		}
		return PlayerPrefs.GetInt (sName, def);
	}

	public static void SetAlwaysUserSpecificSettingIntStatic (string sName, int val)
	{
		if (Social.Active != null && Social.Active.localUser != null) {
			sName = sName + "_" + Social.Active.localUser.id;
		}
		PlayerPrefs.SetInt (sName, val);
		PlayerPrefs.Save ();
	}

	public static bool GetSetting (string sName, bool def)
	{
		return (PlayerPrefs.GetInt (sName, def ? 1 : 0) > 0);
	}
	public static int GetIntSetting (string sName, int def)
	{
		return PlayerPrefs.GetInt (sName, def);
	}
	public static void SetIntSetting (string sName, int val)
	{
		PlayerPrefs.SetInt (sName, val);
		PlayerPrefs.Save ();
	}

	public static void SetSettingStatic (string sName, bool on)
	{
		PlayerPrefs.SetInt (sName, (on ? 1 : 0));
		PlayerPrefs.Save ();
	}

	public class SettingSaver : ISaveable
	{
		private static SettingSaver _main;
		/// <summary>
		/// Created lazily on first access and reused afterward.
		/// </summary>
		public static SettingSaver main {
			get {
				if (_main == null) {
					_main = new SettingSaver ();
				}
				return _main;
			}
		}
		private Dictionary<string, bool> _settings = new Dictionary<string, bool> ();

		private Dictionary<string, int> _intSettings = new Dictionary<string, int> ();

		public string SaveStateToJSON ()
		{
			DataHelper save = new DataHelper ();
			save.SetSubData("bools", new DataHelper(_settings));
			save.SetSubData ("ints", new DataHelper (_intSettings));
			return save.ToJSON ();
		}

		public void LoadStateFromJSON (string json)
		{
			DataHelper load = new DataHelper (json);

			Dictionary<string, object> temp;
			// Without a "bools" section, the whole top-level data is read as bools, which accepts
			// a flat layout.
			if (load.data.ContainsKey ("bools")) {
				temp = load.GetSubData ("bools");
			} else {
				temp = load.data;
			}
			Dictionary<string, object> temp2 = load.GetSubData("ints");

			// Clearing happens after the JSON is parsed, so a parse exception above leaves the
			// current values in place.
			_settings.Clear ();
			_intSettings.Clear ();

			if (temp != null) {
				foreach (string s in temp.Keys) {
					if (!_settings.ContainsKey (s))
						_settings.Add (s, ((bool)temp [s]));
				}
			}
			if (temp2 != null) {
				foreach (string s in temp2.Keys) {
					if (!_intSettings.ContainsKey (s))
						_intSettings.Add (s, (int)temp2 [s]);
				}
			}
			// The volume manager restores its settings once the new values are in place.
			MasterVolumeManager.main.RestoreVolumeSettings ();

		}

		public void ResetState ()
		{
			_settings.Clear ();
			_intSettings.Clear ();
		}

		public void SetSetting (string setting, bool state)
		{
			if (!_settings.ContainsKey (setting)) {
				_settings.Add (setting, state);
			}
			_settings [setting] = state;
		}

		public bool GetSetting (string setting, bool def)
		{
			// Reading a missing key stores def. A later read then returns that first default, even
			// if a different def is passed.
			if (!_settings.ContainsKey (setting)) {
				_settings.Add (setting, def);
			}
			return _settings [setting];
		}

		public void SetIntSetting (string setting, int state)
		{
			if (!_intSettings.ContainsKey (setting)) {
				_intSettings.Add (setting, state);
			}
			_intSettings [setting] = state;
		}

		public int GetIntSetting (string setting, int def)
		{
			if (!_intSettings.ContainsKey (setting)) {
				_intSettings.Add (setting, def);
			}
			return _intSettings [setting];
		}
	}
}
