// Stand-in for Unity's ParticleSystem: keeps its settings and play state (module structs write through to the system); simulates no particles.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// Only one constant is kept: constant and constantMax share this field, with no
            /// minimum and no curve modes. Unity's MinMaxCurve also supports curves and
            /// random-between-two modes.
            /// </summary>
            [SerializeField] float m_ConstantMax;

            public MinMaxCurve(float constant) { m_ConstantMax = constant; }
            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem system) { s = system; }
            public MinMaxCurve startSize { get => s.m_StartSize; set => s.m_StartSize = value; }
            public int maxParticles { get => s.m_MaxParticles; set => s.m_MaxParticles = Math.Max(0, value); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem system) { s = system; }
            public bool enabled { get => s.m_EmissionEnabled; set => s.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => s.m_RateOverTime; set => s.m_RateOverTime = value; }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxCurve m_StartSize = 1f;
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
            // Advance is only reached from here, one scaled frame step at a time, unlike Unity,
            // where Simulate can also advance the system.
            if (_playing && !_paused) Advance(Time.deltaTime);
        }
    }
}
