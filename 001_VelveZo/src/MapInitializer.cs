using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the map's state (goal, handwriting, where the characters are, blockades) in statics that
/// outlive the map prefab, which each player re-creates, and saves it under the key
/// "MapInitializer". Placed beside a Map, it applies that state to the Map's locations whenever it
/// has changed since it last did.
/// </summary>
[RequireComponent(typeof(Map))]
public class MapInitializer : MonoBehaviour
{
	[System.Serializable]
	public class CharacterIcon
	{
		[CharacterReference]
		public string characterID = "";
		public Sprite sprite;
	}

	[System.Serializable]
	public class WritingLine
	{
		public LocalizedLabel label;
		public GameObject scratch;
	}

	public List<CharacterIcon> characterIcons = new List<CharacterIcon>();
	public MapLocator blockadeLocatorPrefab;

	/// <summary>
	/// Filled in writing order; with more writings than lines, only the latest ones are shown.
	/// </summary>
	public List<WritingLine> writingLines = new List<WritingLine>();

	static string _currentGoal = "";
	static List<string> _writings = new List<string>();
	static List<string> _scratchedWritings = new List<string>();
	static Dictionary<string, string> _characterLocations = new Dictionary<string, string>();
	static List<string> _blockades = new List<string>();

	/// <summary>
	/// Raised on every change, so each map knows whether it is out of date.
	/// </summary>
	static int _stateVersion = 0;

	static MapState _saveable = null;
	static MapInitializer()
	{
		_saveable = new MapState();

		SaveUtility.RegisterSaveable("MapInitializer", _saveable);
	}

	Map _map;
	int _appliedVersion = -1;
	string _highlightedGoal = "";

	void Awake()
	{
		_map = GetComponent<Map>();
	}

	/// <summary>
	/// Applied late in the frame, once the Map has indexed its locations; this runs while the game
	/// is paused for the map too.
	/// </summary>
	void LateUpdate()
	{
		if (_appliedVersion != _stateVersion)
		{
			Apply();
			_appliedVersion = _stateVersion;
		}
	}

	void Apply()
	{
		if (!string.IsNullOrEmpty(_highlightedGoal))
		{
			_map.HighlightLocation(_highlightedGoal, false);
		}
		_highlightedGoal = _currentGoal;
		if (!string.IsNullOrEmpty(_currentGoal))
		{
			_map.HighlightLocation(_currentGoal, true);
		}

		// Characters without an icon are left off the map.
		_map.ClearCharacterLocations();
		foreach (var location in _characterLocations)
		{
			CharacterIcon icon = characterIcons.Find(i => i.characterID == location.Key);
			if (icon != null && icon.sprite != null)
			{
				_map.SetCharacterLocation(location.Value, icon.sprite);
			}
		}

		_map.ClearLocators();
		if (blockadeLocatorPrefab != null)
		{
			foreach (string scene in _blockades)
			{
				_map.SetLocator(blockadeLocatorPrefab, scene);
			}
		}

		int first = Mathf.Max(0, _writings.Count - writingLines.Count);
		for (int i = 0; i < writingLines.Count; i++)
		{
			WritingLine line = writingLines[i];
			int index = first + i;
			bool used = index < _writings.Count;
			if (line.label != null)
			{
				// Switched off first, so an already shown label translates its new key on enable.
				line.label.gameObject.SetActive(false);
				if (used)
				{
					line.label.localizationID = _writings[index];
					line.label.gameObject.SetActive(true);
				}
			}
			if (line.scratch != null)
			{
				line.scratch.SetActive(used && _scratchedWritings.Contains(_writings[index]));
			}
		}
	}

	static void Changed()
	{
		_stateVersion++;
	}

	public static void SetCurrentGoal(string scene)
	{
		_currentGoal = scene ?? "";
		Changed();
	}

	public static void ClearCurrentGoal()
	{
		_currentGoal = "";
		Changed();
	}

	/// <summary>
	/// A writing already on the map is left where it is; one that was scratched out is written
	/// again as the latest.
	/// </summary>
	public static void EnableWriting(string textKey)
	{
		if (_scratchedWritings.Contains(textKey))
		{
			_scratchedWritings.Remove(textKey);
			_writings.Remove(textKey);
		}
		if (!_writings.Contains(textKey))
		{
			_writings.Add(textKey);
		}
		Changed();
	}

	/// <summary>
	/// Scratches out the most recent writing that is not scratched out yet.
	/// </summary>
	public static void ClearLatestWriting()
	{
		for (int i = _writings.Count - 1; i >= 0; i--)
		{
			if (!_scratchedWritings.Contains(_writings[i]))
			{
				_scratchedWritings.Add(_writings[i]);
				break;
			}
		}
		Changed();
	}

	/// <summary>
	/// A character is at one place at a time; an empty id, as for an actor with no entry, is
	/// ignored.
	/// </summary>
	public static void SetCharacterLocation(string characterID, string scene)
	{
		if (string.IsNullOrEmpty(characterID))
			return;

		_characterLocations[characterID] = scene;
		Changed();
	}

	public static void RemoveCharacterLocation(string characterID)
	{
		if (string.IsNullOrEmpty(characterID))
			return;

		_characterLocations.Remove(characterID);
		Changed();
	}

	public static void AddBlockade(string scene)
	{
		if (!_blockades.Contains(scene))
		{
			_blockades.Add(scene);
		}
		Changed();
	}

	public static void RemoveBlockade(string scene)
	{
		_blockades.Remove(scene);
		Changed();
	}

	class MapState : ISaveable
	{
		public string SaveStateToJSON()
		{
			DataHelper savableData = new DataHelper();

			DataHelper locations = new DataHelper();
			foreach (var location in _characterLocations)
			{
				locations.SetValue<string>(location.Key, location.Value);
			}

			savableData.SetValue<string>("goal", _currentGoal);
			savableData.SetList<string>("writings", _writings);
			savableData.SetList<string>("scratchedWritings", _scratchedWritings);
			savableData.SetSubData("characterLocations", locations);
			savableData.SetList<string>("blockades", _blockades);

			return savableData.ToJSON();
		}

		public void LoadStateFromJSON(string json)
		{
			DataHelper savableData = new DataHelper(json);

			_currentGoal = savableData.GetValue<string>("goal", "");
			_writings = savableData.GetList<string>("writings");
			_scratchedWritings = savableData.GetList<string>("scratchedWritings");
			_blockades = savableData.GetList<string>("blockades");

			_characterLocations.Clear();
			DataHelper locations = new DataHelper(savableData.GetSubData("characterLocations"));
			foreach (var location in locations.data)
			{
				if (location.Value is string)
				{
					_characterLocations[location.Key] = (string)location.Value;
				}
			}
			Changed();
		}

		public void ResetState()
		{
			_currentGoal = "";
			_writings.Clear();
			_scratchedWritings.Clear();
			_characterLocations.Clear();
			_blockades.Clear();
			Changed();
		}
	}
}
