using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A place on the map, found by Map under the name of its scene. It shows the markers of the
/// characters who are there, in its own marker slots, and a highlight when it is the goal.
/// </summary>
public class MapLocation : MonoBehaviour
{
	[SceneReference]
	public string sceneName = "";

	/// <summary>
	/// Filled in order; a location shows at most as many characters as it has slots.
	/// </summary>
	public List<Image> characterLocators = new List<Image>();

	public GameObject highlight;

	public void SetCharacterLocator(Sprite sprite)
	{
		foreach (Image locator in characterLocators)
		{
			if (locator != null && !locator.gameObject.activeSelf)
			{
				locator.sprite = sprite;
				locator.gameObject.SetActive(true);
				return;
			}
		}

		Debug.LogWarning("No free character locator at location '" + sceneName + "'", gameObject);
	}

	public void ClearCharacterLocators()
	{
		foreach (Image locator in characterLocators)
		{
			if (locator != null)
			{
				locator.sprite = null;
				locator.gameObject.SetActive(false);
			}
		}
	}

	public void Highlight(bool on)
	{
		if (highlight != null)
		{
			highlight.SetActive(on);
		}
	}
}
