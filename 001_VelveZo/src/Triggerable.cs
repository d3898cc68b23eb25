/*
 * Base for trigger targets: Trigger and PreTrigger call empty overridable hooks, and isBusy is
 * false unless overridden.
 */
using UnityEngine;

public class Triggerable : MonoBehaviour
{
	public void Trigger(TriggerState state)
	{
		OnTriggered(state);
	}
	public void PreTrigger()
	{
		OnPreTriggered();
	}

	public virtual bool isBusy
	{
		get { return false; }
	}

	protected virtual void OnTriggered(TriggerState state)
	{
	}

	protected virtual void OnPreTriggered()
	{
	}
}
