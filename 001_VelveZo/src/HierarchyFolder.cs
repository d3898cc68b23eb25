/*
 * Implements ITransformOverride with an OnTransformGUI that does nothing.
 */
using UnityEngine;

public class HierarchyFolder : MonoBehaviour, ITransformOverride {
	public void OnTransformGUI (Transform t) {
		
	}
}
