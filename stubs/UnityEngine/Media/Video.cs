// Stand-in for Unity's VideoPlayer and VideoClip: keeps play state and advances time with frames; decodes and shows nothing.
using System;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoClip : Object
    {
        // Public fields so a JSON asset {"fields": {...}} fills them.
        public double length;
        public uint width = 1920;
        public uint height = 1080;
        public double frameRate = 30.0;
        public ulong frameCount => (ulong)Math.Max(0.0, Math.Round(length * frameRate));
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
        public VideoRenderMode renderMode = VideoRenderMode.CameraFarPlane;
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
        public double time { get => _time; set => _time = Math.Max(0.0, value); }
        public double length => m_Clip != null ? m_Clip.length : 0.0;
        public ulong frameCount => m_Clip != null ? m_Clip.frameCount : 0;
        public long frame
        {
            get => m_Clip != null ? (long)Math.Floor(_time * m_Clip.frameRate) : -1;
            set { if (m_Clip != null && m_Clip.frameRate > 0) _time = value / m_Clip.frameRate; }
        }

        bool HasSource => source == VideoSource.Url ? !string.IsNullOrEmpty(url) : m_Clip != null;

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

        public void Pause() { _playing = false; }

        public void Stop()
        {
            _playing = false; _prepared = false; _time = 0; _startedRaised = false;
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
