/*
 * Binds a UI Toggle to one global bool flag: enabling the object reads the flag into the toggle,
 * and OnToggle writes the state back.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagToggle : MonoBehaviour
{
	[GlobalVariableBool]
	public string flag = "";

	private void OnEnable()
	{
		GetComponent<Toggle>().isOn = GlobalVariableManager.main.GetFlag(flag);
	}

	public void OnToggle(bool on)
	{
		GlobalVariableManager.main.SetFlag(flag, on);
	}
}
