/*
 * Shows one marker's fill level through a glow, a shader fill value, an animator parameter and a
 * three-band colour, and reports crossings of the full mark as trigger events. _prevFill keeps the
 * last value, so Entered fires only on rising to 1 or above, Exited only on dropping below it, and
 * isFull reads the same field.
 */
using UnityEngine;

public class TriangleEffect : Trigger {

	public Color baseColor = Color.green;
	public Color tuningColor = Color.red;
	public Color filledColor = Color.red;
	
	public float neutralFillIntensity = 0.25f;
	public float targetFillIntensity = 3;

	public bool doFill = true;
	
	public ParticleSystem particle;

	GlowingObject _glowingObject;
	Animator _animator;
	
	float _prevFill;

	public bool isFull => _prevFill >= 1;

	void Awake () {
		_glowingObject = GetComponent<GlowingObject>();
		_animator = GetComponent<Animator>();
		if (StaticScriptCommands.IsMobilePlatform()) {
			transform.localScale = transform.localScale * 2;
		}
	}

	public void UpdateFill (float newFillAmount)
	{
		// Lerp clamps its fraction, so negative fills give the neutral 0.25, and 0.5 gives 1.625
		// with the default intensities.
		_glowingObject.intensity = Mathf.Lerp(neutralFillIntensity, targetFillIntensity, newFillAmount);
		if (doFill) {
			_glowingObject.SetProperty("_Fill", newFillAmount);
		} else {
			_glowingObject.SetProperty("_Fill", 1);
		}
		if (triggerable != null && typeof(RadioTriggerable).IsAssignableFrom (triggerable.GetType()) && !isCurrentlyDisabled ) {
            ((RadioTriggerable)triggerable).FillUpdate(newFillAmount);
        }
		if (_animator.isInitialized)
			_animator.SetFloat("Fill", newFillAmount);

		Color newColor;

		if (newFillAmount < 0.01f)
		{
			newColor = baseColor;

			if (_prevFill >= 1f)
			{
				TriggerUsed(TriggerState.Exited);
			}
		}
		else if (newFillAmount >= 0.01f && newFillAmount < 1f)
		{
			newColor = tuningColor;

			if (_prevFill >= 1f)
			{
				TriggerUsed(TriggerState.Exited);
			}
		}
		else
		{
			newColor = filledColor;

			if (_prevFill < 1f)
			{
				if (particle != null) {
                    particle.Play();
                }
                TriggerUsed(TriggerState.Entered);
			}
		}

		if (_glowingObject.color != newColor)
		{
			_glowingObject.color = newColor;
		}

		_prevFill = newFillAmount;
	}
	
}
