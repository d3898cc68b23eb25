/*
 * Reports Entered once when Radio.main turns on and Exited once when it turns off, with _radioOut
 * holding the last reported state.
 */
using UnityEngine;

public class RadioOpenTrigger : Trigger {
	private bool _radioOut;

	void Update()
	{
		if (!_radioOut)
		{
			if (Radio.main != null)
			{
				if (Radio.main.isOn)
				{
					_radioOut = true;
					TriggerUsed(TriggerState.Entered);
				}
			}
		}
		else
		{
			if (Radio.main != null)
			{
				if (!Radio.main.isOn)
				{
					_radioOut = false;
					TriggerUsed(TriggerState.Exited);
				}
			}
		}
	}
}
