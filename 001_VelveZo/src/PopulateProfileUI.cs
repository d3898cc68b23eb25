/*
 * Builds one LoadProfileButton per saved profile name. It reuses first for the first name and
 * clones it under the same parent for the rest; with no profiles, first keeps its inspector
 * values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopulateProfileUI : MonoBehaviour
{
	public LoadProfileButton first;

	private void Start()
	{
		List<string> profileNames = SaveUtility.GetProfileNames();
		if (profileNames.Count != 0)
		{
			first.profileName = profileNames[0];
			first.GetComponent<Text>().text = profileNames[0];
			for (int i = 1; i < profileNames.Count; i++)
			{
				LoadProfileButton loadProfileButton = Object.Instantiate(first);
				loadProfileButton.transform.SetParent(first.transform.parent);
				// Resets the scale after SetParent, which keeps world scale by default.
				loadProfileButton.transform.localScale = Vector3.one;
				loadProfileButton.profileName = loadProfileButton.GetComponent<Text>().text = profileNames[i];
			}
		}
	}
}
