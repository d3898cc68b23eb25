/*
 * Toggles a map panel between a windowed mode and a full-screen mode, and handles two-finger pinch
 * zoom while in full screen. A click released where it was pressed flips IsFullScreen, refreshes
 * the minimize and maximize buttons, and sets a flag. Update reads that flag to ease the zoom
 * object's scale toward the mode's target each frame, and also its position when leaving full
 * screen. In full screen, a pinch stops that easing, disables the scroll view and scales the
 * object directly within Clamp. The static Map field holds the instance that woke last.
 */
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapZoom : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private RectTransform _zoomObject;

    [SerializeField]
    private Vector2 Clamp;

    [SerializeField]
    private Camera _attachedCamera;

    [SerializeField]
    private ScrollRect _scroll;

    [SerializeField]
    private CanvasGroup _menu;

    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static MapZoom Map;

    /// <summary>
    /// Set by SwitchMapSizeMode and read by Update; cleared when easing reaches its target or when
    /// a pinch interrupts it.
    /// </summary>
    private bool _animateFullScreen;

    public bool IsFullScreen;

    private Vector3 _clickPosition;

    private PlayerActions zoomActions;

    [SerializeField]
    private float _zoomSpeed = 0.5f;

    /// <summary>
    /// Pinch zoom scale, copied from the object's x scale when a pinch interrupts easing, so zoom
    /// carries on from the visible size.
    /// </summary>
    private float _zoomValue = 1f;

    [SerializeField]
    private GameObject _minimizeButton;

    [SerializeField]
    private GameObject _maximizeButton;

    public float _startZoomValue = 1.1f;

    public float defaultZoom = 0.8f;

    public float defaultXPos = -182f;

    private float _mapClickDelay;

    private void Awake()
    {
        Map = this;

        zoomActions = new PlayerActions();

        zoomActions.tuneLeft.AddDefaultBinding(InControl.Mouse.NegativeX);
        zoomActions.tuneRight.AddDefaultBinding(InControl.Mouse.PositiveX);
        zoomActions.tuneUp.AddDefaultBinding(InControl.Mouse.PositiveY);
        zoomActions.tuneDown.AddDefaultBinding(InControl.Mouse.NegativeY);
    }

    private void OnDisable()
    {
        // With either button unassigned, both buttons are left as they are.
        if (!_minimizeButton || !_maximizeButton)
        {
            return;
        }

        _minimizeButton.SetActive(false);
        _maximizeButton.SetActive(false);
    }

    private void OnEnable()
    {
        if (!_minimizeButton || !_maximizeButton)
        {
            return;
        }

        // SwitchMapSizeMode calls this method to refresh the buttons after flipping the mode.
        _minimizeButton.SetActive(IsFullScreen);
        _maximizeButton.SetActive(!IsFullScreen);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _clickPosition = Input.mousePosition;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Only a press released at exactly the same mouse position toggles the mode, so dragging
        // the map does not.
        if (_clickPosition == Input.mousePosition)
        {
            SwitchMapSizeMode();
        }
    }

    public void SwitchMapSizeMode()
    {
        IsFullScreen = !IsFullScreen;
        OnEnable();
        _animateFullScreen = true;
    }

    public void QueueMapReset()
    {
    }

    private void Update()
    {
        if (_animateFullScreen)
        {
            if (IsFullScreen)
            {
                // Each frame covers Time.fixedDeltaTime * 10 of the remaining gap: with 0.02 that
                // is 0.2, so a scale of 0.8 heading to 1.1 becomes 0.86.
                _zoomObject.localScale = Vector3.Lerp(_zoomObject.localScale, Vector3.one * _startZoomValue, Time.fixedDeltaTime * 10);

                if (_zoomObject.localScale == Vector3.one)
                {
                    _animateFullScreen = false;
                }
            }
            else
            {
                _zoomObject.localScale = Vector3.Lerp(_zoomObject.localScale, Vector3.one * defaultZoom, Time.fixedDeltaTime * 10);
                _zoomObject.localPosition = Vector3.Lerp(_zoomObject.localPosition, new Vector3(defaultXPos, 0, 0), Time.fixedDeltaTime * 10);

                // Unity's Vector3 equality allows a tiny tolerance, so this approaching Lerp can
                // end the animation.
                if (_zoomObject.localScale == Vector3.one * defaultZoom)
                {
                    _animateFullScreen = false;
                }
            }
        }

        // While in full screen with no finger down, the scroll view is told every frame that a
        // drag has ended.
        if (IsFullScreen && Input.touchCount == 0)
        {
            _scroll.OnEndDrag(new PointerEventData(EventSystem.current));
        }

        if (Input.touchCount == 2 && IsFullScreen)
        {
            if (_animateFullScreen)
            {
                _animateFullScreen = false;
                _zoomValue = _zoomObject.localScale.x;
            }

            _scroll.enabled = false;

            // Store both touches.
            var touchZero = Input.GetTouch(0);
            var touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            var prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            var touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            var deltaMagnitudeDiff = (prevTouchDeltaMag - touchDeltaMag) * _zoomSpeed;
            _zoomValue = Mathf.Clamp(_zoomValue - deltaMagnitudeDiff, Clamp.x, Clamp.y);

            _zoomObject.localScale = Vector3.one * _zoomValue;
            // Returning here keeps scrolling disabled on every frame of a pinch.
            return;
        }

        if (IsFullScreen)
        {
            // Scrolling is restored once the touch count is no longer two.
            _scroll.enabled = true;
        }
    }
}
