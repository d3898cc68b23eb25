/*
 * Builds one FlagToggle per global bool variable. It reuses first for the first name and clones it
 * under the same parent for the rest; with no variables, first is left untouched.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopulateFlagUI : MonoBehaviour
{
	public FlagToggle first;

	private void Start()
	{
		List<string> variableNameList = GlobalVariableManager.main.GetVariableNameList(typeof(bool), false);
		if (variableNameList.Count != 0)
		{
			first.flag = variableNameList[0];
			first.GetComponent<Text>().text = variableNameList[0];
			for (int i = 1; i < variableNameList.Count; i++)
			{
				FlagToggle flagToggle = Object.Instantiate(first);
				flagToggle.transform.SetParent(first.transform.parent);
				// SetParent keeps world scale by default, so the scale is reset to one.
				flagToggle.transform.localScale = Vector3.one;
				flagToggle.flag = flagToggle.GetComponent<Text>().text = variableNameList[i];
			}
		}
	}
}
