/*
 * After the inherited delay, finds the target Interactable and polls it every five seconds until
 * it is enabled, then fires its editor trigger with the Entered state.
 */
using System.Collections;
using UnityEngine;

public class AutoTriggerExecutor : AutoExecutor
{
	public Interactable Target;

	protected override void Execute()
	{
		if (Target == null)
		{
			Target = GetComponent<Interactable>();
		}
		if (Target != null)
		{
			StartCoroutine(WaitForExecution());
		}
	}

	private IEnumerator WaitForExecution()
	{
		// The check runs once before any wait, so an already enabled target fires at once.
		while (!Target.IsEnabled)
		{
			yield return new WaitForSeconds(5f);
		}
		Target.EditorTrigger(TriggerState.Entered);
	}
}
