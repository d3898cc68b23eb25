// Stand-in for Unity's ParticleSystem: keeps its settings and play state (module structs write through to the system); simulates no particles.
using System;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_ConstantMin, m_ConstantMax;

            public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMin = constant; m_ConstantMax = constant; }
            public MinMaxCurve(float min, float max) { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; }

            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
            public float constant { get => m_ConstantMax; set { m_ConstantMax = value; m_ConstantMin = value; } }
            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
            public float Evaluate(float time) => m_Mode == ParticleSystemCurveMode.Constant ? m_ConstantMax : Mathf.Lerp(m_ConstantMin, m_ConstantMax, 0.5f);
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Color m_ColorMin, m_ColorMax;

            public MinMaxGradient(Color color) { m_Mode = ParticleSystemGradientMode.Color; m_ColorMin = color; m_ColorMax = color; }
            public MinMaxGradient(Color min, Color max) { m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; m_ColorMax = max; }

            public ParticleSystemGradientMode mode { get => m_Mode; set => m_Mode = value; }
            public Color color { get => m_ColorMax; set { m_ColorMax = value; m_ColorMin = value; } }
            public Color colorMin { get => m_ColorMin; set => m_ColorMin = value; }
            public Color colorMax { get => m_ColorMax; set => m_ColorMax = value; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem system) { s = system; }
            public float duration { get => s.m_Duration; set => s.m_Duration = value; }
            public bool loop { get => s.m_Loop; set => s.m_Loop = value; }
            public bool playOnAwake { get => s.m_PlayOnAwake; set => s.m_PlayOnAwake = value; }
            public MinMaxCurve startLifetime { get => s.m_StartLifetime; set => s.m_StartLifetime = value; }
            public MinMaxCurve startSpeed { get => s.m_StartSpeed; set => s.m_StartSpeed = value; }
            public MinMaxCurve startSize { get => s.m_StartSize; set => s.m_StartSize = value; }
            public MinMaxGradient startColor { get => s.m_StartColor; set => s.m_StartColor = value; }
            public float simulationSpeed { get => s.m_SimulationSpeed; set => s.m_SimulationSpeed = value; }
            public int maxParticles { get => s.m_MaxParticles; set => s.m_MaxParticles = Math.Max(0, value); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem system) { s = system; }
            public bool enabled { get => s.m_EmissionEnabled; set => s.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => s.m_RateOverTime; set => s.m_RateOverTime = value; }
            public float rateOverTimeMultiplier { get => s.m_RateOverTime.constantMax; set { var c = s.m_RateOverTime; c.constant = value; s.m_RateOverTime = c; } }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] MinMaxCurve m_StartSize = 1f;
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;

        [NonSerialized] bool _playing, _paused, _emitting;
        [NonSerialized] float _time;
        [NonSerialized] int _count;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public bool isPlaying => _playing && !_paused;
        public bool isPaused => _paused;
        public bool isStopped => !_playing && !_paused;
        public bool isEmitting => _emitting && isPlaying;
        public int particleCount => _count;
        public float time { get => _time; set => _time = Mathf.Max(0f, value); }

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            if (!_playing) _time = 0f;
            _playing = true; _paused = false; _emitting = true;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            _emitting = false; _paused = false; _playing = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) _count = 0;
            if (withChildren) foreach (var c in Children()) c.Stop(false, stopBehavior);
        }

        public void Pause(bool withChildren = true)
        {
            if (_playing) _paused = true;
            if (withChildren) foreach (var c in Children()) c.Pause(false);
        }

        public void Clear(bool withChildren = true)
        {
            _count = 0;
            if (withChildren) foreach (var c in Children()) c.Clear(false);
        }

        public void Emit(int count) { _count = Math.Min(m_MaxParticles, _count + Math.Max(0, count)); }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            if (restart) { _time = 0f; _count = 0; }
            Advance(t);
            _paused = true; _playing = true;
            if (withChildren) foreach (var c in Children()) c.Simulate(t, false, restart);
        }

        ParticleSystem[] Children()
        {
            var all = GetComponentsInChildren<ParticleSystem>(true);
            return Array.FindAll(all, p => p != this);
        }

        // The particle count follows the emission rate and lifetime; no particle is simulated.
        void Advance(float dt)
        {
            dt *= m_SimulationSpeed;
            _time += dt;
            if (_time >= m_Duration && !m_Loop) _emitting = false;
            float rate = m_EmissionEnabled && _emitting ? m_RateOverTime.constantMax : 0f;
            float life = Mathf.Max(0.0001f, m_StartLifetime.constantMax);
            int target = Mathf.Min(m_MaxParticles, Mathf.RoundToInt(rate * Mathf.Min(life, _time)));
            _count = rate > 0f ? target : Mathf.Max(0, _count - Mathf.CeilToInt(_count * Mathf.Clamp01(dt / life)));
            if (!_emitting && _count == 0 && !m_Loop && _time >= m_Duration) _playing = false;
        }

        void Awake()
        {
            if (m_PlayOnAwake) Play(false);
        }

        void Update()
        {
            if (_playing && !_paused) Advance(Time.deltaTime);
        }
    }
}
