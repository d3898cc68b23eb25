/*
 * Estimates how loud an AudioSource is at the current moment by averaging decoded clip samples
 * around its playback position, then mapping the result between floor and ceiling. Sample data is
 * cached per clip and exists only for DecompressOnLoad clips. Other clips yield 0, or a sine pulse
 * when allowFaking is set.
 */
using UnityEngine;

public class SampleAnalyzer : MonoBehaviour
{
	[Range(100f, 4000f)]
	public int smoothness = 500;

	[Range(1f, 20f)]
	public int interval = 5;

	[Range(0f, 1f)]
	public float floor = 0.1f;

	[Range(0f, 1f)]
	public float ceiling = 0.6f;

	[Range(0f, 4f)]
	public float deltaWeight = 1f;

	public int delaySamples;

	public bool allowFaking;

	public AudioSource source;

	private AudioSource _audio;

	private AudioClip _currentClip;

	private float _smoothDelta;

	private float _lastValue;

	private float[] _data;

	public void UpdateClipData()
	{
		if (_audio.clip != null)
		{
			_currentClip = _audio.clip;
			if (_audio.clip.loadType == AudioClipLoadType.DecompressOnLoad)
			{
				_data = new float[_currentClip.samples * _currentClip.channels];
				_currentClip.GetData(_data, 0);
			}
			else
			{
				_data = null;
			}
		}
	}

	private void Awake()
	{
		_audio = ((source == null) ? GetComponent<AudioSource>() : source);
	}

	private void Start()
	{
		UpdateClipData();
	}

	public float GetCurrentMagnitude()
	{
		if (!_audio.isPlaying)
		{
			return 0f;
		}
		if (_audio.clip != _currentClip || _data == null)
		{
			UpdateClipData();
		}
		if (_data == null)
		{
			if (allowFaking)
			{
				return Mathf.Abs(Mathf.Sin(_audio.time * 8f));
			}
			return 0f;
		}
		// Multiplying by channels points at the first channel of the current frame in the
		// interleaved data; delaySamples shifts the read back in time.
		int sampleIndex = (_audio.timeSamples - delaySamples) * _currentClip.channels;
		if (sampleIndex < 0 || sampleIndex >= _data.Length)
		{
			return 0f;
		}
		float level = _data[sampleIndex];
		int windowStart = Mathf.Max(0, sampleIndex - smoothness);
		int windowEnd = Mathf.Min(_data.Length - 1, sampleIndex + smoothness);
		// Example: with smoothness 500 and interval 5, away from the clip ends, a 1000-sample
		// window is read at every 5th sample, giving 200 steps.
		int stepCount = (windowEnd - windowStart) / interval;
		for (int i = windowStart; i < windowEnd; i += interval)
		{
			level += Mathf.Sqrt(Mathf.Abs(_data[i]));
		}
		level /= (float)stepCount;
		// With floor 0.1 and ceiling 0.6, a level of 0.35 maps to 0.5.
		float value = Mathf.Clamp01(Mathf.InverseLerp(floor, ceiling, level));
		float delta = value - _lastValue;
		// The frame-to-frame change is smoothed and added back scaled by deltaWeight, so rising
		// sound reads higher and the result can fall outside 0 to 1.
		_smoothDelta = Mathf.Lerp(_smoothDelta, delta, Time.deltaTime * 15f);
		_lastValue = value;
		return value + _smoothDelta * deltaWeight;
	}
}
