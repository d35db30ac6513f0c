/*
 * Keeps the AudioSource on the same GameObject in step with the shared audio settings. Whenever
 * the audio model changes, the source is stopped and disabled if its inspector-chosen category is
 * turned off. Otherwise it is enabled and set to that category's volume.
 */
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Audio {
    [RequireComponent(typeof(AudioSource))]
    public class AudioSourceDirectController : ViewModel<AudioModel> {
        private enum AudioTypes {
            Sounds,
            Music
        }

        private AudioSource _audioSource;

        /// <summary>
        /// Fetched once and cached; Unity's truthiness check fetches it again if the cached
        /// component was destroyed.
        /// </summary>
        public AudioSource AudioSource => _audioSource ? _audioSource : _audioSource = GetComponent<AudioSource>();

        [SerializeField]
        private AudioTypes _audioType;

        /// <summary>
        /// Binds to the service's own model instance, so changes raised by AudioService reach this
        /// controller.
        /// </summary>
        protected override void LocateServiceModel() {
            Model = Locator.Get<IAudioService>().Model;
        }

        protected override void OnModelChange() {
            if (_audioType == AudioTypes.Sounds) {
                if (Model.SoundsDisabled) {
                    AudioSource.Stop();
                    AudioSource.enabled = false;
                }
                else {
                    AudioSource.enabled = true;
                    AudioSource.volume = Model.SoundsVolume;
                }

                return;
            }

            if (_audioType == AudioTypes.Music) {
                if (Model.MusicDisabled) {
                    AudioSource.Stop();
                    AudioSource.enabled = false;
                }
                else {
                    AudioSource.enabled = true;
                    AudioSource.volume = Model.MusicVolume;
                }
            }
        }
    }
}
