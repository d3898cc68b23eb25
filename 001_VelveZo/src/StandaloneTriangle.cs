/*
 * A single-triangle radio trigger. Each fill update goes to its TriangleEffect and the
 * onFillUpdated event until OnFilled raises onFilled and latches _filled, which freezes it until
 * OnReset clears the latch.
 */
using UnityEngine;

[RequireComponent(typeof(TriangleEffect))]
public class StandaloneTriangle : RadioTrigger
{
	bool _filled;

	public event FloatDelegate onFillUpdated;
	public event MessageDelegate onFilled;

	TriangleEffect _triangleEffect;
	protected override void Awake()
	{
		base.Awake();
		_triangleEffect = GetComponent<TriangleEffect>();
	}

	public override void OnReset()
	{
		_filled = false;
	}

	protected override void OnFillUpdated(float newFillAmount)
	{
		if (!_filled)
		{
			_triangleEffect.UpdateFill(newFillAmount);
			if (onFillUpdated != null)
			{
				onFillUpdated(newFillAmount);
			}
		}
	}

	protected override void OnFilled()
	{
		if (onFilled != null)
		{
			onFilled();
		}
		_filled = true;
	}
}
