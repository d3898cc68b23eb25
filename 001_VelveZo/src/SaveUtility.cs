/*
 * Saves and loads the game as one JSON file per profile, kept under the save folder of the
 * persistent data path. Each ISaveable registers under a name. Saving collects each registered
 * saveable's JSON string into the current SaveProfile and writes the profile as one object of
 * name-to-string pairs. Loading resets every saveable, hands each its own entry and starts the
 * first level with the menu showing. All state is static, and errorCode is overwritten at each
 * reset or load step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using System.IO;
using System.Text;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;

public class SaveUtility
{

    private static SaveProfile _currentProfile = null;
    private static Dictionary<string, ISaveable> _saveables = new Dictionary<string, ISaveable>();
    public static string errorCode = "0";
    const string DEFAULT_PROFILE = "_velvezo_default";
    static Animator _saveAnim = null;
    const string GAME_SAVE_SUFFIX = "nts";
    static byte[] saveBytes;
	static byte[] settingBytes;
	static SaveProfile _tempOpenProfile = null;

    public static bool isGameLoaded
    {
        get
        {
            return _currentProfile != null;
        }
    }

    public static string saveDirectory
	{
		get
		{
			return Application.persistentDataPath + Path.DirectorySeparatorChar + "save";
		}
	}

	public static string currentProfile
	{
		get
		{
            if (isGameLoaded)
                return _currentProfile.profileName;
            return "";
		}
	}

    public static bool IsCurrentGameSaved()
    {
        return (_currentProfile != null && DoesHaveSave(_currentProfile.profileName));
    }

	public static bool DoesHaveSave(string profileName)
	{
		return File.Exists(GetSaveFilePath(profileName));
	}

	public static string GetSaveFilePath(string profileName)
	{
		return saveDirectory + Path.DirectorySeparatorChar + profileName + "." + GAME_SAVE_SUFFIX;
	}

	public static void TouchDirectory()
	{
		if(!Directory.Exists(saveDirectory))
		{
			Directory.CreateDirectory(saveDirectory);
		}
	}

	/// <summary>
	/// Returns every file in the folder with its extension stripped. Directory.GetFiles throws if
	/// the folder is missing, so TouchDirectory has to run first.
	/// </summary>
	public static List<string> GetProfileNames()
	{
		List<string> names = new List<string>();
		var files = Directory.GetFiles(saveDirectory);
		foreach(var file in files)
		{
			names.Add(Path.GetFileNameWithoutExtension(file));
		}

		return names;
	}

	/// <summary>
	/// The save and load indicators share _saveAnim, so only one exists at a time, and it survives
	/// scene changes. EndSaveAnim turns its saving flag off and forgets it.
	/// </summary>
	public static void SpawnSaveAnim()
	{
		if (_saveAnim == null)
		{
			_saveAnim = GameObject.Instantiate(GlobalValueManager.main.defaultSaveCanvas);
			_saveAnim.SetBool("saving", true);
			GameObject.DontDestroyOnLoad(_saveAnim.gameObject);
		}
	}

	public static void SpawnLoadAnim()
	{
		if (_saveAnim == null)
		{
			_saveAnim = GameObject.Instantiate(GlobalValueManager.main.defaultLoadCanvas);
			_saveAnim.SetBool("saving", true);
			GameObject.DontDestroyOnLoad(_saveAnim.gameObject);
		}
	}

	public static void EndSaveAnim()
	{
		if (_saveAnim != null)
		{
			_saveAnim.SetBool("saving", false);
			_saveAnim = null;
		}
	}

	public static void SaveGame()
	{
		SpawnSaveAnim();
        // With no profile loaded, the game is written under DEFAULT_PROFILE, and SaveGameAs makes
        // that the current profile.
        if (_currentProfile != null)
        {
            SaveGameAs(_currentProfile.profileName);
        }
		else
		{
            Debug.LogError("No save profile is loaded! Saving as a new profile ('" + DEFAULT_PROFILE + "')");
			SaveGameAs(DEFAULT_PROFILE);
		}
		EndSaveAnim();
	}

	public static void LoadGame(string profileName)
	{
        SocialInitExtention.InitSocial(null);
		// A signed-in user's id is appended, so slot1 with user id 42 opens slot1_42. Later saves
		// reuse that suffixed name.
		if(Social.Active != null && Social.Active.localUser != null)
		{
			profileName += "_" + Social.Active.localUser.id;
		}
        ClearCurrentProfile();
		LoadProfile(OpenProfile(profileName));
	}

    /// <summary>
    /// Null or empty bytes, or JSON that is not an object, act as an empty profile. An exception
    /// while reading entries is logged, and the entries read before it are still loaded.
    /// </summary>
    private static void LoadProfileFromBytes(string profileName, byte[] bytes)
    {
        if (bytes == null)
            bytes = new byte[0];
        
        string byteStr = Encoding.UTF8.GetString(bytes);
        if(string.IsNullOrEmpty(byteStr))
        {
            byteStr = "{}";
        }

        _tempOpenProfile = new SaveProfile(profileName);
        try
        {
            var deserializedJson = Json.Deserialize(byteStr);
            Dictionary<string, object> jsonDictionary = new Dictionary<string, object>();
            if(deserializedJson != null && deserializedJson is Dictionary<string, object>)
            {
                jsonDictionary = (Dictionary<string, object>)deserializedJson;
            }

            foreach(string key in jsonDictionary.Keys)
            {
                _tempOpenProfile.UpdateEntry(key, (string)jsonDictionary[key]);
            }

        }catch(Exception e)
        {
            Debug.LogError("Failed to load profile from byte array. Exception : " + e.Message);
        }

        ClearCurrentProfile();
        LoadProfile(_tempOpenProfile);
    }

    public static void SaveGameAs(string profileName)
    {
        //build profile from saveable
        if(_currentProfile == null )
        {
            _currentProfile = new SaveProfile(profileName);
        }
        else
        {
            _currentProfile.SetProfileName(profileName);
        }

        foreach (var key in _saveables.Keys)
        {
            _currentProfile.UpdateEntry(key, _saveables[key].SaveStateToJSON());
        }

        TouchDirectory();
        // FileMode.Create replaces any existing file for this profile.
        var stream = File.Open(GetSaveFilePath(profileName), FileMode.Create);
        var writer = new StreamWriter(stream);
        var json = Json.Serialize(_currentProfile.saveDictionary);
        writer.Write(json);
        writer.Close();
        stream.Close();
    }

	/// <summary>
	/// A missing or empty file gives an empty profile. A value that is not a string throws
	/// InvalidCastException here, and this method does not catch it.
	/// </summary>
	public static SaveProfile OpenProfile(string profileName)
	{
		SaveProfile profile = new SaveProfile(profileName);
		TouchDirectory();
        Dictionary<string, object> json = new Dictionary<string, object>();
		if(File.Exists(GetSaveFilePath(profileName)))
		{
			var stream = File.Open(GetSaveFilePath(profileName), FileMode.Open);
			var reader = new StreamReader(stream);

            if(stream.Length > 0)
            {
                var o = Json.Deserialize(reader.ReadToEnd());
                if (o != null && o is Dictionary<string, object>)
                {
                    json = (Dictionary<string, object>)o;
                }
            }
			

			reader.Close();
			stream.Close();


		}

        foreach (var key in json.Keys)
        {
            profile.UpdateEntry(key, (string)json[key]);
        }

		return profile;

	}

	public static void DeleteProfile(string profileName)
	{
		TouchDirectory();
		if(File.Exists(GetSaveFilePath(profileName)))
		{
			File.Delete(GetSaveFilePath(profileName));
		}

	}

	/// <summary>
	/// The folder itself is removed; TouchDirectory recreates it on the next save, open or delete.
	/// </summary>
	public static void DeleteAllProfiles()
	{
		if(Directory.Exists(saveDirectory))
		{
			Directory.Delete(saveDirectory, true);
		}
	}

	/// <summary>
	/// Every saveable is reset before any of them loads, and null registrations are skipped in both
	/// passes.
	/// </summary>
	private static void LoadProfile(SaveProfile profile)
    {
        _currentProfile = profile;
		int i = 0;
		foreach (var key in _saveables.Keys)
		{
			// For a third key named inventory this reads cl-lcl-2-inven. A key shorter than five
			// characters is used whole.
			errorCode = "cl-lcl-" + i.ToString () + "-" + key.Substring(0, Mathf.Min(5, key.Length));
			if(_saveables[key] != null)
				_saveables[key].ResetState();
			++i;
		}
		i = 0;
        foreach (var key in _saveables.Keys)
        {
			errorCode = "cl-load-" + i.ToString () + "-" + key.Substring(0, Mathf.Min(5, key.Length));
			if(_saveables[key] != null)
            	_saveables[key].LoadStateFromJSON(_currentProfile.GetEntry(key));
			++i;
		}


        // After loading, the level loader shows the menu rather than beginning a scene, with
        // autosave on.
        LevelLoader.main.beginSceneOnLoad = false;
        LevelLoader.main.showMenuOnLoad = true;
        LevelLoader.main.autosaveEnabled = true;
        LevelLoader.main.LoadFirstLevel ();
    }

    /// <summary>
    /// Unlike LoadProfile, this only resets the saveables; nothing is loaded and no level starts.
    /// </summary>
    private static void ClearCurrentProfile()
    {
        _currentProfile = null;
		int i = 0;
        foreach (var key in _saveables.Keys)
        {
			errorCode = "cl-" + i.ToString () + "-" + key.Substring(0, Mathf.Min(5, key.Length));
			if(_saveables[key] != null)
            	_saveables[key].ResetState();
			++i;
        }
    }

    public static void UnloadGame()
    {
        ClearCurrentProfile();

        LevelLoader.main.beginSceneOnLoad = false;
        LevelLoader.main.showMenuOnLoad = true;
        LevelLoader.main.autosaveEnabled = true;
        LevelLoader.main.StopCurrentLoad();
		// Time scale returns to 1 before SplashScreen loads directly through SceneManager, after
		// the current LevelLoader load is stopped.
		Time.timeScale = 1;
		SceneManager.LoadScene ("SplashScreen");
    }

	/// <summary>
	/// A name whose slot holds a live saveable keeps it, and the newcomer is ignored. A saveable
	/// accepted while a profile is loaded gets its entry at once, or "{}" if it has none.
	/// </summary>
	public static void RegisterSaveable(string name, ISaveable saveable)
	{
		if(!_saveables.ContainsKey(name) || _saveables[name] == null)
		{
			_saveables[name] = saveable;
			if(_currentProfile != null)
			{
				saveable.LoadStateFromJSON(_currentProfile.GetEntry(name));
			}
		}
	}
}
