using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the map's goal, writings, character places and blockades in statics, so they outlive the
/// map prefab that each player re-creates, and shows them on the Map beside it whenever it is shown.
/// </summary>
[RequireComponent(typeof(Map))]
public class MapInitializer : MonoBehaviour
{
	[System.Serializable]
	public class CharacterIcon
	{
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
	public MapLocator blockadePrefab;
	public List<WritingLine> writingLines = new List<WritingLine>();

	static string _goal = "";
	static List<string> _writings = new List<string>();
	static List<string> _scratched = new List<string>();
	static Dictionary<string, string> _characterLocations = new Dictionary<string, string>();
	static List<string> _blockades = new List<string>();

	string _highlighted = "";

	void OnEnable()
	{
		Map map = GetComponent<Map>();
		map.HighlightLocation(_highlighted, false);
		map.HighlightLocation(_highlighted = _goal, true);

		// Characters without an icon are left off the map.
		map.ClearCharacterLocations();
		foreach (var location in _characterLocations)
		{
			CharacterIcon icon = characterIcons.Find(i => i.characterID == location.Key);
			if (icon != null)
				map.SetCharacterLocation(location.Value, icon.sprite);
		}

		map.ClearLocators();
		foreach (string scene in _blockades)
			map.SetLocator(blockadePrefab, scene);

		// A label is switched off first, so it translates its new key when switched on.
		for (int i = 0; i < writingLines.Count; i++)
		{
			bool used = i < _writings.Count;
			writingLines[i].label.gameObject.SetActive(false);
			writingLines[i].label.localizationID = used ? _writings[i] : "";
			writingLines[i].label.gameObject.SetActive(used);
			writingLines[i].scratch.SetActive(used && _scratched.Contains(_writings[i]));
		}
	}

	public static void SetCurrentGoal(string scene)
	{
		_goal = scene;
	}

	public static void ClearCurrentGoal()
	{
		_goal = "";
	}

	public static void EnableWriting(string textKey)
	{
		if (!_writings.Contains(textKey))
			_writings.Add(textKey);
	}

	public static void ClearLatestWriting()
	{
		if (_writings.Count > 0)
			_scratched.Add(_writings[_writings.Count - 1]);
	}

	public static void SetCharacterLocation(string characterID, string scene)
	{
		_characterLocations[characterID] = scene;
	}

	public static void RemoveCharacterLocation(string characterID)
	{
		_characterLocations.Remove(characterID);
	}

	public static void AddBlockade(string scene)
	{
		if (!_blockades.Contains(scene))
			_blockades.Add(scene);
	}

	public static void RemoveBlockade(string scene)
	{
		_blockades.Remove(scene);
	}
}
