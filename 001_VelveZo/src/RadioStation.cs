/*
 * Models one station on the radio. Radio hands it an AudioSource through Init, then calls
 * SetNormalizedFreqDist after each tuning change; that sets its volume from frequency gap and
 * listener distance and starts or pauses playback. Clips advance in order, wrapping back to index
 * amountToNotReplay, or at random. While paused, a time stamp lets unordered stations resume as if
 * they had kept playing, unless they follow a synced source. Subtitles are looked up by clip index
 * and playhead time, and enabling or disabling the component makes Radio.main rescan its stations.
 */
using UnityEngine;
using System.Collections.Generic;

public class RadioStation : MonoBehaviour {

	public enum RadioStationEncodingType
	{
		AM,
		FM,
	}

	public enum RadioStationFalloffType
	{
		FlatValue,
		Distance,
	}

	[System.Serializable]
	public class RadioSubtitle
	{
		public int clipIndex;
		public float subStart;
		public float subEnd = 30;
		[TextArea]
		public string subtitle = "";
	}

	[SerializeField] private List<AudioClip> clips;

	private bool _active = true;

	public bool beginActive = true;
	[Range(50f, 170.0f)] public float frequencyFM = 88.0f;
	[Range(50f, 164.0f)] public float frequencyAM = 53.0f;
	public RadioStationEncodingType encodingType = RadioStationEncodingType.FM;
	public RadioStationFalloffType falloffType = RadioStationFalloffType.Distance;
	/// <summary>
	/// Used in place of listener distance for FlatValue stations; 0 counts as nearest.
	/// </summary>
	[Range(0f, 1f)] public float distanceFactor;
	public float minDistance = 10;
	public float maxDistance = 30;
	[Range(0f, 1f)] public float volumeMultiplier = 1;

	public RadioParticle radioParticlePrefab;

	public RadioStationType stationType = RadioStationType.Basic;

	/// <summary>
	/// -1 until a clip is chosen; ordered stations move to 0 on their first advance.
	/// </summary>
	private int _currentAudioClipIndex = -1;

	public List<RadioSubtitle> subtitles = new List<RadioSubtitle>();

	private AudioSource _source;

	private AudioSource _syncedSource;

	/// <summary>
	/// Time.time of the last pause; UpdateTimeAndPlay adds the time since then to the playhead.
	/// </summary>
	private float _timePaused = -1;

	[CharacterReference] public string particleFollowCharacterID = "";

	/// <summary>
	/// Added to the dial glow when this station is both important and tuned: 2 for Ghost, 1.5 for
	/// Military and Tour, 1 otherwise.
	/// </summary>
	public float intensityAdd
	{
		get
		{
			float f = 1;
			switch (stationType)
			{
				case RadioStationType.Ghost:
					f = 2;
					break;
				case RadioStationType.Military:
					f = 1.5f;
					break;
				case RadioStationType.Tour:
					f = 1.5f;
					break;
			}
			return f;
		}
	}

	public bool isActive
	{
		get
		{
			return _active;
		}
		// Deactivating a station that has a source stops it outright, whereas Pause keeps its
		// position.
		set
		{
			if (_active && !value && _source != null)
			{
				_source.Stop();
			}
			_active = value;
		}
	}

	public bool ordered = false;

	public int amountToNotReplay;

	private AudioClip currentClip
	{
		get
		{
			if (clips.Count == 0) return null;
			if (_currentAudioClipIndex < 0)
			{
				return null;
			}
			return clips[_currentAudioClipIndex];
		}
	}

	public Color glowColor
	{
		get
		{
			Color clr = Color.white;
			switch (stationType)
			{
				case RadioStationType.Tour:
					clr = new Color(0.5f, 1f, 0.5f);
					break;
				case RadioStationType.Ghost:
					clr = new Color(1f, 0.5f, 0.5f);
					break;
				case RadioStationType.Military:
					clr = new Color(0.5f, .5f, 1f);
					break;
			}
			return clr;
		}
	}

	public float frequency
	{
		get
		{
			return encodingType == RadioStationEncodingType.AM ? frequencyAM : frequencyFM;
		}
	}

	public bool isPlaying
	{
		get
		{
			return _source.isPlaying;
		}
	}

	public void Init(AudioSource src)
	{
		// A station found again after it was removed gets a new source; its old one is let go.
		if (_source != null)
		{
			Destroy(_source.gameObject);
		}
		_source = src;
		_source.loop = false;
		// Ordered stations leave the index at -1 here, so their clip is null until
		// UpdateTimeAndPlay advances to clip 0.
		if (!ordered)
		{
			SetNextClipIndex();
		}
		_source.clip = currentClip;
		_source.volume = 0f;
		_source.bypassReverbZones = true;
		_source.playOnAwake = false;
		_source.Stop();

		if (!ordered && currentClip != null)
		{
			if (_syncedSourceIsValid)
			{
				_source.time = _syncedSource.time;
			}
			else
			{
				// Unordered stations start at a random point between 0.1 s and the smaller of 20 s
				// and half the clip, and go on from there as if paused now.
				_source.time = Random.Range(0.1f, Mathf.Min(20, currentClip.length/2));
				_timePaused = Time.time;
			}
		}

		// Play is called in SetNormalizedFreqDist if need be based on frequency and lets us set positions correctly.

		isActive = beginActive;
	}

	/// <summary>
	/// Needs _source.clip set, since its length is read; a synced source past this clip's length is
	/// ignored.
	/// </summary>
	private bool _syncedSourceIsValid
	{
		get
		{
			return _syncedSource != null && _syncedSource.isPlaying && _syncedSource.time <= _source.clip.length;
		}
	}

	/// <summary>
	/// First subtitle entry for the current clip whose window contains the playhead, ends included;
	/// empty when not playing or nothing matches.
	/// </summary>
	public string currentSubtitle
	{
		get
		{
			if (!isPlaying)
			{
				return "";
			}

			foreach (RadioSubtitle s in subtitles)
			{
				if (s.clipIndex == _currentAudioClipIndex)
				{
					if (s.subStart <= _source.time && s.subEnd >= _source.time)
					{
						return s.subtitle;
					}
				}
			}
			return "";
		}
	}

	/// <summary>
	/// Window length of the entry currentSubtitle would find, or 1 as the fallback.
	/// </summary>
	public float currentSubtitleDuration
	{
		get
		{
			if (!isPlaying) return 1;

			foreach (RadioSubtitle s in subtitles)
			{
				if (s.clipIndex == _currentAudioClipIndex)
				{
					if (s.subStart <= _source.time && s.subEnd >= _source.time)
					{
						return s.subEnd - s.subStart;
					}
				}
			}
			return 1;
		}
	}

	public void OnEnable()
	{
		if (Radio.main != null)
		{
			Radio.main.LookForNewStations();
		}
	}

	public void OnDisable()
	{
		if (Radio.main != null)
		{
			Radio.main.RemoveOldStations();
		}
	}

	/// <summary>
	/// Advances the playhead by the time since the last pause: paused at Time.time 12 with time 40
	/// and resumed at 15 gives 43. Within 0.1 s of the end, or with no clip, it moves to the next
	/// clip and starts from 0 or the synced time. Ordered stations never have time set here and
	/// resume from the source's own position.
	/// </summary>
	private void UpdateTimeAndPlay()
	{
		var newTime = _source.time + Time.time - _timePaused;
		_timePaused = Time.time;

		if (_source.clip == null || newTime >= _source.clip.length - 0.1f)
		{
			SetNextClipIndex();

			_source.clip = currentClip;
			if (currentClip != null && !ordered)
			{
				if (_syncedSourceIsValid)
				{
					_source.time = _syncedSource.time;
				}
				else
				{
					_source.time = 0;
				}
			}

			_source.Play();
		}
		else
		{
			if (!ordered)
			{
				if (_syncedSourceIsValid)
				{
					_source.time = _syncedSource.time;
				}
				else
				{
					_source.time = newTime;
				}
			}

			_source.Play();
		}
	}

	public void SetSyncedSource(AudioSource source)
	{
		_syncedSource = source;
	}

	public void ClearSyncedSource()
	{
		_syncedSource = null;
	}

	private void SetNextClipIndex()
	{
		if (ordered)
		{
			// Wraps to amountToNotReplay clamped into the clip range: with 5 clips and 2, the
			// order is 0,1,2,3,4, then 2,3,4 repeating.
			var notReplayAmt = Mathf.Clamp(amountToNotReplay, 0, clips.Count - 1);
			_currentAudioClipIndex++;
			if (_currentAudioClipIndex >= clips.Count)
			{
				_currentAudioClipIndex = notReplayAmt;
			}
		}
		else
		{
			// This adds a range between 0 and count - 1;
			_currentAudioClipIndex = Random.Range(0, clips.Count);
		}
	}

	/// <summary>
	/// 0 while the component or its object is inactive. Distance falloff is 0 inside minDistance
	/// and 1 beyond maxDistance, so with 10 and 30 a listener 20 away gets 0.5 and an exact tune
	/// scores 0.5. The cubic stays high near the tuned frequency and drops steeply toward one
	/// spread.
	/// </summary>
	public float CalculateProximityFactor(float freqDiffFactor, Vector3 listenerPos)
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return 0;
		}

		float distFactor = distanceFactor;
		if (falloffType == RadioStationFalloffType.Distance)
		{
			distFactor = Mathf.Clamp01(Mathf.InverseLerp(minDistance, maxDistance, (listenerPos - transform.position).magnitude));
		}

		return (1 - distFactor) * (1 - freqDiffFactor * freqDiffFactor * freqDiffFactor);
	}

	public float CalculateDistanceFactor(Vector3 listenerPos)
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return 0;
		}

		float distFactor = 1 - distanceFactor;
		if (falloffType == RadioStationFalloffType.Distance)
		{
			// Distance factor is 1 inside minDistance and 0 beyond maxDistance. A FlatValue
			// station returns 1 minus its fixed distanceFactor, its falloff as above.
			distFactor = 1 - Mathf.Clamp01(Mathf.InverseLerp(minDistance, maxDistance, (listenerPos - transform.position).magnitude));
		}
		return distFactor;
	}

	/// <summary>
	/// Only gaps under one freqSpread on an active station play; otherwise the station pauses if it
	/// is playing.
	/// </summary>
	public void SetNormalizedFreqDist(float freqDiffFactor, Vector3 listenerPos)
	{
		if (freqDiffFactor < 1 && isActive)
		{
			freqDiffFactor = Mathf.Clamp01(freqDiffFactor);

			float proximityFactor = CalculateProximityFactor(freqDiffFactor, listenerPos);

			_source.volume = proximityFactor * volumeMultiplier;
			

			if (_source != null && !_source.isPlaying)
			{
				// A zero playhead with time passed since the last pause clears the clip, which
				// sends UpdateTimeAndPlay into its next-clip branch.
				if (_source.time <= 0 && Time.time > _timePaused)
				{
					_source.clip = null;
				}
				UpdateTimeAndPlay();
			}

			if (!_source.isPlaying)
			{
				UpdateTimeAndPlay();
			}
		}
		else
		{
			if (_source.isPlaying)
			{
				Pause();
			}
		}
	}

	/// <summary>
	/// Records the pause time used later to advance the playhead, and mutes before pausing.
	/// </summary>
	public void Pause()
	{
		_timePaused = Time.time;
		_source.volume = 0f;
		_source.Pause();
	}

	/// <summary>
	/// Distance stations draw spheres at minDistance (or a tinted radius 1 when minDistance is
	/// below 1) and at maxDistance; FlatValue stations draw eight radial lines whose opacity falls
	/// as distanceFactor rises.
	/// </summary>
	void OnDrawGizmos()
	{
		if (falloffType == RadioStationFalloffType.Distance)
		{
			if (minDistance >= 1)
			{
				Gizmos.color = new Color(0, 0, 0.8f, 0.25f);
				Gizmos.DrawWireSphere(transform.position, minDistance);
			}
			else
			{
				Gizmos.color = Color.Lerp(new Color(0, 0, 0.8f, 0.25f), new Color(.5f, .5f, .9f, 0.1f), (1 - minDistance) / (maxDistance - minDistance));
				Gizmos.DrawWireSphere(transform.position, 1);
			}
			Gizmos.color = new Color(.5f, .5f, .9f, 0.25f);
			Gizmos.DrawWireSphere(transform.position, maxDistance);
		}
		else if (falloffType == RadioStationFalloffType.FlatValue)
		{
			for (float r = 0; r < Mathf.PI * 2; r += 0.25f * Mathf.PI)
			{
				Gizmos.color = new Color(1, 1, 1, 1-distanceFactor);
				Vector3 v = new Vector3(Mathf.Cos(r), Mathf.Sin(r), 0);
				v = v.normalized;
				Gizmos.DrawLine(transform.position + v * 2, transform.position + v * 5);
			}
		}
	}
}
