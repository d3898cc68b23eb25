/*
 * Turns tuning the radio to this object's RadioStation into a fill value from 0 to 1. Each frame,
 * Update takes the shared main radio. If it is on and tuned here, the fill rises at a rate scaled
 * by station proximity and fillSpeed; otherwise it drains at drainSpeed. SetFillAmount fires the
 * start and drained scripts, forwards the value to RadioTriggerable targets and fires the trigger
 * while full.
 */
using UnityEngine;

[RequireComponent(typeof(RadioStation))]
public class RadioTrigger : Trigger
{
	public float fillSpeed = 0.5f;
	public float drainSpeed = 1f;
	public bool lockAfterFull = false;

	public Script onStartFill;
	public Script onDrained;

	public float fillAmount
	{
		get
		{
			return _fillAmount;
		}
	}

	public bool isRadioOn
	{
		get
		{
			return _radio.isOn;
		}
	}

	protected Radio _radio = null;
	protected RadioStation _radioStationRef = null;
	protected float _fillAmount = 0f;

	protected virtual void Awake()
	{
		_radioStationRef = GetComponent<RadioStation>();
		_fillAmount = 0f;
	}

	void Start()
	{
		if (GetComponent<Animator>() != null)
		{
			GetComponent<Animator>().speed = Random.Range(0.8f, 1.2f);
		}
	}

	protected virtual void Update ()
	{
		FindRadio();
		if (_radio != null && _radio.isOn && _radio.currentRadioStation == _radioStationRef)
		{
			// The rate is per second: with proximity 1 and fillSpeed 0.5, an empty fill reaches 1
			// after two seconds of tuning.
			SetFillAmount(Mathf.MoveTowards(_fillAmount, 1f, Time.deltaTime * _radio.currentStationProximity * fillSpeed));
		}
		else
		{
			// With lockAfterFull set, a fill of exactly 1 is never drained, so the object stays
			// full after tuning away.
			if ((_fillAmount < 1f) || (lockAfterFull == false))
			{
				SetFillAmount(Mathf.MoveTowards(_fillAmount, 0f, Time.deltaTime * drainSpeed));
			}
		}
	}

	protected void SetFillAmount(float newFill)
	{
		// These checks compare against the old value before it is overwritten, so each script
		// fires only on the step that crosses zero.
		if (_fillAmount <= 0f && newFill > 0f)
		{
			if (onStartFill != null)
			{
				onStartFill.Run();
			}
		}

		if (_fillAmount > 0f && newFill <= 0f)
		{
			if (onDrained != null)
			{
				onDrained.Run();
			}
		}


		_fillAmount = Mathf.Clamp01(newFill);
		OnFillUpdated(_fillAmount);

		// Only targets that are RadioTriggerable instances receive the continuous fill value.
		if (triggerable != null && typeof(RadioTriggerable).IsAssignableFrom(triggerable.GetType()))
		{
			((RadioTriggerable)triggerable).FillUpdate(newFill);
		}

		foreach (Triggerable t in additionalTriggerables)
		{

			if (t != null && typeof(RadioTriggerable).IsAssignableFrom(t.GetType()))
			{

				((RadioTriggerable)t).FillUpdate(newFill);
			}
		}

		// This is not latched: OnFilled and TriggerUsed run on every call made while full, which
		// can be every frame.
		if (_fillAmount >= 1f && isCurrentlyDisabled==false)
		{
			OnFilled();
			TriggerUsed(TriggerState.Entered);
		}
	}

	
	/// <summary>
	/// Radio.main is cached on the first non-null result; until then Update takes the drain branch.
	/// </summary>
	void FindRadio()
	{
		if (_radio == null)
		{
			_radio = Radio.main;
		}
	}

	

	protected virtual void OnFillUpdated(float newFillAmount)
	{

	}

	protected virtual void OnFilled()
	{

	}

}
