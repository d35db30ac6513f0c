// Stand-in for the Unity engine (UnityEngine.ParticleSystem): module settings kept as values; no particle is ever emitted.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Unity's defaults for a new system.
        [SerializeField] private MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        [SerializeField] private MinMaxCurve _startLifetime = new MinMaxCurve(5f);
        [SerializeField] private int _maxParticles = 1000;
        [SerializeField] private float _time;

        public MainModule main => new MainModule(this);
        /// <summary>
        /// Only stored here: setting it moves no simulation, while Unity seeks the playback
        /// position.
        /// </summary>
        public float time { get => _time; set => _time = value; }

        // Nothing is emitted, so no particle is alive.
        public int GetParticles(Particle[] particles) => 0;
        /// <summary>
        /// Discards the given particles, where Unity would replace the system's live particles with
        /// them.
        /// </summary>
        public void SetParticles(Particle[] particles, int size) { }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public MinMaxGradient startColor { get => _system._startColor; set => _system._startColor = value; }
            public MinMaxCurve startLifetime { get => _system._startLifetime; set => _system._startLifetime = value; }
            public int maxParticles { get => _system._maxParticles; set => _system._maxParticles = value; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private Color _color;

            public MinMaxGradient(Color color) { _color = color; }

            public Color color { get => _color; set => _color = value; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private float _constant;

            public MinMaxCurve(float constant) { _constant = constant; }

            public float constant { get => _constant; set => _constant = value; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
        }
    }
}
