/*
 * Drives the radio: player input moves a frequency between _minFreq and _maxFreq, which turns a
 * dial. After each change, UpdateStationsPlaying scores every registered RadioStation by frequency
 * gap and listener distance to pick the current station and set each station's volume. It also
 * ducks the music mixer and blends static with a sine tone. UpdateImportantStation separately
 * picks the strongest non-Basic station in range, which LateUpdate uses to colour the dial glow,
 * while subtitles follow the current station. Stations register through LookForNewStations and
 * RemoveOldStations, which RadioStation calls on enable and disable through the static main
 * reference set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Audio;
using UnityEngine.UI;
using Oxenfree;

public class Radio : MonoBehaviour {

	/// <summary>
	/// Set by each Radio in Awake; RadioStation and RadioOpenTrigger check it for null before use.
	/// </summary>
	public static Radio	main;

	public Transform radioLocator;
	public Transform pivotPoint;
	public GameObject dial;
	public Image background;

	public AudioClip loopingStatic;
	public AudioClip switchOnSound;
	public AudioClip switchOffSound;
	public AudioClip sineWave;

	public AudioMixerSnapshot defaultMusic;
	public AudioMixerSnapshot oldTimeyMusic;

	public AudioMixer mixer;
	public AudioMixerGroup radioGroup;

	public float minAngle = -90f;
	public float maxAngle = 90f;
	/// <summary>
	/// One unit of detuning: a station is audible only while |frequency - station| / freqSpread is
	/// below 1, so at .2 it is heard within 0.2 either side.
	/// </summary>
	public float freqSpread = .2f;
	public float tuneSpeed = 6f;

	public List<AudioClip> tuningSounds = new List<AudioClip>();

	public bool cullDialObjects;

	public float _minFreq = 88f;
	public float _maxFreq = 108f;

	/// <summary>
	/// Stations this radio drives; each received its own AudioSource through Init when it was
	/// added.
	/// </summary>
	private List<RadioStation> _stations = new List<RadioStation>();

	private AudioSource _staticSource;

	private AudioSource _sineSource;

	private AudioSource _oneShotSource;

	public TextAsset rumbleTick;

	private bool _on;
	private float _f;
	private float _lastTunedTime;
	/// <summary>
	/// Seconds after the last tuning input during which isTuning stays true; also the lower bound
	/// of the random gap between tuning sounds.
	/// </summary>
	const float TUNING_DEAD_TIME = .35f;
	private float tuneSpeedGetter
	{
		get
		{
			return tuneSpeed;
		}
	}

	private RadioStation _currentRadioStation;

	private RadioStation _importantRadioStation;

	public bool isOn
	{
		get { return _on; }
	}
	public RadioStation currentRadioStation
	{
		get { return _currentRadioStation; }
	}

	public float currentStationProximity
	{
		get { return _currentStationProximity; }
	}

	/// <summary>
	/// -1 when no station is current; otherwise derived from the winning proximity score in
	/// UpdateStationsPlaying.
	/// </summary>
	private float _currentStationProximity = -1f;

	/// <summary>
	/// -1 when no important station was found, else that station's CalculateDistanceFactor result.
	/// </summary>
	private float _importantStationDistanceFactor = -1f;

	/// <summary>
	/// Countdown drained by tuning speed; a random tuning sound plays when it reaches zero.
	/// </summary>
	private float _nextTuningSound = 1f;
	public float currentFrequency
	{
		get { return _f; }
	}
	public bool isTuning
	{
		get { return (Time.time - _lastTunedTime < TUNING_DEAD_TIME); }
	}

	private bool _useControllerAudio;

	/// <summary>
	/// radioGroup is taken from MasterVolumeManager before LookForNewStations runs, so the
	/// per-station sources it creates route to that group, as do the three sources made below.
	/// </summary>
	private void Awake()
	{
		main = this;
		radioGroup = MasterVolumeManager.main.sfxRadio;
		_useControllerAudio = SettingToggle.GetSetting("controller_audio", false);
		_f = INITIAL_FREQ;
		// True only when an EnvFlashlightZTarget exists and reports NeedDuplicate; it doubles how
		// far LateUpdate places the radio along -Z.
		addOfset = FindObjectOfType<EnvFlashlightZTarget>() != null && FindObjectOfType<EnvFlashlightZTarget>().NeedDuplicate;
		LookForNewStations();

		_staticSource = gameObject.AddComponent<AudioSource>();
		_staticSource.clip = loopingStatic;
		_staticSource.volume = 0f;
		_staticSource.loop = true;
		_staticSource.outputAudioMixerGroup = radioGroup;

		_sineSource = gameObject.AddComponent<AudioSource>();
		_sineSource.clip = sineWave;
		_sineSource.volume = 0f;
		_sineSource.loop = true;
		_sineSource.outputAudioMixerGroup = radioGroup;

		_oneShotSource = gameObject.AddComponent<AudioSource>();
		_oneShotSource.volume = 1f;
		_oneShotSource.loop = false;
		_oneShotSource.outputAudioMixerGroup = radioGroup;

		background.enabled = false;

		dial.GetComponent<GlowingObject>().intensity = DIAL_BASE_GLOW;

		// Places the dial for the starting 97.1: (97.1 - 88) / 20 = 0.455 of the way from -90 to
		// 90, about -8.1 degrees with the default ranges.
		SetFrequency(_f);

		_dialGlow = dial.GetComponent<GlowingObject>();
		_dialGlow.intensity = 1f;
		_dialGlow.distance = 0f;
	}

	private void Start()
	{
		if (cullDialObjects)
		{
			CullDialObjects();
		}
	}

	/// <summary>
	/// Gives each RadioStation not yet in _stations a child AudioSource at the radio's origin,
	/// routed to radioGroup, then registers it; listed stations are skipped, so repeated calls add
	/// nothing twice.
	/// </summary>
	public void LookForNewStations()
	{
		foreach (RadioStation station in FindObjectsOfType<RadioStation>())
		{
			if (!_stations.Contains(station))
			{
				GameObject newObj = new GameObject("RadioAudio", new[] { typeof(AudioSource) });
				newObj.transform.parent = transform;
				newObj.transform.localPosition = Vector3.zero;
				newObj.GetComponent<AudioSource>().outputAudioMixerGroup = radioGroup;
				station.Init(newObj.GetComponent<AudioSource>());
				_stations.Add(station);
			}
		}
	}

	/// <summary>
	/// Drops listed stations that FindObjectsOfType no longer returns; removals are gathered first
	/// because removing from _stations inside its own foreach would throw.
	/// </summary>
	public void RemoveOldStations()
	{
		List<RadioStation> newStationsList = new List<RadioStation>(FindObjectsOfType<RadioStation>());
		List<RadioStation> stationsToRemove = new List<RadioStation>();
		foreach (RadioStation station in _stations)
		{
			if (!newStationsList.Contains(station))
			{
				stationsToRemove.Add(station);
			}
		}
		foreach (RadioStation station in stationsToRemove)
		{
			_stations.Remove(station);
		}
	}

	/// <summary>
	/// Shows only dial children whose world Z angle (reported as 0 to 360) is below 12 or above 352
	/// degrees and hides the rest; SetActive is called only when the state changes.
	/// </summary>
	private void CullDialObjects()
	{
		float a = 0f;
		foreach (Transform t in dial.transform)
		{
			a = t.eulerAngles.z;
			if (a < 12 || a > 352)
			{
				if (!t.gameObject.activeSelf)
				{
					t.gameObject.SetActive(true);
				}
			}
			else if (t.gameObject.activeSelf)
			{
				t.gameObject.SetActive(false);
			}
		}
	}

	private bool _posInit;

	private float _scale = 1f;

	private GlowingObject _dialGlow;

	private void LateUpdate()
	{
		if (cullDialObjects)
		{
			CullDialObjects();
		}

		if (pivotPoint != null)
		{
			// Target is 10 units along -Z from the pivot, or 20 with addOfset; the radio eases
			// toward it at deltaTime * 10 per frame and snaps there on its first frame.
			Vector3 posHere = pivotPoint.position - Vector3.forward * 10 * (addOfset ? 2 : 1);

			transform.position = Vector3.Lerp(transform.position, posHere, Time.deltaTime * 10);
			// Scale follows the orthographic camera size, so size 5 gives 0.004 times _scale.
			transform.localScale = Vector3.one * Camera.main.orthographicSize * 0.0008f * _scale;

			if (!_posInit)
			{
				transform.position = posHere;
				_posInit = true;
			}
		}

		if (_dialGlow == null)
		{
			_dialGlow = dial.GetComponent<GlowingObject>();
		}

		if (_on)
		{
			Color outColor = Color.white;
			if (_importantRadioStation != null)
			{
				if (_importantRadioStation.stationType != RadioStationType.Basic)
				{
					// In importation booster lerped by the normalized distance to the station
					float f = DIAL_BASE_GLOW + Mathf.Clamp01(_importantStationDistanceFactor) * 0.25f;

					// Add the base on the normalized tuning started from 1 on the freq
					if (_importantRadioStation == _currentRadioStation)
					{
						f += Mathf.Clamp01(_currentStationProximity) * _importantRadioStation.intensityAdd;
					}

					// Colour moves from white toward the station's glow colour by its distance
					// factor; a Ghost station at factor 1 tuned exactly gives f = 1.5 + 0.25 + 2 =
					// 3.75, so glow distance eases toward 2.25.
					Color col = Color.Lerp(Color.white, _importantRadioStation.glowColor, _importantStationDistanceFactor);

					_dialGlow.color = Color.Lerp(_dialGlow.color, col, Time.deltaTime * 5);
					_dialGlow.intensity = Mathf.Lerp(_dialGlow.intensity, f, Time.deltaTime * 5);
					_dialGlow.distance = Mathf.Lerp(_dialGlow.distance, f - DIAL_BASE_GLOW, Time.deltaTime * 5);
				}
			}
			else
			{
				// No important station: glow eases back to white at base intensity with zero
				// spread.
				_dialGlow.color = Color.Lerp(_dialGlow.color, Color.white, Time.deltaTime * 8);
				_dialGlow.intensity = Mathf.Lerp(_dialGlow.intensity, DIAL_BASE_GLOW, Time.deltaTime * 8);
				_dialGlow.distance = Mathf.Lerp(_dialGlow.distance, 0f, Time.deltaTime * 8);
			}

			UpdateVibration();
		}
		else
		{
			// Radio off: glow drifts to white and a dimmer 0.5 intensity.
			_dialGlow.color = Color.Lerp(_dialGlow.color, Color.white, Time.deltaTime * 10);
			if (_dialGlow.intensity != 0.5f)
			{
				_dialGlow.intensity = Mathf.Lerp(_dialGlow.intensity, 0.5f, Time.deltaTime * 15);
			}
		}

		// A subtitle is wanted only while the current station's proximity is above 0.1; the shown
		// one is swapped only when the wanted string changes, the old one hiding and being
		// destroyed a second later.
		string nextSubtitle = "";
		if (_currentRadioStation != null && _currentStationProximity > 0.1f)
		{
			nextSubtitle = _currentRadioStation.currentSubtitle;
		}

		if (nextSubtitle != _currentSubtitleString)
		{
			if (_currentSubtitle != null)
			{
				_currentSubtitle.Hide(false, 0f);
				Destroy(_currentSubtitle.gameObject, 1);
			}

			if (!string.IsNullOrEmpty(nextSubtitle))
			{
				if (SettingToggle.GetSetting("subtitles_on", StaticScriptCommands.IsMobilePlatform()))
				{
					_currentSubtitle = Instantiate(GlobalValueManager.main.defaultSubtitle);
					// One decimal in invariant culture, then a decimal comma for the listed
					// languages, so 97.1 becomes 97,1.
					string _frq = _currentRadioStation.frequency.ToString("0.0", CultureInfo.InvariantCulture);
					switch (Dialog.textLanguage)
					{
						case SystemLanguage.Polish:
						case SystemLanguage.German:
						case SystemLanguage.French:
						case SystemLanguage.Danish:
						case SystemLanguage.Dutch:
						case SystemLanguage.Belarusian:
						case SystemLanguage.Finnish:
						case SystemLanguage.Swedish:
						case SystemLanguage.Turkish:
						case SystemLanguage.Vietnamese:
						case SystemLanguage.Greek:
						case SystemLanguage.Russian:
						case SystemLanguage.Ukrainian:
						case SystemLanguage.Czech:
						case SystemLanguage.Hungarian:
						case SystemLanguage.Portuguese:
						case SystemLanguage.Indonesian:
						case SystemLanguage.Norwegian:
						case SystemLanguage.Italian:
						case SystemLanguage.Romanian:
						case SystemLanguage.Spanish:
							_frq = _frq.Replace('.', ',');
							break;
					}
					Color clr = _currentRadioStation.glowColor;
					string _charString = Speaker.GetCharacterString(_frq, clr);
					_currentSubtitle.Show(LocalizationReference.GetMain("Stations").Translate(nextSubtitle, Dialog.textLanguage), _charString, _currentRadioStation.currentSubtitleDuration, false, clr);
				}
			}
			// Recorded even when subtitles are switched off, so the setting is checked again only
			// on the next change.
			_currentSubtitleString = nextSubtitle;
		}
	}

	/// <summary>
	/// Ignored when already on. Starts the static and sine loops with the sine muted, then
	/// recomputes dial, stations and important station at once; _timeOn gives UpdateVibration one
	/// second before it stops vibration when no station is current.
	/// </summary>
	private void TurnOn()
	{
		if (!_on)
		{
			_on = true;
			_timeOn = Time.time;
			_sineSource.volume = 0f;
			_staticSource.Play();
			_sineSource.Play();

			_oneShotSource.clip = switchOnSound;
			_oneShotSource.Play();
			
			background.enabled = true;

			SetFrequency(_f);
			UpdateStationsPlaying(_f);
			UpdateImportantStation();

			_dialGlow.intensity = 5f;
			_dialGlow.distance = .5f;

			oldTimeyMusic.TransitionTo(0.25f);
		}
	}

	/// <summary>
	/// Pauses every station so each records its pause time, restores Music_Volume to 0 dB and stops
	/// the loops; UpdateVibration then runs even if the radio was already off, and stops vibration.
	/// </summary>
	private void TurnOff()
	{
		if (_on)
		{
			_on = false;

			// Set all stations off
			foreach (RadioStation station in _stations)
			{
				station.Pause();
			}

			background.enabled = false;
			defaultMusic.TransitionTo(0.25f);

			_staticSource.Stop();
			_sineSource.Stop();

			_oneShotSource.clip = switchOffSound;
			_oneShotSource.Play();

			mixer.SetFloat("Music_Volume", 0f);
		}

		UpdateVibration();
	}

	public const float INITIAL_FREQ = 97.1f;
	bool addOfset = false;

	const float DIAL_BASE_GLOW = 1.5f;


	private Subtitle _currentSubtitle;

	private void PlayRandomTuningSound()
	{
		if (tuningSounds.Count > 0)
		{
			_staticSource.PlayOneShot(tuningSounds[Random.Range(0, tuningSounds.Count)], 2f);
		}
	}

	/// <summary>
	/// The push is proportional to the remaining gap, so the approach slows as it closes: 2 MHz
	/// away at speed 0.5 gives dir.x 1.
	/// </summary>
	public void TuneTowards(float station, float speed)
	{
		Tune(new Vector2((station - _f) * speed, 0f));
	}

	public void Tune(Vector2 dir)
	{
		if (_on)
		{
			// Inputs within ±0.01 move nothing, but stations are still re-evaluated below, so
			// listener movement takes effect while the knob is still.
			if (Mathf.Abs(dir.x) > .01f)
			{
				float _amt;
				if (ControlModeManager.main.controlMode == ControlMode.Touch)
				{
					_amt = MathExtensions.MovementWithDeadZone(dir.x, .1f, 3);
				}
				else
				{
					_amt = MathExtensions.MovementWithDeadZone(dir.x, .1f, 1);

				}
				// Change is per second: with _amt 1 and tuneSpeed 6, one frame at 60 fps moves 0.1
				// MHz. Touch mode passes 3 instead of 1 to MovementWithDeadZone.
				ChangeFrequency(_amt * Time.deltaTime * (tuneSpeedGetter));
				_lastTunedTime = Time.time;
				// Tuning sounds need |_amt| above 0.3; the countdown drains faster with faster
				// tuning and restarts at a random 0.35 to 0.75.
				if (Mathf.Abs(_amt) > 0.3f)
				{
					_nextTuningSound -= Mathf.Abs(_amt) * Time.deltaTime;
					if (_nextTuningSound <= 0)
					{
						PlayRandomTuningSound();
						_nextTuningSound = Random.Range(TUNING_DEAD_TIME, 0.75f);
					}
				}
			}

			UpdateStationsPlaying(_f);
			UpdateImportantStation();
		}
	}

	public void OnDestroy()
	{
		StaticScriptCommands.StopVibration();
	}

	/// <summary>
	/// Runs each LateUpdate while on, and from TurnOff. Strength is proximity less up to 0.03 of
	/// random jitter, times a per-type amount, so a Ghost station at proximity 1 vibrates between
	/// 0.388 and 0.4.
	/// </summary>
	public void UpdateVibration()
	{
		if (!_on)
		{
			StaticScriptCommands.StopVibration();
			return;
		}

		if (Time.timeScale <= Mathf.Epsilon)
		{
			StaticScriptCommands.StopVibration();
		}

		if (_currentRadioStation == null)
		{
			if (Time.time - _timeOn > 1)
			{
				StaticScriptCommands.StopVibration();
			}
		}
		else
		{
			float amt = 0f;

			switch (_currentRadioStation.stationType)
			{
				case RadioStationType.Basic:
					amt = .05f;
					break;
				case RadioStationType.Ghost:
					amt = .4f;
					break;
				case RadioStationType.Military:
					amt = .25f;
					break;
				case RadioStationType.Tour:
					amt = .1f;
					break;
				case RadioStationType.Important:
					amt = .1f;
					break;
			}
			
			if ((Time.timeScale > .1f))
			{
                StaticScriptCommands.ControllerVibrate(Mathf.Clamp01(_currentStationProximity - (Random.value * .03f)) * amt, 1, 1, 0, 0);
			}
			else
			{
				StaticScriptCommands.StopVibration();
			}
		}
	}

	float _timeOn;

	float _scrollTuneSpeed;

	/// <summary>
	/// Scroll input accumulates into _scrollTuneSpeed, which keeps moving the frequency on every
	/// call and, without input, decays toward zero by deltaTime / 10 per call; the change is not
	/// scaled by deltaTime.
	/// </summary>
	public void TuneScroll(Vector2 dir)
	{
		if (_on)
		{
			float _amt;
			if (Mathf.Abs(dir.x) > .0001f)
			{
				_scrollTuneSpeed += dir.x;
			}
			else
			{
				_scrollTuneSpeed = Mathf.MoveTowards(_scrollTuneSpeed, 0, Time.deltaTime / 10f);
			}
			_amt = _scrollTuneSpeed;
			ChangeFrequency(_amt * tuneSpeed);
			_lastTunedTime = Time.time;
			if (Mathf.Abs(_amt) > 0.3f)
			{
				_nextTuningSound -= Mathf.Abs(_amt) * Time.deltaTime;
				if (_nextTuningSound <= 0)
				{
					PlayRandomTuningSound();
					_nextTuningSound = Random.Range(TUNING_DEAD_TIME, 0.75f);
				}
			}
			UpdateStationsPlaying(_f);
			UpdateImportantStation();
		}
	}

	/// <summary>
	/// Applies dir.x * tuneSpeed directly, with no dead zone or deltaTime, so callers pass a
	/// per-call amount.
	/// </summary>
	public void TuneRaw(Vector2 dir)
	{
		if (_on)
		{
			float _amt;
			_amt = dir.x;
			ChangeFrequency(_amt * tuneSpeed);
			_lastTunedTime = Time.time;
			if (Mathf.Abs(_amt) > 0.3f)
			{
				_nextTuningSound -= Mathf.Abs(_amt) * Time.deltaTime;
				if (_nextTuningSound <= 0)
				{
					PlayRandomTuningSound();
					_nextTuningSound = Random.Range(TUNING_DEAD_TIME, 0.75f);
				}
			}
			UpdateStationsPlaying(_f);
			UpdateImportantStation();
		}
	}

	/// <summary>
	/// Clamps to the band before storing, so out-of-range requests pin the dial at minAngle or
	/// maxAngle.
	/// </summary>
	public void SetFrequency(float freq)
	{
		freq = Mathf.Clamp(freq, _minFreq, _maxFreq);
		_f = freq;
		Vector3 ea = dial.transform.eulerAngles;
		ea.z = Mathf.Lerp(minAngle, maxAngle, Mathf.InverseLerp(_minFreq, _maxFreq, freq));
		dial.transform.eulerAngles = ea;
	}

	public void ChangeFrequency(float delta)
	{
		float freqHere = _f + delta;
		SetFrequency(freqHere);
	}

	/// <summary>
	/// Picks the active non-Basic station with the highest distance factor. The first pass skips
	/// FlatValue stations; if none scores above 0, it runs once more with them included, and if
	/// that also fails the factor becomes -1. The second pass returns instead of recursing, so the
	/// recursion is one level deep.
	/// </summary>
	public void UpdateImportantStation(bool allowConstantDistances = false)
	{
		float closestDistanceFactor = -1f;
		RadioStation closestStation = null;

		foreach (RadioStation s in _stations)
		{
			if (!allowConstantDistances && s.falloffType == RadioStation.RadioStationFalloffType.FlatValue)
				continue;
			if (s.isActive && s.stationType != RadioStationType.Basic)
			{
				float f = s.CalculateDistanceFactor(radioLocator.position);
				if (f > closestDistanceFactor)
				{
					closestStation = s;
					closestDistanceFactor = f;
				}
			}
		}

		_importantRadioStation = closestDistanceFactor > 0f ? closestStation : null;

		if (_importantRadioStation != null)
		{
			_importantStationDistanceFactor = closestDistanceFactor;
		}
		else
		{
			if (allowConstantDistances)
			{
				_importantStationDistanceFactor = -1f;
				return;
			}
			UpdateImportantStation(true);
		}
	}

	/// <summary>
	/// Scores each active station with CalculateProximityFactor and keeps the highest, while
	/// SetNormalizedFreqDist sets each station's volume and plays or pauses it; inactive stations
	/// get 100 so they pause.
	/// </summary>
	public void UpdateStationsPlaying(float frq)
	{
		float closestDistanceFactor = 0f;
		RadioStation closestStation = null;
		foreach (RadioStation s in _stations)
		{
			if (s.isActive)
			{
				// Will only return null if there are no radio stations
				float newVal = Mathf.Abs(frq - s.frequency) / freqSpread;
				float pf = s.CalculateProximityFactor(newVal, radioLocator.position);
				if (pf > closestDistanceFactor)
				{
					closestStation = s;
					closestDistanceFactor = pf;
				}

				s.SetNormalizedFreqDist(newVal, radioLocator.position);
			}
			else
			{
				s.SetNormalizedFreqDist(100, radioLocator.position);
			}
		}

		// closestDistanceFactor starts at 0 and only rises, so closestStation stays null unless
		// some station scored above 0.
		_currentRadioStation = closestDistanceFactor > -1f ? closestStation : null;

		// Music ducks as a station comes in: score 0 leaves 0 dB, 0.875 gives -70 dB and 1 gives
		// -80 dB.
		mixer.SetFloat("Music_Volume", Mathf.Lerp(-80f, 0f, 1 - closestDistanceFactor));

		if (_currentRadioStation != null)
		{
			// Worked values: score 1 gives 1, and 0.875 gives sqrt(0.84375), about 0.92.
			_currentStationProximity = Mathf.Sign(closestDistanceFactor) * Mathf.Sqrt(Mathf.Abs(closestDistanceFactor * 1.25f - 0.25f));
		}
		else
		{
			_currentStationProximity = -1f;
		}

		float d = 1.0f;
		if (_currentRadioStation != null)
		{
			d = Mathf.Abs(frq - _currentRadioStation.frequency) / freqSpread;
		}

		// Static falls with the square of the score: 0.125 with no station, about 0.002 at 0.875.
		_staticSource.volume = (1-closestDistanceFactor) * (1-closestDistanceFactor) / 8f;
		// The sine sounds only for 0.25 < d < 1 and is loudest near d = 0.625 (about 0.15); d =
		// 0.5 gives volume 0.125 and pitch 0.625. With no station d is 1, so it is silent.
		_sineSource.pitch = 10 * (d-0.25f) * (d-0.25f);
		_sineSource.volume = Mathf.Sqrt(Mathf.Clamp01(Mathf.Min(d - 0.25f, 1f - d))) / 4;
	}

	private string _currentSubtitleString = "";
}
