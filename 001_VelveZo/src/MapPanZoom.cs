using Oxenfree.Shared;
using UnityEngine;

public class MapPanZoom : MonoBehaviour
{
	public float speed = 0.0001f;

	public float zoomSpeed = 0.01f;

	public float zoomConstraint = 0.0001f;

	public float maxPanSpeed = 1f;

	public float maxZoomSpeed = 0.07f;

	private float _currentZoom;

	private RectTransform _rect;

	public void Awake()
	{
		_rect = base.transform.GetComponent<RectTransform>();
	}

	public void OnDestroy()
	{
	}

	/// <summary>
	/// Resets position, scale and zoom each time the map toggles.
	/// </summary>
	public void OnMapToggle(MapToggleMessage message)
	{
		_rect.anchoredPosition = Vector3.zero;
		base.transform.localScale = Vector3.one;
		_currentZoom = 0f;
	}

	public void OnZoom(MapZoomMessage message)
	{
	}

	public float GetCustomZoom(float max = 2f)
	{
		// Zoom is clamped into 0..1 and stored back, then mapped to 1..max: 0.5 gives 1.5 with max
		// 2.
		_currentZoom = Mathf.Clamp(_currentZoom, 0f, 1f);
		return Mathf.Lerp(1f, max, _currentZoom);
	}

	public void OnPan(MapPanMessage message)
	{
	}

	/// <summary>
	/// Keeps the map inside its scaled half-size plus a 200 margin around the origin. The x scale
	/// is used for both axes. Width 1000 allows x in ±700 at scale 2 and ±200 at scale 1.
	/// </summary>
	public void ClampPosition()
	{
		float x = _rect.sizeDelta.x;
		float y = _rect.sizeDelta.y;
		float x2 = _rect.transform.localScale.x;
		Vector2 vector = new Vector2(x, y);
		Vector2 zero = Vector2.zero;
		float num = 200f;
		float num2 = vector.x * 0.5f;
		float num3 = vector.y * 0.5f;
		float num4 = vector.x * 0.5f * x2 + num;
		float num5 = vector.y * 0.5f * x2 + num;
		Vector3 anchoredPosition = _rect.anchoredPosition;
		if (anchoredPosition.x - num2 < zero.x - num4)
		{
			anchoredPosition.x = zero.x - num4 + num2;
		}
		else if (anchoredPosition.x + num2 > zero.x + num4)
		{
			anchoredPosition.x = zero.x + num4 - num2;
		}
		if (anchoredPosition.y - num3 < zero.y - num5)
		{
			anchoredPosition.y = zero.y - num5 + num3;
		}
		else if (anchoredPosition.y + num3 > zero.y + num5)
		{
			anchoredPosition.y = zero.y + num5 - num3;
		}
		_rect.anchoredPosition = anchoredPosition;
	}
}
