/*
 * Tracks whether the player is using a controller, mouse and keyboard, or touch, and switches one
 * shared mode as soon as a frame shows input from a different kind of device. Update polls three
 * private checks in a fixed priority and calls the matching Set method only when the mode differs,
 * so listeners hear one event per switch rather than one every frame. Each Set method stores the
 * mode, clears the UI selection and then raises the static onModeChanged event. The mouse/keyboard
 * and touch setters also change cursor visibility and stop controller vibration. Start puts the
 * first instance into mouse/keyboard mode and destroys any later copy.
 */
namespace Oxenfree
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using InControl;

    public class ControlModeManager : SingletonBehaviour
    {
        //Singleton
        private static ControlModeManager _main;
        
        private ControlMode _controlMode;
        /// <summary>
        /// Found or created through getMain on first access; Init does the same ahead of time, so
        /// the instance exists before any caller reads main.
        /// </summary>
        public static ControlModeManager main
        {
            get
            {
                if (_main == null)
                {
                    getMain<ControlModeManager>(ref _main, true, true, true);
                }
                return _main;
            }
        }

        public delegate void ControlModeDelegate(ControlMode newMode);
        /// <summary>
        /// Static, so subscribers need no instance; it is raised after _controlMode is updated, so
        /// handlers that read controlMode see the new value.
        /// </summary>
        public static event ControlModeDelegate onModeChanged;

        public ControlMode controlMode
        {
            get
            {
                return _controlMode;
            }
        }

        public static void Init()
        {
            if (_main == null)
            {
                getMain<ControlModeManager>(ref _main, true, true, true);
            }
        }
        
        // Use this for initialization
        void Start()
        {
            // A second instance destroys itself and leaves the mode to the first.
            if (_main != this)
            {
                Destroy(gameObject);
                return;
            }

            SetMouseKeyboardMode();
        }

        // Update is called once per frame
        void Update()
        {
            // The order sets the priority: if a controller and a key both register in one frame,
            // controller mode wins, and touch is checked only when neither of the others was used.
            if (usedController)
            {
                if (_controlMode != ControlMode.Controller)
                {
                    SetControllerMode();
                }
            }
            else if (usedMouseKeyboard)
            {
                if (_controlMode != ControlMode.KeyboardMouse)
                {
                    SetMouseKeyboardMode();
                }
            }
            else if (usedTouch)
            {
                if (_controlMode != ControlMode.Touch)
                {
                    SetTouchMode();
                }
            }
        }

        private void LateUpdate()
        {
        }

        public void SetControllerMode()
        {
            _controlMode = ControlMode.Controller;
            Debug.Log("Switching to Controller Mode. Type: " + InputManager.ActiveDevice.Name);
            // Reset selection when switching control modes
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            if (onModeChanged != null)
            {
                onModeChanged(_controlMode);
            }
        }

        public void SetMouseKeyboardMode()
        {
            _controlMode = ControlMode.KeyboardMouse;
            Cursor.visible = true;
            Debug.Log("Switching to Mouse/Keyboard mode.");
            // Reset selection when switching control modes
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            if (onModeChanged != null)
            {
                onModeChanged(_controlMode);
            }
            // Vibration is stopped when leaving controller mode, after listeners have run, and
            // only when a device is active.
            if (InputManager.ActiveDevice != null)
            {
                InputManager.ActiveDevice.StopVibration();
            }
        }

        public void SetTouchMode()
        {
            _controlMode = ControlMode.Touch;
            // Touch mode hides the cursor and mouse/keyboard mode shows it; controller mode leaves
            // its visibility as it was.
            Cursor.visible = false;
            Debug.Log("Switching to Touch mode.");
            // Reset selection when switching control modes
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            if (onModeChanged != null)
            {
                onModeChanged(_controlMode);
            }
            if (InputManager.ActiveDevice != null)
            {
                InputManager.ActiveDevice.StopVibration();
            }
        }

        private bool usedController
        {
            get
            {
                if (InputManager.ActiveDevice == null)
                {
                    return false;
                }

                // Buttons count by their pressed state, while sticks, bumpers, d-pad and triggers
                // count by having changed since the last frame, so a held button keeps reporting
                // use and a resting stick does not.
                return (InputManager.ActiveDevice.AnyButton.State
                    || InputManager.ActiveDevice.Command.State
                    || InputManager.ActiveDevice.LeftStick.HasChanged
                    || InputManager.ActiveDevice.RightStick.HasChanged
                     || InputManager.ActiveDevice.RightBumper.HasChanged
                    || InputManager.ActiveDevice.LeftBumper.HasChanged
                    || InputManager.ActiveDevice.LeftStick.HasChanged
                    || InputManager.ActiveDevice.DPad.HasChanged
                    || InputManager.ActiveDevice.RightStick.HasChanged
                    || InputManager.ActiveDevice.RightTrigger.HasChanged
                    || InputManager.ActiveDevice.LeftTrigger.HasChanged);
            }
        }

        private bool usedMouseKeyboard
        {
            get
            {
                // Requires no active touches, so a frame that has touches falls through to the
                // touch check instead of selecting mouse/keyboard mode.
                return (Input.anyKeyDown || Input.GetMouseButtonDown(0)) && Input.touchCount == 0;
            }
        }

        private bool usedTouch
        {
            get
            {
                return Input.touchCount > 0;
            }
        }
    }
}
