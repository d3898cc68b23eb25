// Stand-in for Unity's audio classes (AudioSource, AudioClip, AudioListener, AudioMixer...): they keep their state; no sound is played.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        // Public fields so a JSON asset {"fields": {"length": 2.0}} fills them.
        public float length;
        public int frequency = 44100;
        public int channels = 1;
        public AudioClipLoadType loadType = AudioClipLoadType.DecompressOnLoad;
        public bool preloadAudioData = true;
        [NonSerialized] AudioDataLoadState _loadState = AudioDataLoadState.Loaded;

        public int samples => (int)(length * frequency);
        public AudioDataLoadState loadState => _loadState;
        public bool LoadAudioData() { _loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { _loadState = AudioDataLoadState.Unloaded; return true; }

        // Placeholder sound is silence.
        public bool GetData(float[] data, int offsetSamples)
        {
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
        public bool mute;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        public float spatialBlend;
        public int priority = 128;
        public bool ignoreListenerPause;
        public bool ignoreListenerVolume;
        public bool bypassReverbZones;

        [NonSerialized] bool _playing, _paused;
        [NonSerialized] float _time, _delay;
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
            _playing = true; _paused = false; _delay = 0f;
        }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            _playing = true; _paused = false; _delay = Mathf.Max(0f, delay);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            _oneShots.Add(clip.length);
        }

        public void Stop()
        {
            _playing = false; _paused = false; _time = 0f; _delay = 0f;
            _oneShots.Clear();
        }

        public void Pause() { if (_playing) _paused = true; }
        public void UnPause() { _paused = false; }

        public void GetOutputData(float[] samples, int channel) { if (samples != null) Array.Clear(samples, 0, samples.Length); }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { if (samples != null) Array.Clear(samples, 0, samples.Length); }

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
            if (_delay > 0f) { _delay -= dt; return; }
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

    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        static float _volume = 1f;
        public static float volume { get => _volume; set => _volume = value; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] Dictionary<string, float> _floatsD;
        Dictionary<string, float> _floats => _floatsD ??= new Dictionary<string, float>();
        [NonSerialized] List<AudioMixerSnapshot> _snapshotsL;
        List<AudioMixerSnapshot> _snapshots => _snapshotsL ??= new List<AudioMixerSnapshot>();
        [NonSerialized] List<AudioMixerGroup> _groupsL;
        List<AudioMixerGroup> _groups => _groupsL ??= new List<AudioMixerGroup>();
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

        public bool ClearFloat(string name) => name != null && _floats.Remove(name);

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            foreach (var s in _snapshots) if (s.name == name) return s;
            var snap = new AudioMixerSnapshot { audioMixer = this };
            snap.name = name;
            _snapshots.Add(snap);
            return snap;
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var r = new List<AudioMixerGroup>();
            foreach (var g in _groups) if (subPath == null || g.name.Contains(subPath)) r.Add(g);
            return r.ToArray();
        }

        internal void Register(AudioMixerGroup g) { if (!_groups.Contains(g)) _groups.Add(g); }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null || snapshots.Length == 0) return;
            int best = 0;
            for (int i = 1; i < snapshots.Length && weights != null && i < weights.Length; i++)
                if (weights[i] > weights[best]) best = i;
            currentSnapshot = snapshots[best];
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
                m_AudioMixer.Register(this);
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
            if (m_AudioMixer != null) m_AudioMixer.currentSnapshot = this;
        }
    }
}
