/*
 * Indexes child MapLocation objects by scene name and sets up map input. It lets callers place
 * character locators on locations, highlight them, and spawn or clear locator markers. Update
 * opens or closes the map through PlayerCharacter.main when the toggle action is pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using InControl;

public class Map : MonoBehaviour
{
	private PlayerActions mapActions;
	public bool isPauseMap = false;
	public UnityEvent OnHide;
	Dictionary<string, MapLocation> _locations = new Dictionary<string, MapLocation>();
	List<MapLocator> _locators = new List<MapLocator>();
	Animator _animator;

	void Awake()
	{
		foreach(var v in this.gameObject.GetComponentsInChildren<MapLocation>())
		{
			// When two locations share a scene name the first one found is kept; the others are
			// still cleared by ClearCharacterLocations, which searches the children again.
			if (!_locations.ContainsKey(v.sceneName))
			{
				_locations.Add(v.sceneName, v);
			}
		}

		MasterVolumeManager.main.ProcessSFXAudioSource(GetComponent<AudioSource>());
		// The map's sounds keep playing while the AudioListener is paused.
		GetComponent<AudioSource>().ignoreListenerPause = true;

		mapActions = new PlayerActions();

		// Only a non-pause map gets toggle bindings, so a pause map's Update never toggles it; the
		// mouse tune bindings apply to both kinds.
		if(!isPauseMap)
		{
			mapActions.toggleMap.AddDefaultBinding(InputControlType.LeftBumper);
			mapActions.toggleMap.AddDefaultBinding(InputControlType.LeftTrigger);
			mapActions.toggleMap.AddDefaultBinding(InputControlType.Action2);
			mapActions.toggleMap.AddDefaultBinding(Key.LeftControl);
			mapActions.toggleMap.AddDefaultBinding(Key.Escape);
			
			mapActions.toggleMap.AddDefaultBinding(new TouchInputCnSource(TouchInputControlType.ToggleMap.ToString()));
			mapActions.toggleMap.AddDefaultBinding(new TouchInputCnSource(TouchInputControlType.Pause.ToString()));
		}
		mapActions.tuneLeft.AddDefaultBinding(Mouse.NegativeX);
		mapActions.tuneRight.AddDefaultBinding(Mouse.PositiveX);
		mapActions.tuneUp.AddDefaultBinding(Mouse.PositiveY);
		mapActions.tuneDown.AddDefaultBinding(Mouse.NegativeY);

		_animator = GetComponent<Animator>();
	}

	void Update()
	{
		if(mapActions.toggleMap.WasPressed && PlayerCharacter.main != null)
		{
			PlayerCharacter.main.ToggleMap();

		}
	}

	/// <summary>
	/// Unknown scene names only log a warning, while HighlightLocation and SetLocator ignore them
	/// silently.
	/// </summary>
	public void SetCharacterLocation(string sceneName, Sprite sprite)
	{
		if(_locations.ContainsKey(sceneName))
		{
			_locations[sceneName].SetCharacterLocator(sprite);
		}
		else
		{
			Debug.LogWarning("Could not find location '" + sceneName + "' ");
		}
	}

	public void ClearCharacterLocations()
	{
		foreach(var v in this.gameObject.GetComponentsInChildren<MapLocation>())
		{
			v.ClearCharacterLocators();
		}
	}

	public void HighlightLocation(string sceneName, bool on)
	{
		if(_locations.ContainsKey(sceneName))
		{
			_locations[sceneName].Highlight(on);
		}
	}

	public void SetLocator(MapLocator locatorPrefab, string sceneName)
	{
		if(_locations.ContainsKey(sceneName))
		{
			var locator = (MapLocator)MainCanvas.main.InstantiateUI(locatorPrefab, _locations[sceneName].transform.position, _locations[sceneName].transform.rotation);
			locator.transform.SetParent(this.transform, true);
			// Set again after reparenting so the marker lands exactly on the location's position.
			locator.GetComponent<RectTransform>().position = _locations[sceneName].transform.position;
			// Tracked so ClearLocators can destroy every spawned marker and empty the list.
			_locators.Add(locator);
		}
	}

	public void ClearLocators()
	{
		foreach(var v in _locators)
		{
			Destroy(v.gameObject);
		}
		_locators.Clear();
	}
}
