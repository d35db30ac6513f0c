// Stand-in for the Unity engine (UnityEngine.Animation, AnimationState, AnimationClip): plays a clip on the game clock; nothing moves.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        [SerializeField] private AnimationClip _clip;
        private AnimationState _state;

        public AnimationClip clip { get => _clip; set => _clip = value; }

        // The state of the clip with that name (only the default clip is known), or null.
        public AnimationState this[string name]
        {
            get
            {
                if (_clip == null || _clip.name != name) return null;
                if (_state == null || _state.clip != _clip) _state = new AnimationState(_clip);
                return _state;
            }
        }

        public bool isPlaying => _state != null && _state.clip == _clip && _state.playing;

        public bool Play()
        {
            var state = _clip == null ? null : this[_clip.name];
            if (state == null) return false;
            state.Start();
            return true;
        }

        // Stops and rewinds to the start, as Unity does.
        public void Stop() => _state?.StopAndRewind();
    }

    // Wrap mode Once: the state plays from its time at its speed until it reaches an end, then stops and rewinds.
    public sealed class AnimationState
    {
        private float _time;
        private float _speed = 1f;
        private float _startedAt = -1f;

        internal AnimationState(AnimationClip clip) { this.clip = clip; }

        public AnimationClip clip { get; }
        public string name => clip.name;
        public float length => clip.length;
        public float speed
        {
            get => _speed;
            set { _time = time; if (_startedAt >= 0f) _startedAt = Time.time; _speed = value; }
        }
        public float time
        {
            get { Advance(); return _time + (_startedAt >= 0f ? (Time.time - _startedAt) * _speed : 0f); }
            set { _time = value; if (_startedAt >= 0f) _startedAt = Time.time; }
        }
        public float normalizedTime
        {
            get => length > 0f ? time / length : 0f;
            set => time = value * length;
        }

        internal bool playing { get { Advance(); return _startedAt >= 0f; } }
        internal void Start() { _time = time; _startedAt = Time.time; Advance(); }
        internal void StopAndRewind() { _startedAt = -1f; _time = 0f; }

        private void Advance()
        {
            if (_startedAt < 0f) return;
            float t = _time + (Time.time - _startedAt) * _speed;
            if ((_speed > 0f && t >= length) || (_speed < 0f && t <= 0f)) StopAndRewind();
        }
    }

    public sealed class AnimationClip : Object
    {
        [SerializeField] private float _length;

        public float length => _length;

        // No curves here: sampling moves nothing.
        public void SampleAnimation(GameObject go, float time) { }
    }
}
