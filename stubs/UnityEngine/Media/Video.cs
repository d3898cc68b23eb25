// Stand-in for Unity's VideoPlayer and VideoClip: keeps play state and advances time with frames; decodes and shows nothing.
using System;

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoClip : Object
    {
        // Public fields so a JSON asset {"fields": {...}} fills them.
        public double length;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoSource source;
        public string url = "";
        [SerializeField] VideoClip m_Clip;
        public bool playOnAwake = true;
        public bool isLooping;
        public float playbackSpeed = 1f;
        public RenderTexture targetTexture;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.Direct;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;

        [NonSerialized] bool _playing, _prepared, _startedRaised;
        [NonSerialized] double _time;
        [NonSerialized] AudioSource[] _targets;

        public VideoClip clip
        {
            get => m_Clip;
            set { m_Clip = value; _prepared = false; _time = 0; }
        }

        public bool isPlaying => _playing;
        public double length => m_Clip != null ? m_Clip.length : 0.0;

        bool HasSource => source == VideoSource.Url ? !string.IsNullOrEmpty(url) : m_Clip != null;

        /// <summary>
        /// Unity prepares asynchronously and raises prepareCompleted later. This stub marks the
        /// player prepared and raises the event at once, inside the call.
        /// </summary>
        public void Prepare()
        {
            if (_prepared || !HasSource) return;
            _prepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            if (!HasSource) return;
            Prepare();
            _playing = true;
            if (!_startedRaised) { _startedRaised = true; started?.Invoke(this); }
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            if (_targets == null || _targets.Length <= trackIndex) Array.Resize(ref _targets, trackIndex + 1);
            _targets[trackIndex] = source;
        }

        void Awake()
        {
            if (playOnAwake) Play();
        }

        /// <summary>
        /// Only clip sources ever reach an end here. A URL source keeps advancing, and
        /// loopPointReached is never raised for it, unlike Unity.
        /// </summary>
        void Update()
        {
            if (!_playing) return;
            _time += Time.deltaTime * playbackSpeed;
            double len = length;
            if (source == VideoSource.VideoClip && _time >= len)
            {
                loopPointReached?.Invoke(this);
                if (isLooping && len > 0) _time %= len;
                else { _time = len; _playing = false; }
            }
        }
    }
}
