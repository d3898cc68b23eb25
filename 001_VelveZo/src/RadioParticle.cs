/*
 * Sends radio tuning progress to the Animator's Tuned float, and proximity, clamped to 0..1 so 1.4
 * becomes 1, to its Close float.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(Animator))]

public class RadioParticle : RadioTriggerable 
{

    protected override void OnFillUpdated (float newFillAmount)
    {
        GetComponent<Animator>().SetFloat("Tuned", newFillAmount);
    }

	public void SetRadioProximity(float percent)
	{
		percent = Mathf.Clamp01(percent);
		GetComponent<Animator>().SetFloat("Close", percent);
	}
    
}
