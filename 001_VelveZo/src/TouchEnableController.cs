/*
 * Shows or hides the on-screen radio and pause buttons to match the current game state. Awake
 * subscribes UpdateUI to several static change events and to control-mode changes, then runs it
 * once so the buttons start in the right state. UpdateUI reads its state from the static main
 * instances of the player, level loader, fade card and control-mode manager.
 */
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

public class TouchEnableController : MonoBehaviour
{

    [SerializeField]
    private GameObject _canvas;

    [SerializeField]
    private GameObject _map;

    [SerializeField]
    private GameObject _radio;

    [SerializeField]
    private GameObject _joystick;

    [SerializeField]
    private GameObject _pause;

    [SerializeField]
    private GameObject _interection;


    private void Awake()
    {
        Interactable.InteractableChanged += UpdateUI;
        PlayerCharacter.ControllEnabeleChanged += UpdateUI;
        LevelLoader.LevelLoadingChanged += UpdateUI;
        ColorCard.ChangedFade += UpdateUI;
        ControlModeManager.onModeChanged += OnControlModeChanged;
        UpdateUI();
    }

    private void OnControlModeChanged(ControlMode mode)
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        // Buttons can only show when a player exists and the game is not paused, loading or
        // fading. If any of these fails, control falls through to the code below, which hides both
        // buttons.
        if (PlayerCharacter.main != null && !PlayerCharacter.main.isPause
                    && !LevelLoader.main.isLoading
                    && !ColorCard.main.isFade)
        {
            if (  ControlModeManager.main.controlMode == ControlMode.Touch || ControlModeManager.main.controlMode == ControlMode.KeyboardMouse)
            {
                if (_radio != null)
                {
                    // KeyboardMouse mode also reaches this branch, but the radio shows only in
                    // Touch mode, only while radio input is enabled and only while the map is
                    // closed.
                    _radio.SetActive(PlayerCharacter.main.radioInputEnabled && !PlayerCharacter.main.isMapShowed&& ControlModeManager.main.controlMode == ControlMode.Touch );
                }
                if (_pause != null)
                {
                    _pause.SetActive(!PlayerCharacter.main.isPause && !PlayerCharacter.main.isMapShowed);
                }
                // Returning here skips the code below, which would hide both buttons.
                return;
            }
        }
        if (_radio != null)
        {
            _radio.SetActive(false);
        }
        if (_pause != null)
        {
            _pause.SetActive(false);
        }
    }

    
}
