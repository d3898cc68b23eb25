/*
 * Shows an interaction prompt that follows a target transform in world space and scales with the
 * main camera's orthographic size on every LateUpdate. Interactable drives it through OnFar,
 * OnNearby, OnNearbyDisabled and OnClose. Each of these records a proximity rank, sets the
 * Animator's ProximityRank integer and picks the circle sprite. OnClose is the one that turns on
 * mouse input and, after the end of that frame, the click collider. A release can then call
 * PlayerCharacter.InteractWasPressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Oxenfree;

public class ButtonPrompt : MonoBehaviour
{
    Transform _targetObject;
    [SerializeField]
    Text _labelObj;
    Transform _labelTransform;
    BoxCollider _collider;

    public Text labelObj { get { return _labelObj; } }

    [SerializeField]
    Sprite _active, _pressed, _shown, _shownDisabled;

    [SerializeField]
    Image _image, _circleImage;

    [SerializeField]
    Transform _background;

    float _scale = 1f;

    bool _show = true;

    public string label
    {
        get { return _labelObj.text; }
        set { _labelObj.text = value; }
    }

    void Awake()
    {
        _labelTransform = _labelObj.transform;
        _collider = GetComponent<BoxCollider>();

        // Applies the current mode at once and then follows changes, so the extra image shows only
        // in Touch mode; OnDestroy unsubscribes from the static event.
        ControlModeManager.onModeChanged += OnControlModeChanged;
        OnControlModeChanged(ControlModeManager.main.controlMode);
    }

    void OnDestroy()
    {
        ControlModeManager.onModeChanged -= OnControlModeChanged;
    }

    void OnControlModeChanged(ControlMode mode)
    {
        if (_image != null)
        {
            if (mode == ControlMode.Touch)
            {
                _image.enabled = true;
            }
            else
            {
                _image.enabled = false;
            }
        }
    }

    void Start()
    {
        AfterCameraUpdate();

        _mouseEvents = GetComponent<MouseEvents>();

        if (_mouseEvents != null)
        {
            _mouseEvents.onClickDown.AddListener(OnClickDown);
            _mouseEvents.onClickUp.AddListener(OnClickUp);

            // Mouse input starts off, and only OnClose turns it back on.
            _mouseEvents.enabled = false;
        }
    }

    void AfterCameraUpdate()
    {
        // Rank 50, set by OnNearbyDisabled, freezes position and scale where they were. Scale
        // example: with _scale 1 and orthographicSize 5, each axis gets 5 × 1.25 / 1000 = 0.00625,
        // so the on-screen size stays the same as the camera zooms.
        if (_targetObject != null && _proximityRank != 50)
        {
            transform.position = _targetObject.position - Vector3.forward * 3;

            Camera cam = Camera.main;

            if (cam != null)
            {
                transform.localScale = _scale * (cam.orthographicSize * 1.25f / 1000f) * Vector3.one;
            }

        }
    }

    void LateUpdate()
    {
        AfterCameraUpdate();

        // A zero x or y scale on the label deactivates its object; _show tracks the current state
        // so SetActive runs only on a change.
        if (_labelTransform.localScale.x == 0f || _labelTransform.localScale.y == 0f)
        {
            if (_show)
            {
                _labelTransform.gameObject.SetActive(false);
                _show = false;
            }
        }
        else if (!_show)
        {
            _labelTransform.gameObject.SetActive(true);
            _show = true;
        }
    }

    public void SetTargetObject(Transform t)
    {
        _targetObject = t;
    }

    void OnClickDown()
    {
        // Presses are ignored while the player is paused; with no player at all the pressed sprite
        // still shows.
        if (PlayerCharacter.main != null && PlayerCharacter.main.isPause)
        {
            return;
        }

        if (_image != null && _pressed != null)
        {
            _image.sprite = _pressed;
        }
    }

    void OnClickUp()
    {
        if (PlayerCharacter.main != null && PlayerCharacter.main.isPause)
        {
            return;
        }

        // Interaction fires only while the collider is enabled, which OnClose arranges and every
        // other state undoes.
        if (PlayerCharacter.main != null && _collider != null && _collider.enabled)
        {
            PlayerCharacter.main.InteractWasPressed();
        }

        if (_image != null && _active != null)
        {
            _image.sprite = _active;
        }
    }

    int _proximityRank;
    MouseEvents _mouseEvents;

    public void OnFar()
    {
        if (_collider != null)
        {
            _collider.enabled = false;
        }

        if (_mouseEvents != null)
        {
            _mouseEvents.enabled = false;
        }

        _proximityRank = 0;
        // Animator ranks used here: 0 far, 1 nearby, 2 close, 50 nearby but disabled.
        GetComponent<Animator>().SetInteger("ProximityRank", 0);
        _circleImage.sprite = _shown;
    }

    public void OnNearby()
    {
        if (_collider != null)
        {
            _collider.enabled = false;
        }

        if (_mouseEvents != null)
        {
            _mouseEvents.enabled = false;
        }

        _proximityRank = 1;
        GetComponent<Animator>().SetInteger("ProximityRank", 1);
        _circleImage.sprite = _shown;
    }

    public void OnNearbyDisabled()
    {
        if (_collider != null)
        {
            _collider.enabled = false;
        }

        if (_mouseEvents != null)
        {
            _mouseEvents.enabled = false;
        }

        _proximityRank = 50;
        GetComponent<Animator>().SetInteger("ProximityRank", 50);
        _circleImage.sprite = _shownDisabled;
    }

    public void OnClose()
    {
        if (_collider != null)
        {
            // The collider is sized and enabled after the end of the frame rather than here, so it
            // reads the label's sizeDelta as it stands after this frame's updates.
            StartCoroutine(WaitUntilEndOfFrameForSizeDelta());
        }

        if (_mouseEvents != null)
        {
            _mouseEvents.enabled = true;
        }

        _proximityRank = 2;
        GetComponent<Animator>().SetInteger("ProximityRank", 2);
        _circleImage.sprite = _shown;
    }

    IEnumerator WaitUntilEndOfFrameForSizeDelta()
    {
        yield return new WaitForEndOfFrame();

        if (_labelTransform != null && _collider != null)
        {
            Vector2 size = ((RectTransform)_labelTransform).sizeDelta;

            // Pads the label's size by 20 on each axis, so a 120 × 40 label gives a 140 × 60 × 1
            // box.
            _collider.size = new Vector3(size.x + 20, size.y + 20, 1);
            _collider.enabled = true;
        }
    }


    public void Deactivate()
    {

    }
}
