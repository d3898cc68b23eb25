/*
 * Holds pan and zoom state for a map RectTransform: a map toggle resets position, scale and zoom,
 * GetCustomZoom turns the stored zoom fraction into a scale, and ClampPosition keeps the anchored
 * position inside bounds derived from the rect size, its scale and a fixed margin.
 */
using Oxenfree.Shared;
using UnityEngine;

public class MapPanZoom : MonoBehaviour
{
	public float speed = 0.0001f;

	public float zoomSpeed = 0.01f;

	public float zoomConstraint = 0.0001f;

	public float maxPanSpeed = 1f;

	public float maxZoomSpeed = 0.07f;

	/// <summary>
	/// Zoom as a fraction from 0 to 1; GetCustomZoom clamps it before use.
	/// </summary>
	private float _currentZoom;

	private RectTransform _rect;

	public void Awake()
	{
		// The reset and clamp methods use _rect without a null check, so this object needs a
		// RectTransform.
		_rect = base.transform.GetComponent<RectTransform>();
	}

	public void OnDestroy()
	{
	}

	public void OnMapToggle(MapToggleMessage message)
	{
		// Every toggle returns the map to its anchor, unit scale and minimum zoom.
		_rect.anchoredPosition = Vector3.zero;
		base.transform.localScale = Vector3.one;
		_currentZoom = 0f;
	}

	public void OnZoom(MapZoomMessage message)
	{
	}

	public float GetCustomZoom(float max = 2f)
	{
		// The clamped value is stored back. Example: zoom 0.5 with the default max 2 returns 1.5;
		// zoom 0 returns 1.
		_currentZoom = Mathf.Clamp(_currentZoom, 0f, 1f);
		return Mathf.Lerp(1f, max, _currentZoom);
	}

	public void OnPan(MapPanMessage message)
	{
	}

	public void ClampPosition()
	{
		Vector2 size = _rect.sizeDelta;
		float scale = _rect.transform.localScale.x;
		Vector2 origin = Vector2.zero;
		float margin = 200f;
		float halfWidth = size.x * 0.5f;
		float halfHeight = size.y * 0.5f;
		// Example: size 1000x800 at scale 1 gives halfWidth 500 and limitX 700, so x is held
		// between -200 and 200; at scale 2 limitX is 1200 and x ranges from -700 to 700.
		float limitX = size.x * 0.5f * scale + margin;
		float limitY = size.y * 0.5f * scale + margin;
		// The Vector2 is widened to Vector3 here and narrowed back on assignment; z plays no part.
		Vector3 anchoredPosition = _rect.anchoredPosition;
		if (anchoredPosition.x - halfWidth < origin.x - limitX)
		{
			anchoredPosition.x = origin.x - limitX + halfWidth;
		}
		else if (anchoredPosition.x + halfWidth > origin.x + limitX)
		{
			anchoredPosition.x = origin.x + limitX - halfWidth;
		}
		if (anchoredPosition.y - halfHeight < origin.y - limitY)
		{
			anchoredPosition.y = origin.y - limitY + halfHeight;
		}
		else if (anchoredPosition.y + halfHeight > origin.y + limitY)
		{
			anchoredPosition.y = origin.y + limitY - halfHeight;
		}
		_rect.anchoredPosition = anchoredPosition;
	}
}
