/*
 * After the inherited delay, invokes the click handlers of the assigned button, or of a Button on
 * this object if none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoClickButton : AutoExecutor
{
	public Button Target;

	protected override void Execute()
	{
		if (Target == null)
		{
			Target = GetComponent<Button>();
		}
		if (Target != null && Target.onClick != null)
		{
			Target.onClick.Invoke();
		}
	}
}
