// Stand-in for the Unity engine (UnityEngine.Playables.PlayableDirector): plays for its timeline's duration on the game clock; nothing is animated.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        [SerializeField] private double _duration;
        private float _playedAt = -1f;

        // The length of the timeline asset; no timeline assets exist here, so 0 unless one is given.
        public double duration => _duration;
        public PlayState state => _playedAt >= 0f && Time.time - _playedAt < _duration ? PlayState.Playing : PlayState.Paused;

        public void Play() => _playedAt = Time.time;
        public void Evaluate() { }
    }

    public enum PlayState { Paused = 0, Playing = 1 }
}
