/*
 * Shows an animated input hint over a world object. Start spawns the hint Animator from a prefab,
 * inactive and fully transparent. TriggerTutorial picks the animation state for the platform and
 * control mode and turns it on. LateUpdate keeps the hint above its target and scaled to the
 * orthographic camera, and a control-mode change retargets and replays it. TriggerTutorial and
 * EndTutorial need Start to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using Oxenfree;

[System.Serializable]
public class TutorialEntry
{
	public string id = "";

	public string genericAnimation = "";

	public string keyboardAnimation = "";

	public string xboxAnimation = "";

	public string ps4Animation = "";

	public string psvitaAnimation = "";

	public string switchJoyconAnimation = "";

	public string switchProAnimation = "";

	public string mobileAnimation = "";

	public string ssicAnimation = "";
}
public class OverheadTutorial : MonoBehaviour
{
	public bool IsEnebleTutorial
	{
		get
		{
			if (_tutorialUI != null)
			{
				return _tutorialUI.GetBool("on");
			}
			return false;
		}
	}

	public List<TutorialEntry> tutorials = new List<TutorialEntry>();

	public Animator tutorialUIPrefab;

	private Animator _tutorialUI;

	/// <summary>
	/// _height is the offset in use and can be zeroed by a touch target; _tutorialHeight keeps the
	/// requested value for replays.
	/// </summary>
	private float _height = 0.25f;

	private float _tutorialHeight = 0.25f;

	public bool _screenPosition;

	public Transform _target;

	private string _currentTargetID = "";

	public string CurrentTutorialID = "";

	private void Start()
	{
		_target = base.transform;
		_tutorialUI = Object.Instantiate(tutorialUIPrefab);
		_tutorialUI.gameObject.SetActive(false);
		_tutorialUI.GetComponent<CanvasGroup>().alpha = 0f;
	}

	private void OnEnable()
	{
		ControlModeManager.onModeChanged += OnControlModeChanged;
	}

	private void OnDisable()
	{
		ControlModeManager.onModeChanged -= OnControlModeChanged;
	}

	private void LateUpdate()
	{
		if (Camera.main != null)
		{
			if (!_screenPosition)
			{
				// The offset scales with zoom: a height of 0.25 and an orthographic size of 5 put
				// the hint 1.25 units above the target, and 10 units back on z.
				_tutorialUI.transform.position = _target.position + Vector3.up * _height * Camera.main.orthographicSize - Vector3.forward * 10f;
			}
			else
			{
				// Here the target position is read as screen pixels; the downward offset uses the
				// previous frame's scale.
				_tutorialUI.transform.position = Camera.main.ScreenToWorldPoint(_target.position) + Vector3.down * 400f * _tutorialUI.transform.localScale.y;
			}
			_tutorialUI.transform.localScale = Vector3.one * Camera.main.orthographicSize * 0.001f;
		}
	}

	public void TriggerTutorial(string tutorialID, float height = 0.25f, string targetID = "")
	{
		string stateName = tutorialID;
		_currentTargetID = targetID;
		if (!_tutorialUI.gameObject.activeSelf)
		{
			_tutorialUI.gameObject.SetActive(true);
		}
		foreach (TutorialEntry tutorial in tutorials)
		{
			// If no entry matches, stateName stays the raw tutorialID and is used as the state
			// name.
			if (tutorial.id == tutorialID)
			{
				if (Application.platform == RuntimePlatform.PS4)
				{
					stateName = tutorial.ps4Animation;
				}
				else if (Application.platform == RuntimePlatform.XboxOne)
				{
					stateName = tutorial.xboxAnimation;
				}
				else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
				{
					if (ControlModeManager.main.controlMode == ControlMode.Touch)
					{
						stateName = tutorial.mobileAnimation;
					}
					else
					{
						stateName = tutorial.genericAnimation;
					}
				}
				else if (ControlModeManager.main.controlMode == ControlMode.KeyboardMouse)
				{
					stateName = tutorial.keyboardAnimation;
				}
				else
				{
					stateName = tutorial.xboxAnimation;
				}
				break;
			}
		}
		CurrentTutorialID = tutorialID;
		_height = height;
		_tutorialHeight = height;
		_tutorialUI.CrossFade(stateName, 0f);
		_tutorialUI.SetBool("on", value: true);
		// Cleared before retargeting, so only a touch target can switch on screen positioning.
		_screenPosition = false;
		UpdateTargetTransform();
	}

	public void EndTutorial()
	{
		_tutorialUI.SetBool("on", value: false);
	}

	public void OnControlModeChanged(ControlMode newMode)
	{
		if (_tutorialUI != null)
		{
			UpdateTargetTransform();
			if (_tutorialUI.GetBool("on"))
			{
				TriggerTutorial(CurrentTutorialID, _tutorialHeight, _currentTargetID);
			}
		}
	}

	private void UpdateTargetTransform()
	{
		// Only touch mode with a target id uses a registered TutorialTarget; an unknown id falls
		// back to this object.
		if (string.IsNullOrEmpty(_currentTargetID) || ControlModeManager.main.controlMode != ControlMode.Touch)
		{
			_target = base.transform;
		}
		else if (TutorialTarget.Targets.TryGetValue(_currentTargetID, out var tutorialTarget))
		{
			_target = tutorialTarget.Object;
			_screenPosition = tutorialTarget.IsScreenObject;
			if (tutorialTarget.BlockHightShift)
			{
				_height = 0f;
			}
		}
		else
		{
			_target = base.transform;
		}
	}
}
