// Stand-in for Unity's audio classes (AudioSource, AudioClip, AudioListener, AudioMixer...): they keep their state; no sound is played.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }

    public sealed class AudioClip : Object
    {
        // Public fields so a JSON asset {"fields": {"length": 2.0}} fills them.
        public float length;
        public int frequency = 44100;
        public int channels = 1;
        public AudioClipLoadType loadType = AudioClipLoadType.DecompressOnLoad;

        public int samples => (int)(length * frequency);

        // Placeholder sound is silence.
        public bool GetData(float[] data, int offsetSamples)
        {
            // The offsetSamples argument is ignored and the whole array is zeroed, while Unity
            // reads the clip's samples starting at that offset.
            if (data == null) return false;
            Array.Clear(data, 0, data.Length);
            return true;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var c = new AudioClip { channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
            c.name = name;
            return c;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        public float spatialBlend;
        public bool ignoreListenerPause;
        public bool bypassReverbZones;

        [NonSerialized] bool _playing, _paused;
        [NonSerialized] float _time;
        [NonSerialized] List<float> _oneShotsList;
        List<float> _oneShots => _oneShotsList ??= new List<float>();

        public bool isPlaying => (_playing && !_paused) || _oneShots.Count > 0;

        public float time
        {
            get => _time;
            set => _time = Mathf.Max(0f, value);
        }

        public int timeSamples
        {
            get => clip == null ? 0 : (int)(_time * clip.frequency);
            set => _time = clip == null || clip.frequency == 0 ? 0f : (float)value / clip.frequency;
        }

        public void Play()
        {
            if (clip == null) return;
            _playing = true; _paused = false;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            // Only the clip's length is recorded and volumeScale is ignored, while Unity plays the
            // clip once at volume times volumeScale.
            _oneShots.Add(clip.length);
        }

        public void Stop()
        {
            _playing = false; _paused = false; _time = 0f;
            _oneShots.Clear();
        }

        public void Pause() { if (_playing) _paused = true; }

        void Awake()
        {
            if (playOnAwake && clip != null) Play();
        }

        // Advances playback with real (unscaled) time, scaled by pitch, as audio ignores Time.timeScale.
        void Update()
        {
            if (AudioListener.pause && !ignoreListenerPause) return;
            float dt = Time.unscaledDeltaTime;
            for (int i = _oneShots.Count - 1; i >= 0; i--)
            {
                _oneShots[i] -= dt * Mathf.Abs(pitch);
                if (_oneShots[i] <= 0f) _oneShots.RemoveAt(i);
            }
            if (!_playing || _paused) return;
            if (clip == null) { _playing = false; _time = 0f; return; }
            _time += dt * pitch;
            if (_time >= clip.length)
            {
                if (loop && clip.length > 0f) _time %= clip.length;
                else { _playing = false; _time = 0f; }
            }
            else if (_time < 0f) _time = 0f;
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [NonSerialized] Dictionary<string, float> _floatsD;
        Dictionary<string, float> _floats => _floatsD ??= new Dictionary<string, float>();
        [NonSerialized] List<AudioMixerSnapshot> _snapshotsL;
        List<AudioMixerSnapshot> _snapshots => _snapshotsL ??= new List<AudioMixerSnapshot>();
        [NonSerialized] internal AudioMixerSnapshot currentSnapshot;

        public bool SetFloat(string name, float value)
        {
            if (name == null) return false;
            _floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            return name != null && _floats.TryGetValue(name, out value);
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            foreach (var s in _snapshots) if (s.name == name) return s;
            // An unknown name gives a new snapshot, which is added to this mixer. Unity returns
            // null for a snapshot the mixer does not contain.
            var snap = new AudioMixerSnapshot { audioMixer = this };
            snap.name = name;
            _snapshots.Add(snap);
            return snap;
        }
    }

    public class AudioMixerGroup : Object
    {
        [SerializeField] AudioMixer m_AudioMixer;

        public AudioMixer audioMixer
        {
            get
            {
                if (m_AudioMixer == null) { m_AudioMixer = new AudioMixer(); m_AudioMixer.name = name; }
                return m_AudioMixer;
            }
        }
    }

    public class AudioMixerSnapshot : Object
    {
        [SerializeField] AudioMixer m_AudioMixer;
        public AudioMixer audioMixer { get => m_AudioMixer; internal set => m_AudioMixer = value; }

        public void TransitionTo(float timeToReach)
        {
            // The switch is immediate and timeToReach is ignored. Unity blends the mixer's
            // parameters towards this snapshot over that many seconds.
            if (m_AudioMixer != null) m_AudioMixer.currentSnapshot = this;
        }
    }
}
