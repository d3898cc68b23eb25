/*
 * Each time this component is enabled, it deactivates targetObject if one is assigned.
 */
using UnityEngine;


public class EnableOnIAP : MonoBehaviour
{
	public GameObject targetObject;
	public bool showIfPurchased;
	private void OnEnable()
	{
		var visible = false;
		if (targetObject != null)
		{
			targetObject.SetActive(visible);
		}
	}

}
