/*
 * Blends the Animator's second layer by radio fill, from zero weight when the fill is 0 to full
 * weight at 1.
 */
using UnityEngine;

public class RedLightOnRadio : RadioTriggerable
{
	public Animator animatorRef;

	void Start()
	{
		// Replaces any inspector-assigned animator with the one on this object; layer 1 starts at
		// zero weight.
		animatorRef = gameObject.GetComponent<Animator>();
		if (animatorRef)
		{
			animatorRef.SetLayerWeight(0, 1f);
			animatorRef.SetLayerWeight(1, 0f);
		}
	}

	protected override void OnFillUpdated(float newFill)
	{
		if (gameObject.activeInHierarchy && enabled && animatorRef)
		{
			animatorRef.SetLayerWeight(1, newFill);
		}
	}

	protected override void OnTriggered(TriggerState state)
	{
		// Disabling OnTriggered for radio triggerables because the trigger handles it
	}
}
