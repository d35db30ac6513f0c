// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip): playback state kept as values; there is no audio output.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private bool _loop;

        public AudioClip clip { get => _clip; set => _clip = value; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public bool loop { get => _loop; set => _loop = value; }
        public bool isPlaying { get; private set; }

        // A source without a clip, or disabled, does not play.
        public void Play() => isPlaying = _clip != null && isActiveAndEnabled;
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() => isPlaying = false;
    }

    public sealed class AudioClip : Object
    {
    }
}
