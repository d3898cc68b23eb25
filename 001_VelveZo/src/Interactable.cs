/*
 * Runs a per-frame proximity state machine between this object and the player character, moving
 * through Far, Nearby, Close and NearbyDisabled. Each state is mirrored onto a ButtonPrompt that
 * Start instantiates. Static fields hold the single Close interactable and the last examined one,
 * shared by all instances, and InteractableChanged is raised when either changes. OnExamined fires
 * the inherited trigger only after Update has marked this instance ready as the Close one. Script
 * channels from ScriptChannelSystem can hold an instance in NearbyDisabled while a channel is busy
 * or blocked.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Oxenfree;

public class Interactable : Trigger
{
	public static Action InteractableChanged;

	public float closeRange = 2;
	public float farRange = 6;
	public bool startEnabled = true;
	public ButtonPrompt buttonPromptPrefab;
	public string label = "???";
	public Transform buttonIconLocator;
	public bool useZForDistance = true;

	public event Action<bool> EnabledChanged;
	public bool IsEnabled
	{
		get { return _isEnabled; }
		private set
		{
			// EnabledChanged is raised only on an actual change of value.
			if (value == _isEnabled)
				return;
			_isEnabled = value;
			if (EnabledChanged != null)
				EnabledChanged(_isEnabled);
		}
	}

	public override Color handleColor
	{
		get { return new Color(0.25f, 0.25f, 0.8f, 0.3f); }
	}

	private float _farRange
	{
		// In Touch mode the far range grows by 5 when it exceeds the close range. For example,
		// farRange 6 and closeRange 2 give 11, which is compared squared as 121.
		get { return (ControlModeManager.main.controlMode == ControlMode.Touch && farRange > closeRange) ? farRange + 5 : farRange; }
	}

	bool _isEnabled = true;

	private ScriptChannel _scriptChannel;
	PlayerCharacter _currentPlayer;
	ButtonPrompt _buttonPrompt;

	InteractableRange _currentRange = InteractableRange.Far;

	/// <summary>
	/// Set on the first Update after this instance holds the shared close slot, and required by
	/// OnExamined; every other range clears it.
	/// </summary>
	bool _isReadyForInteraction = false;

	/// <summary>
	/// Per-instance marks that this instance put itself into the static active or close slot.
	/// </summary>
	bool hasActive;
	bool hasClose;

	public bool isTargetBusy
	{
		get { return (triggerable != null) && triggerable.isBusy;  }
	}

	static Interactable _currentActive = null;
	static Interactable _currentClose = null;

	public static Interactable currentClose { get { return _currentClose; } }
	public static Interactable currentActive { get { return _currentActive; } }

	/// <summary>
	/// Shared by all instances and set back to true on every scene load.
	/// </summary>
	static bool _globallyActive = true;

	void OnSceneWasLoaded(Scene scene, LoadSceneMode mode)
	{
		_globallyActive = true;
	}

	void Awake()
	{
		SceneManager.sceneLoaded += OnSceneWasLoaded;

		// Picks the channel that gates interaction. If this interactable is on the secondary list,
		// the script is moved to the secondary channel and that channel is tracked. Otherwise the
		// script's own channel is tracked when the ruleset says the two should match, and if
		// neither applies no channel is tracked.
		if (triggerable != null && triggerable is Script)
		{
			Script script = (Script)triggerable;
			if (script != null)
			{
				if (ScriptChannelSystem.main.IsInteractableInSecondaryChannelList(this))
				{
					script.channel = ScriptChannelSystem.main.secondaryChannel;
					_scriptChannel = ScriptChannelSystem.main.secondaryChannel;
				}
				else if (script.channel != null && ScriptChannelSystem.main.ShouldScriptAndInteractableChannelMatch(script))
				{
					_scriptChannel = script.channel;
				}

				// Looked up by this GameObject's name in the ruleset's list.
				_becomeInactiveWhenSecondChannelIsOccupied = ScriptChannelSystem.main.ruleset._disableWhenSecondChannelBusy.Contains(name);
			}
		}
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneWasLoaded;
		Dialog.onLanguageChanged -= UpdateLocalization;
	}

	void Start()
	{
		// Each instance spawns its own prompt, aimed at the icon locator or, without one, at this
		// transform.
		_buttonPrompt = Instantiate(buttonPromptPrefab);
		if (buttonIconLocator != null)
			_buttonPrompt.SetTargetObject(buttonIconLocator);
		else
			_buttonPrompt.SetTargetObject(transform);

		var interactablesTable = LocalizationReference.GetMain("Interactables");
		string interactablesString = interactablesTable.Translate(label, Dialog.textLanguage);

		// Chinese and Japanese labels get 0.65 line spacing, and all other languages get 0.5.
		if (Dialog.textLanguage == SystemLanguage.ChineseSimplified ||
			Dialog.textLanguage == SystemLanguage.ChineseTraditional ||
			Dialog.textLanguage == SystemLanguage.Japanese )
		{
			_buttonPrompt.labelObj.lineSpacing = 0.65f;
		}
		else
		{
			_buttonPrompt.labelObj.lineSpacing = 0.5f;
		}

		Subtitle.SetFixedLanguageText(_buttonPrompt.labelObj, interactablesString);

		if (_buttonPrompt.labelObj.lineSpacing < 0)
			_buttonPrompt.labelObj.resizeTextForBestFit = false;
		else
			_buttonPrompt.labelObj.resizeTextForBestFit = true;

		_buttonPrompt.Deactivate();

		if(!startEnabled)
		{
			IsEnabled = false;
		}

		// Later language changes retranslate the label; OnDestroy unsubscribes.
		Dialog.onLanguageChanged += UpdateLocalization;
	}

	void UpdateLocalization()
	{
		var interactablesTable = LocalizationReference.GetMain("Interactables");
		string interactablesString = interactablesTable.Translate(label, Dialog.textLanguage);
		if (_buttonPrompt != null)
			Subtitle.SetFixedLanguageText(_buttonPrompt.labelObj, interactablesString);
	}

	void OnDisable()
	{
		// Disabling drops to Far, which releases the shared close slot if this instance holds it.
		OnFar();
	}

	void Update () 
	{
		bool currentInteractableBusy = false;
		// Only the instance marked active polls its target. While the target is busy this instance
		// is held at Far, and once the target is idle or gone the active slot is cleared.
		// InteractableChanged is raised on every frame this check runs.
		if (hasActive)
		{
			if (_currentActive == null || !_currentActive.isTargetBusy)
			{
				_currentActive = null;
				hasActive = false;
			}
			else
			{
				currentInteractableBusy = true;
			}

			if (InteractableChanged != null)
				InteractableChanged();
		}

		if (hasClose && _currentClose == this)
		{
			_isReadyForInteraction = true;
		}

		if (_currentPlayer != null)
		{
			// While use is off or the trigger is disabled, the range is left as it was.
			if (_isEnabled && !isCurrentlyDisabled)
			{
				Vector3 a = this.transform.position;
				Vector3 b = _currentPlayer.transform.position;

				Vector3 d = b - a;
				// Distances stay squared and are compared with squared ranges.
				float distance = (useZForDistance) ? d.sqrMagnitude : d.xy3().sqrMagnitude;

				if (currentInteractableBusy)
				{
					if (_currentRange != InteractableRange.Far)
					{
						OnFar();
					}
				}
				else
				{
					switch (_currentRange)
					{
						case InteractableRange.Far:
							if (_globallyActive && distance < _farRange * _farRange)
							{
								OnNearby();
								// Update runs again at once after each move to Nearby, so a Far
								// interactable can reach Close within one frame.
								Update();
							}
							break;
						case InteractableRange.Nearby:
							// The closer interactable takes the close slot. If the current holder
							// is 3 units from the player and this one is 1.5, then 9 > 2.25 and
							// this one takes over.
							if (_globallyActive && distance < closeRange * closeRange && IsFacing() &&
								(!hasClose || _currentClose == null || (_currentClose.transform.position - b).sqrMagnitude > d.sqrMagnitude))
							{
								OnClose();
							}
							else if (distance > _farRange * _farRange || !_globallyActive)
							{
								OnFar();
							}
							else
							{
								if (IsInteractionDisabled())
								{
									OnNearbyDisabled();
								}
							}
							break;
						case InteractableRange.Close:
							// Losing the shared slot to another interactable also drops this one
							// back to Nearby.
							if (_currentClose != this || distance > closeRange * closeRange || !IsFacing() || !_globallyActive)
							{
								OnNearby();
								Update();
							}
							else
							{
								if (IsInteractionDisabled())
								{
									OnNearbyDisabled();
								}
							}
							break;
						case InteractableRange.NearbyDisabled:
							if (distance > _farRange * _farRange || !_globallyActive)
							{
								OnFar();
							}
							else if (!IsInteractionDisabled())
							{
								OnNearby();
								Update();
							}
							break;
						default:
							break;
					}
				}
			}
		}
		else
			_currentPlayer = PlayerCharacter.main;
	}

	public static void EnableGlobalUse(bool enable)
	{
		_globallyActive = enable;
	}

	/// <summary>
	/// Turning use off also drops to Far, resetting the prompt and the close slot.
	/// </summary>
	public void EnableUse(bool enable)
	{
		IsEnabled = enable;
		if (!_isEnabled)
		{
			OnFar();
		}
	}

	public bool IsFacing()
	{
		return true;
	}

	public void SetClose() {
		OnClose();
	}

	bool _becomeInactiveWhenSecondChannelIsOccupied = false;

	public void OnExamined()
	{
		// Fires only when this instance is ready, use is globally on and the component is enabled.
		// It then becomes the active interactable and stays Far until its target stops being busy.
		if (_isReadyForInteraction && _globallyActive && enabled)
		{
			TriggerUsed(TriggerState.Entered);

			_currentActive = this;
			hasActive = true;

			OnFar();

			if (onExamined != null)
				onExamined();

			if (InteractableChanged != null)
				InteractableChanged();
		}
	}

	public static MessageDelegate onExamined = null;

	void OnFar()
	{
		if (_buttonPrompt != null)
			_buttonPrompt.OnFar();

		_currentRange = InteractableRange.Far;
		_isReadyForInteraction = false;

		// Every leaving path releases the shared close slot only if this instance holds it, then
		// announces the change.
		if (_currentClose == this)
		{
			_currentClose = null;
			hasClose = false;

			if (InteractableChanged != null)
				InteractableChanged();
		}
	}

	void OnNearby()
	{
		if (IsInteractionDisabled())
		{
			OnNearbyDisabled();
			return;
		}

		_buttonPrompt.OnNearby();

		_currentRange = InteractableRange.Nearby;
		_isReadyForInteraction = false;

		if (_currentClose == this)
		{
			_currentClose = null;
			hasClose = false;

			if (InteractableChanged != null)
				InteractableChanged();
		}
	}

	void OnNearbyDisabled()
	{
		_buttonPrompt.OnNearbyDisabled();

        _currentRange = InteractableRange.NearbyDisabled;
		_isReadyForInteraction = false;

		if (_currentClose == this)
		{
			_currentClose = null;
			hasClose = false;

			if (InteractableChanged != null)
				InteractableChanged();
		}
	}

	void OnClose()
	{
		// Both OnNearby and OnClose divert to NearbyDisabled while interaction is disabled.
		if (IsInteractionDisabled())
		{
			OnNearbyDisabled();
			return;
		}

		_buttonPrompt.OnClose();

		_currentRange = InteractableRange.Close;
		_currentClose = this;

		hasClose = true;

		if (InteractableChanged != null)
			InteractableChanged();
	}

	public bool IsInteractionDisabled()
	{
		// The checks run in order. The second-channel rule disables first. With no tracked
		// channel, or with interruptions allowed on it, interaction stays enabled. Otherwise a
		// busy channel, a blocking active channel or a blocking talk selection disables it.
		if (_becomeInactiveWhenSecondChannelIsOccupied && ScriptChannelSystem.main.IsSecondChannelOccupied())
		{
			return true;
		}

		if (_scriptChannel == null)
		{
			return false;
		}

		if (ScriptChannelSystem.main.AllowInterruptions(_scriptChannel))
		{
			return false;
		}

		if (ScriptChannelSystem.main.IsChannelBusy(_scriptChannel) ||
			ScriptChannelSystem.main.IsActiveChannelBlockingSecondary() ||
			ScriptChannelSystem.main.IsTalkSelectionBlockingSecondary())
		{
			return true;
		}

		return false;
	}

	public enum InteractableRange
	{
		Far,
		Nearby,
		Close,
		NearbyDisabled
	}
}
