using UnityEngine;
using UnityEngine.EventSystems;
using InControl;
using Oxenfree;

public class UIGroup : MonoBehaviour
{
    public float enableTime = 0.25f;
    public float disableTime = 0.25f;

	// Only desipnated the default button to use for this UIGroup.
    public GameObject defaultButton;

	// Button to select in case default button is null
	public GameObject backupDefault;

	GameObject _lastSelected;
	CanvasGroup _cGroup;
	
	void Awake()
	{
		_cGroup = GetComponent<CanvasGroup> ();
	}

    public void Enable(bool on)
    {
        if (on)
        {
            // Immediately hide the group so it can't be clicked. It will become visible on SetDefaultItem()
            GetComponent<CanvasGroup>().alpha = 0;

            // Display for first frame so any OnAwake() inits can happen
            gameObject.SetActive(true);
        }
        else
        {
            // Deactivate only after disableTime so the fade-out can play first.
            this.InvokeUnscaled("DisableObject", disableTime);
        }

        // Awake has not run if this object was never active, so the group may still need fetching
        // here.
        if (_cGroup == null)
        {
			_cGroup = GetComponent<CanvasGroup>();
		}

        StartCoroutine(_cGroup.FadeUnscaled(on ? 1 : 0, on ? enableTime : disableTime));

        if (on)
        {
            // Wait until the fade-in has finished, since Update does nothing while alpha is below
            // 1 and the group should be fully visible before a default is chosen.
            this.InvokeUnscaled("SetDefaultItem", enableTime);
        }
    }

	void Update()
	{
		// Current null when looking at the game in editor
        if (EventSystem.current == null)
        {
            return;
        }
        
        // If no default defined, just quit out
        if (defaultButton == null)
		{
			return;
		}
		
		// No need to move if you're invisible
		if (_cGroup != null && _cGroup.alpha < 1)
		{
			return;
		}
        
		// Using InControl since it will continue to grab and pass controller input after this script has made non-interactable.

		// Null if nothing is selected, or it's invisible or not showing in this group (like when a save slot is deleted)
		if (EventSystem.current.currentSelectedGameObject == null
			|| !EventSystem.current.currentSelectedGameObject.activeInHierarchy)
        {
            // Act only when the player actually navigates with the d-pad or stick.
            if (InputManager.ActiveDevice != null && (InputManager.ActiveDevice.DPad.IsPressed || InputManager.ActiveDevice.LeftStick.HasChanged))
            {
				// last selected can be null when disabling in base class UIMenu using Enable()
                GameObject setSelected = _lastSelected != null && _lastSelected.activeInHierarchy ? _lastSelected : defaultButton;
				// Fall back from last selected, to default, to backupDefault. If backupDefault is
				// null, the selection is cleared.
				if (setSelected == null || !setSelected.activeInHierarchy)
				{
					setSelected = backupDefault;
				}
				// Only controller mode takes selection automatically, so mouse and touch users are
				// left without a highlighted button.
				if (ControlModeManager.main.controlMode == ControlMode.Controller)
				{
					EventSystem.current.SetSelectedGameObject(setSelected);
					Debug.Log("UIGroup selecting " + setSelected + " since nothing was selected", gameObject);
				}
            }
        }
        else
        {
			// Set the last current selected for control testing only
            if (EventSystem.current.currentSelectedGameObject != null
			     && EventSystem.current.currentSelectedGameObject.GetComponentInParent<UIGroup>() == this
			    // trying to fix the first click. Unity sets it to null and changes focus
			    && EventSystem.current.currentSelectedGameObject.activeInHierarchy)
            {
                // Remember only selections that belong to this group.
                _lastSelected = EventSystem.current.currentSelectedGameObject;
            }
        }
    }
    
    public void SetItemEnabled(string item)
    {
        SendMessage("EnableItem", item);
    }

    public void SetDefaultItem()
    {
		// If the selected object isn't inside this group or isn't visible, make default selected
		if (EventSystem.current.currentSelectedGameObject == null
			|| !EventSystem.current.currentSelectedGameObject.activeInHierarchy
			|| EventSystem.current.currentSelectedGameObject.GetComponentInParent<UIGroup>() != this)
		{
	        // With no defaultButton, even backupDefault is never selected.
	        if (defaultButton != null)
	        {
	            // Keep this programmatic selection silent, then clear the flag so later selections
	            // play sound again.
	            ButtonAudio.dontPlayNextSelect = true;
				// Only select the default if the "default" button is actually active
				if(ControlModeManager.main.controlMode != ControlMode.Touch)
				{
					if (defaultButton.activeInHierarchy)
					{
						EventSystem.current.SetSelectedGameObject(defaultButton);
					}
					else
					{
						EventSystem.current.SetSelectedGameObject(backupDefault);
					}
				}
				ButtonAudio.dontPlayNextSelect = false;
			}
        }
    }

    void DisableObject()
    {
        gameObject.SetActive(false);
    }
}
