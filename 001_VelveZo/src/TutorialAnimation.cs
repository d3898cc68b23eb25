/*
 * Restores the listed RectTransforms to unit scale and deactivates the listed GameObjects when
 * ResetTutorialElements is called, scaling first.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialAnimation : MonoBehaviour {
	public List<RectTransform> scaledObjects;
	public List<GameObject> hiddenObjects;
	private void ResetScaleOfElements() {
		foreach(RectTransform rt in scaledObjects) {
			rt.localScale = Vector3.one;
		}
	}
	
	private void HideElements() {
		foreach(GameObject go in hiddenObjects) {
			go.SetActive (false);
		}
	}
	
	public void ResetTutorialElements() {
		ResetScaleOfElements ();
		HideElements ();
	}
}
