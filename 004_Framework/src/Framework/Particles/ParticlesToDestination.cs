/*
 * Runs in play mode and in the editor. It rewrites the positions of live particles every
 * LateUpdate so they travel from the emitter toward _destination over their lifetime. Vertical
 * progress is linear, while horizontal progress follows an optional curve plus a fixed random
 * offset per particle slot. Buffers are allocated lazily and cleared when maxParticles changes or
 * the context menu resets them. Observables report arrival, once system time passes the constant
 * start lifetime, and the end, once arrived with no particles alive.
 */
using Framework.Mvvm;
using Framework.Tweens;
using UnityEngine;

namespace Framework.Particles
{
    [ExecuteInEditMode]
    public class ParticlesToDestination : ObservableBehaviour
    {
        [SerializeField]
        private Transform _destination;

        [SerializeField]
        private float _xRange;
        
        [SerializeField]
        private AnimationCurve _animationCurveX;

        private ParticleSystem _ps;
        private ParticleSystem.Particle[] _particles;
        private float[] _xPositions;
        
        private float _distanceX;
        private float _distanceY;

        private Observable<bool> _hasArrived;
        private Observable<bool> _hasEnded;

        protected ParticlesToDestination()
        {
            AddObservable(nameof(_hasArrived), out _hasArrived);
            AddObservable(nameof(_hasEnded), out _hasEnded);
        }

        void LateUpdate()
        {
            // Lazy allocation sized to maxParticles, so GetParticles can fill every possible
            // particle.
            if (_particles == null)
            {
                _ps = GetComponent<ParticleSystem>();
                _particles = new ParticleSystem.Particle[_ps.main.maxParticles];
            }

            // Uses only the constant start lifetime, so curve or random lifetime modes are not
            // considered.
            _hasArrived.Value = _ps.time >= _ps.main.startLifetime.constant;

            // Without a destination, the last distances are kept, and they stay zero if one was
            // never set.
            if (_destination)
            {
                _distanceX = _destination.transform.position.x - _ps.transform.position.x;
                _distanceY = _destination.transform.position.y - _ps.transform.position.y;
            }

            // Fills the first numParticlesAlive slots of the buffer.
            int numParticlesAlive = _ps.GetParticles(_particles);

            // Offsets are drawn once per slot within plus or minus half of _xRange; an _xRange of
            // 2 gives values in [-1, 1]. A slot keeps its offset when a new particle reuses it.
            if (_xPositions == null)
            {
                _xPositions = new float[_ps.main.maxParticles];
                for (int i = 0; i < _particles.Length; i++)
                {
                    _xPositions[i] = Random.Range(-_xRange * 0.5f, _xRange * 0.5f);
                }
            }

            for (int i = 0; i < _particles.Length; i++)
            {
                // Skips slots with no lifetime left, so only particles still in flight are moved.
                if (_particles[i].startLifetime > 0 && _particles[i].remainingLifetime > 0)
                {
                    // Progress f comes from TweenEquation.Linear over elapsed lifetime (start
                    // minus remaining) and the total start lifetime.
                    float f = TweenEquation.Linear(_particles[i].startLifetime - _particles[i].remainingLifetime,_particles[i].startLifetime);
                    // With no curve assigned, x follows the same progress as y.
                    float fAnimX = _animationCurveX != null ? _animationCurveX.Evaluate(f) : f;

                    // z is forced to 0, so the effect is flattened onto the XY plane.
                    _particles[i].position = new Vector3(
                        _xPositions[i] + _ps.transform.position.x + fAnimX * _distanceX,
                        _ps.transform.position.y + f * _distanceY,
                        0);
                }
            }

            // Only the alive count is written back, so stale slots past it are ignored.
            _ps.SetParticles(_particles, numParticlesAlive);

            _hasEnded.Value = _hasArrived.Value && numParticlesAlive <= 0;
            // A changed maxParticles clears both buffers, so the next frame reallocates them and
            // draws new offsets.
            if (_particles.Length != _ps.main.maxParticles)
            {
                OnValidate();
            }
        }

        /// <summary>
        /// Also callable from the inspector context menu to force a reset.
        /// </summary>
        [ContextMenu("Reset Particles")]
        private void OnValidate()
        {
            _particles = null;
            _xPositions = null;
        }
    }
}
