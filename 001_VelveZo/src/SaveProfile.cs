/*
 * Holds one named profile's save data as a map from key to JSON text, with insert-or-replace
 * updates.
 */
using System.Collections.Generic;

public class SaveProfile
{
    private string _profileName = "";

	private Dictionary<string, string> _saveEntries = new Dictionary<string, string>();

	public string profileName
	{
        get {
            return _profileName;
        }
	}

	/// <summary>
	/// Returns a copy, so a caller can change it without touching the profile.
	/// </summary>
	public Dictionary<string, string> saveDictionary => new Dictionary<string, string>(_saveEntries);

	public SaveProfile(string name)
	{
        _profileName = name;
	}

    public void SetProfileName(string name)
    {
        _profileName = name;
    }

	public void Clear()
	{
		_saveEntries.Clear();
	}

    public void UpdateEntry(string key, string json)
    {
        if(_saveEntries.ContainsKey(key))
        {
            _saveEntries[key] = json;
        }
        else
        {
            _saveEntries.Add(key, json);
        }
    }

    /// <summary>
    /// A missing key yields "{}", an empty JSON object, so every loader receives text it can parse.
    /// </summary>
    public string GetEntry(string key)
    {
        if(_saveEntries.ContainsKey(key))
        {
            return _saveEntries[key];
        }
        return "{}";
    }
}
