/*
 * Turns the sibling LayoutElement on once this rect's width reaches the element's preferred width
 * and off below it, rechecking on awake and on every dimension change; enabling the component or
 * calling ResetSize turns it off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class UILayoutMaxSize : MonoBehaviour
{
	private LayoutElement _layoutElement;

	private RectTransform _rectTransform;

	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
		_layoutElement = GetComponent<LayoutElement>();
		UpdateMaxSize();
	}

	private void OnEnable()
	{
		// OnEnable runs after Awake, so the element starts disabled even if Awake just enabled it,
		// until the next dimension change.
		_layoutElement.enabled = false;
	}

	private void OnDisable()
	{
	}

	public void ResetSize()
	{
		_layoutElement.enabled = false;
	}

	private void OnRectTransformDimensionsChange()
	{
		UpdateMaxSize();
	}

	private void UpdateMaxSize()
	{
		if (_rectTransform != null && _layoutElement != null)
		{
			// Example: with preferredWidth 300, width 320 enables the element and 280 disables it.
			if (_rectTransform.rect.width >= _layoutElement.preferredWidth)
			{
				_layoutElement.enabled = true;
			}
			else
			{
				_layoutElement.enabled = false;
			}
		}
	}
}
