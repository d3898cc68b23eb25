/*
 * Shows the hint panel only while the control mode is Controller, and updates it whenever the mode
 * manager reports a change.
 */
using UnityEngine;
using Oxenfree;

public class HintUI : MonoBehaviour
{
	public GameObject hintPanel;

	private void Awake()
	{
		// OnDestroy removes this handler, so the static event keeps no reference to a destroyed
		// component.
		ControlModeManager.onModeChanged += OnControlModeChanged;
		hintPanel.SetActive(false);
		// Applies the mode already in effect, so the panel is right before any change is reported.
		OnControlModeChanged(ControlModeManager.main.controlMode);
	}

	private void OnDestroy()
	{
		ControlModeManager.onModeChanged -= OnControlModeChanged;
	}

	private void OnControlModeChanged(ControlMode mode)
	{
		if (hintPanel != null)
		{
			hintPanel.SetActive(mode == ControlMode.Controller);
		}
	}
}
