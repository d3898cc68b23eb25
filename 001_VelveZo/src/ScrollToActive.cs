using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Oxenfree;

/// <summary>
/// 
/// Can make a ScrollRect's content automatically adjust to ensure the currently selected GameObject remains in view, according to PlayStation requirements. Useful for navigating inventory and selecting dialogue options.
/// 
/// By default, only vertical axis adjustment and adjustment with a controller are supported. Horizontal adjustment can be enabled via the '_horizontal' var, and adjustment with mouse or keyboard can be enabled by unchecking 'ignore on pointer'.
/// 
/// </summary>
public class ScrollToActive : MonoBehaviour
{
	/// <summary>
	/// The target ScrollRect.
	/// </summary>
	[Tooltip("The target ScrollRect.")]
	[SerializeField]
	private ScrollRect scrollRect;

	/// <summary>
	/// Should the scroll view target the Selectable vertically?
	/// </summary>
	[Tooltip("Should the scroll view target the Selectable vertically?")]
	[SerializeField]
	private bool _vertical = true;

	/// <summary>
	/// The number of pixels required above the active Selectable.
	/// </summary>
	[Tooltip("The number of pixels required above the active Selectable.")]
	[SerializeField]
	private float _topBuffer;

	/// <summary>
	/// The number of pixels required below the active Selectable.
	/// </summary>
	[Tooltip("The number of pixels required below the active Selectable.")]
	[SerializeField]
	private float _bottomBuffer;

	/// <summary>
	/// The number of pixels required to the left the active Selectable.
	/// </summary>
	[Tooltip("The number of pixels required to the left the active Selectable.")]
	[SerializeField]
	private float _leftBuffer;

	/// <summary>
	/// The number of pixels required to the right the active Selectable.
	/// </summary>
	[Tooltip("The number of pixels required to the right the active Selectable.")]
	[SerializeField]
	private float _rightBuffer;

	/// <summary>
	/// Should the scroll view target the Selectable horizontally?
	/// </summary>
	[Tooltip("Should the scroll view target the Selectable horizontally?")]
	[SerializeField]
	private bool _horizontal;

	/// <summary>
	/// Should the adjustment be smoothed?
	/// </summary>
	[Tooltip("Should the adjustment be smoothed?")]
	[SerializeField]
	private bool _lerp = true;

	/// <summary>
	/// Strength of smoothing.
	/// </summary>
	[Tooltip("Strength of smoothing.")]
	[SerializeField]
	private float _lerpStrength = 15f;

	/// <summary>
	/// Should the ScrollToActive functionality stop when using a pointer, like a mouse or touch?
	/// </summary>
	[Tooltip("Should the ScrollToActive functionality stop when using a pointer, like a mouse or touch?")]
	[SerializeField]
	private bool _ignoreOnPointer = true;

	private bool _pointerMode;
	private int _framesSinceEnabled;

	private EventSystem _eventSystem;

	public bool pointerMode
	{
		get
		{
			return _pointerMode;
		}
		set
		{
			_pointerMode = value;
		}
	}

	void OnEnable()
	{
		_framesSinceEnabled = 0;
		_eventSystem = EventSystem.current;
		ControlModeManager.onModeChanged += OnControlModeChanged;
		this.OnControlModeChanged (ControlModeManager.main.controlMode);
	}

	void OnDisable()
	{
		ControlModeManager.onModeChanged -= OnControlModeChanged;
	}
	/// <summary>
	/// Scrolls the content so the selected object inside this ScrollRect stays within the viewport,
	/// keeping the buffers clear.
	/// </summary>
	private void Update()
	{
		_framesSinceEnabled++;
		// For the first three frames after enabling, scrolling runs even in pointer mode so the
		// view starts on the selection.
		if ((_ignoreOnPointer && this._pointerMode)&&_framesSinceEnabled>=3) return;
		if (_eventSystem == null) return;

		GameObject currentSelected = _eventSystem.currentSelectedGameObject;
		if (currentSelected != null)
		{
			Transform sr = currentSelected.transform;
			// Walk up the parents; if the ScrollRect is never reached, the selection is outside
			// this list and nothing moves.
			while (sr != this.scrollRect.transform)
			{
				if (sr == null) return;
				sr = sr.parent;
			}

			RectTransform viewport = scrollRect.viewport;
			RectTransform content = scrollRect.content;
			RectTransform target = currentSelected.GetComponent<RectTransform>();

			// Target centre in content space; the vertical check assumes the pivot is centred,
			// taking half the height above and below.
			Vector2 pos = content.InverseTransformPoint(target.position);

			Rect targetRect = target.rect;
			Rect viewportRect = viewport.rect;

			Vector3 newPos = viewport.InverseTransformPoint(content.position);
			bool change = false;
			if (_vertical)
			{

				float max = pos.y + targetRect.height / 2f;
				float min = pos.y - targetRect.height / 2f;

				// Content offset too small means the item's top plus top buffer is above the
				// viewport.
				if (-max - _topBuffer < newPos.y)
				{ //move up to top_buffer above target elem

					newPos.y = -max - _topBuffer;
					change = true;
				}
				else if (-min + _bottomBuffer - viewportRect.height > newPos.y)
				{

					newPos.y = -min + _bottomBuffer - viewportRect.height;
					change = true;
				}

				float limit = Mathf.Max(content.rect.height - viewportRect.height, 0f);
				// Clamped to 0..content height minus viewport height; if the content is shorter
				// than the viewport, limit is 0 and Clamp returns 0.
				newPos.y = Mathf.Clamp(newPos.y, 0f, limit);

			}
			if (_horizontal)
			{

				// Horizontal uses rect xMin/xMax, which include the pivot offset, instead of half
				// the width.
				float max = pos.x + targetRect.xMax;
				float min = pos.x + targetRect.xMin;

				if (-max - _rightBuffer + viewportRect.width < content.anchoredPosition.x)
				{

					newPos.x = -max - _rightBuffer + viewportRect.width;
					change = true;
				}
				else if (-min + _leftBuffer > content.anchoredPosition.x)
				{ //move right

					newPos.x = -min + _leftBuffer;
					change = true;
				}

				float limit = Mathf.Max(content.rect.width - viewportRect.width, 0f);
				// Horizontal offsets run from -limit to 0, the opposite sign to the vertical
				// range.
				newPos.x = Mathf.Clamp(newPos.x, -limit, 0f);
			}

			if (change)
			{
				// Snap in early frames or without smoothing; otherwise lerp by unscaled time so
				// scrolling still works while the game is paused.
				if (_framesSinceEnabled<3 || !_lerp) content.position = viewport.TransformPoint(newPos);
				else content.position = Vector3.Lerp(content.position, viewport.TransformPoint(newPos), Time.unscaledDeltaTime*this._lerpStrength);
			}

		}

	}

    private void OnControlModeChanged(ControlMode newmode)
    {
        // Mouse and touch both count as pointer mode here; the gamepad does not.
        if(newmode == ControlMode.KeyboardMouse || newmode == ControlMode.Touch)
        {
            this._pointerMode = true;
        }
        else
        {
            this._pointerMode = false;
        }
    }
}
