/*
 * Receives fill values through FillUpdate and hands them to OnFillUpdated for subclasses to
 * override.
 */
using UnityEngine;


public class RadioTriggerable : Triggerable
{
	public void FillUpdate(float newFill)
	{
		OnFillUpdated(newFill);
	}

	protected virtual void OnFillUpdated(float newFill)
	{

	}
}
