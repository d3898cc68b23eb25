/*
 * Turns the mouse pointing at this object's collider into hover and click UnityEvents. Each Update
 * tests a shared per-frame ray against a 3D collider, or the mouse world point against a 2D
 * collider. The result then drives a None/Hovering/Clicking state machine. Leaving the collider,
 * or switching to controller mode, fires onHoverEnd and resets the state to None.
 */
using UnityEngine;
using UnityEngine.Events;
using Oxenfree;

public class MouseEvents : MonoBehaviour {
    private Collider _collider;

    private Collider2D _collider2D;

    public UnityEvent onHoverStart;
    public UnityEvent onHoverEnd;

    public UnityEvent onClickDown;
    public UnityEvent onClickUp;

    void Awake() {
        _collider = GetComponent<Collider>();
        _collider2D = GetComponent<Collider2D>();
    }

    /// <summary>
    /// If there is no main camera, this falls back to a camera under a FinalePhotoCamera. Start
    /// runs once, so if neither camera exists, Update does nothing for the object's life.
    /// </summary>
    void Start() {
        if(_cam == null) {
            _cam = Camera.main;
        }

        if(_cam == null) {
            FinalePhotoCamera finalCam = FindObjectOfType<FinalePhotoCamera>();
            if(finalCam != null) {
                _cam = finalCam.GetComponentInChildren<Camera>();
            }
        }
    }

    private enum MouseState {
        None, Hovering, Clicking
    }

    private MouseState _currentState = MouseState.None;

    private Camera _cam;

    /// <summary>
    /// These fields are static, so all instances share one ray per frame. The first MouseEvents to
    /// update in a frame builds it from its own camera, and the others reuse it.
    /// </summary>
    static int _lastRayFrame = 0;
    static Ray _ray;

    RaycastHit hit;

    void Update() {
        // While the time scale is at or below epsilon, the state is frozen as it is.
        if(Time.timeScale <= Mathf.Epsilon) {
            return;
        }

        if(_cam == null) {
            return;
        }

        if (ControlModeManager.main.controlMode == ControlMode.Controller) {
            if(_currentState == MouseState.Hovering || _currentState == MouseState.Clicking)
            {
                // This fires even from Clicking, and onClickUp is not sent.
                onHoverEnd.Invoke();
                _currentState = MouseState.None;
            }
            return;
        }

        if(_lastRayFrame != Time.frameCount) {
            _ray = _cam.ScreenPointToRay(Input.mousePosition);
            _lastRayFrame = Time.frameCount;
        }

        bool rayHit = false;

        // A 3D Collider takes priority when both kinds exist, and the ray is tested up to a
        // distance of 1000.
        if (_collider != null) {
            if (_collider.Raycast(_ray, out hit, 1000)) {
                rayHit = true;
            }
        } else if (_collider2D != null) {
            // The 2D test asks whether the mouse world point lies inside this collider.
            if (_collider2D.OverlapPoint(_cam.ScreenToWorldPoint(Input.mousePosition))) {
                rayHit = true;
            }
        }

        if (rayHit) {
            switch (_currentState) {
                case MouseState.None:
                    // In other modes that reach here, entering the collider counts at once as a
                    // press and skips hovering.
                    if (ControlModeManager.main.controlMode == ControlMode.KeyboardMouse) {
                        onHoverStart.Invoke();
                        _currentState = MouseState.Hovering;
                    } else {
                        onClickDown.Invoke();
                        _currentState = MouseState.Clicking;
                    }
                    break;
                case MouseState.Hovering: {
                        if (Input.GetMouseButtonDown(0)) {
                            onClickDown.Invoke();
                            _currentState = MouseState.Clicking;
                        }
                    }
                    break;
                case MouseState.Clicking: {
                        if (Input.GetMouseButtonUp(0)) {
                            onClickUp.Invoke();
                            // After a release, keyboard-mouse returns to Hovering because the
                            // pointer is still over the object. Other modes go to None, so a hit
                            // in a later frame starts a new press.
                            if (ControlModeManager.main.controlMode == ControlMode.KeyboardMouse) {
                                _currentState = MouseState.Hovering;
                            } else {
                                _currentState = MouseState.None;
                            }
                        }
                    }
                    break;
            }
        } else {
            if(_currentState != MouseState.None) {
                onHoverEnd.Invoke();
                _currentState = MouseState.None;
            }
        }
    }
}
