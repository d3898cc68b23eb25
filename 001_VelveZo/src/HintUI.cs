using UnityEngine;
using Oxenfree;

public class HintUI : MonoBehaviour
{
	public GameObject hintPanel;

	private void Awake()
	{
		ControlModeManager.onModeChanged += OnControlModeChanged;
		// The current mode is applied, then the panel is hidden anyway, so it starts hidden until
		// the next mode change.
		OnControlModeChanged(ControlModeManager.main.controlMode);
		hintPanel.SetActive(false);
	}

	private void OnDestroy()
	{
		// Unsubscribes from the static event so it stops calling this destroyed object.
		ControlModeManager.onModeChanged -= OnControlModeChanged;
	}

	private void OnControlModeChanged(ControlMode mode)
	{
		if (!(hintPanel == null))
		{
			hintPanel.SetActive(mode == ControlMode.Controller);
		}
	}
}
