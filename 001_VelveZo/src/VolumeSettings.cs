/*
 * Binds a Slider to one volume channel: on enable it loads the stored value for the lower-cased
 * channel key, and every slider change saves the value back through the master volume manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeSettings : MonoBehaviour
{
	public string volumeChannelKey;

	private float _sliderValue = 0.5f;

	private Slider _slider;

	private void Awake()
	{
		if (GetComponent<Slider>() != null)
		{
			_slider = GetComponent<Slider>();
			_slider.value = _sliderValue;
			_slider.minValue = MasterVolumeManager.SLIDER_MIN_VALUE;
			_slider.maxValue = MasterVolumeManager.SLIDER_MAX_VALUE;
			// Added after the setup assignments, so they cause no save.
			_slider.onValueChanged.AddListener(SetSetting);
		}
	}

	private void OnEnable()
	{
		InitializeVolume();
	}

	private void InitializeVolume()
	{
		_sliderValue = MasterVolumeManager.main.GetVolumeValue(volumeChannelKey.ToLower());
		// A differing value fires onValueChanged, so the loaded value is saved straight back
		// through SetSetting.
		_slider.value = _sliderValue;
	}

	public void SetSetting(float value)
	{
		_sliderValue = value;
		MasterVolumeManager.main.Save(volumeChannelKey.ToLower(), _sliderValue);
	}
}
