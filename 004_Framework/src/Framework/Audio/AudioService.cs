/*
 * Keeps the sound and music settings in an AudioModel that is loaded from and saved to player
 * preferences. Clips play on two AudioSource components, created on first use on the IMain object.
 * Sound effects play as one-shots, optionally delayed through ticker timeouts that are cancelled
 * when sounds are turned off. Music plays a single clip, optionally with a cross-fade: the volume
 * ramps down, the new clip starts, then the volume ramps up over the same time. Each setter
 * updates the model, raises its change notification and persists the value.
 */
using Framework.Common;
using Framework.Data;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Ticker;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Audio {
    public class AudioService : IAudioService, IModelService<AudioModel> {
        private const string SOUNDS = "Sounds";
        private const string SOUNDS_VOLUME = "SoundsVolume";
        private AudioSource _soundSource;

        private const string MUSIC = "Music";
        private const string MUSIC_VOLUME = "MusicVolume";
        private AudioSource _musicSource;
        /// <summary>
        /// Pending delayed one-shots are kept so ToggleSounds can dispose of them; entries stay in
        /// the list after they fire until sounds are turned off.
        /// </summary>
        private List<TickerTimeout> _delayedSounds = new List<TickerTimeout>();

        private TickerTimeout _musicFadeTimeout;

        /// <summary>
        /// True while a fade ramps the volume up; false during the ramp down that comes before the
        /// clip switch.
        /// </summary>
        private bool _musicCrossFadeUp;
        private AudioClip _musicAudioClip;
        private float _musicDelay;

        public AudioModel Model { get; }

        public AudioService() {
            Model = new AudioModel {
                SoundsDisabled = PlayerPrefsProxy.GetInt(SOUNDS, 1) == 0,
                SoundsVolume = PlayerPrefsProxy.GetFloat(SOUNDS_VOLUME, 1),
                MusicDisabled = PlayerPrefsProxy.GetInt(MUSIC, 1) == 0,
                MusicVolume = PlayerPrefsProxy.GetFloat(MUSIC_VOLUME, 1),
            };
        }

        #region API

        public void SetMusicVolume(float volume) {
            Model.MusicVolume = volume;
            Model.RaiseChange();

            // A disabled music source stays at volume 0, so the new level is stored now and
            // applied when music is re-enabled.
            if (_musicSource != null && !Model.MusicDisabled) {
                _musicSource.volume = volume;
            }

            PlayerPrefsProxy.SetFloat(MUSIC_VOLUME, volume);
        }

        public void SetSoundsVolume(float volume) {
            Model.SoundsVolume = volume;
            Model.RaiseChange();

            if (_soundSource != null) {
                _soundSource.volume = volume;
            }

            PlayerPrefsProxy.SetFloat(SOUNDS_VOLUME, volume);
        }

        public void ToggleSounds() {
            Model.SoundsDisabled = !Model.SoundsDisabled;
            PlayerPrefsProxy.SetInt(SOUNDS, Model.SoundsDisabled ? 0 : 1);

            if (Model.SoundsDisabled) {
                if (_soundSource) {
                    _soundSource.Stop();
                }

                // Cancels queued delayed sounds so that none of them plays after sounds are
                // disabled.
                foreach (var delayedSound in _delayedSounds) {
                    delayedSound.Dispose();
                }

                _delayedSounds.Clear();
            }

            Model.RaiseChange();
        }

        public void ToggleMusic() {
            Model.MusicDisabled = !Model.MusicDisabled;
            PlayerPrefsProxy.SetInt(MUSIC, Model.MusicDisabled ? 0 : 1);

            if (_musicSource) {
                if (Model.MusicDisabled) {
                    _musicSource.volume = 0;
                    // Disposing the fade stops it from raising the volume again; if a fade-out had
                    // not yet switched clips, the requested clip is switched in now so it is
                    // current when music returns.
                    _musicFadeTimeout.SafeDispose();
                    if (_musicSource.clip != _musicAudioClip) {
                        PlayCurrentMusicClip();
                    }
                }
                else {
                    _musicSource.volume = Model.MusicVolume;
                }
            }

            Model.RaiseChange();
        }

        public AudioSource PlaySound(AudioClip audioClip) {
            return PlaySound(audioClip, 0);
        }

        public AudioSource PlaySound(AudioClip audioClip, float delay) {
            if (!Model.SoundsDisabled) {
                if (!_soundSource) {
                    _soundSource = Locator.Get<IMain>().gameObject.AddComponent<AudioSource>();
                    _soundSource.volume = Model.SoundsVolume;
                }

                // Delays under 0.01 s play immediately; longer delays are scheduled.
                if (delay < .01f) {
                    _soundSource.PlayOneShot(audioClip);
                }
                else {
                    PlaySoundDelayed(audioClip, delay);
                }
            }

            // Returns null when sounds are disabled and no source has been created yet.
            return _soundSource;
        }

        private void PlaySoundDelayed(AudioClip audioClip, float delay) {
            // The callback reads _soundSource when it fires, not when it is scheduled.
            _delayedSounds.Add(TickerController.AddTimeout(delay, () => { _soundSource.PlayOneShot(audioClip); }, false));
        }

        public AudioSource PlayMusic(AudioClip audioClip, float delay = 0f, float crossFadeVolumeTime = 0f, bool loop = true) {
            _musicAudioClip = audioClip;
            _musicDelay = delay;

            // Created once on first use; its starting volume follows the disabled flag.
            if (_musicSource == null) {
                _musicSource = Locator.Get<IMain>().gameObject.AddComponent<AudioSource>();

                if (Model.MusicDisabled) {
                    _musicSource.volume = 0;
                }
                else {
                    _musicSource.volume = Model.MusicVolume;
                }
            }

            if (!Model.MusicDisabled && crossFadeVolumeTime > .01f) {
                // With no clip loaded there is nothing to fade out, so the new clip starts at once
                // and only fades up. Otherwise the current clip fades down first and
                // OnMusicVolumeCrossFade switches the clips.
                _musicCrossFadeUp = _musicSource.clip == null;

                if (_musicCrossFadeUp) {
                    PlayCurrentMusicClip();
                }

                CrossFade(crossFadeVolumeTime);
            }
            else {
                // With music disabled or a fade under 0.01 s the clip switches immediately, and a
                // disabled source plays at volume 0.
                PlayCurrentMusicClip();
            }

            _musicSource.loop = loop;

            return _musicSource;
        }

        private void PlayCurrentMusicClip() {
            _musicSource.clip = _musicAudioClip;

            if (_musicAudioClip == null) {
                _musicSource.Stop();
            }
            else if (_musicDelay < .01f) {
                _musicSource.Play();
            }
            else {
                _musicSource.PlayDelayed(_musicDelay);
            }
        }

        private void CrossFade(float crossFadeVolumeTime) {
            // Starts from silence when fading up and from the set volume when fading down,
            // replacing any fade already running.
            _musicSource.volume = _musicCrossFadeUp ? 0 : Model.MusicVolume;

            _musicFadeTimeout.SafeDispose();
            _musicFadeTimeout = TickerController.AddTimeout(crossFadeVolumeTime, OnMusicVolumeCrossFade, false);
            // Makes the ticker call OnMusicVolumeCrossFade on every update, not only at the end,
            // so the volume can ramp.
            _musicFadeTimeout.callbackOnUpdate = true;
        }

        private void OnMusicVolumeCrossFade() {
            // Linear ramp: with a 2 s fade, volume 0.8 and 0.5 s elapsed, this gives 0.5 / 2 * 0.8
            // = 0.2 going up, or 0.8 - 0.2 = 0.6 going down.
            var volume = _musicFadeTimeout.elapsed / _musicFadeTimeout.delayInSeconds * Model.MusicVolume;

            if (!_musicCrossFadeUp) {
                volume = Model.MusicVolume - volume;

                // At the end of the down ramp the new clip starts, and an up ramp of the same
                // length replaces this timeout.
                if (_musicFadeTimeout.elapsed >= _musicFadeTimeout.delayInSeconds) {
                    PlayCurrentMusicClip();
                    _musicCrossFadeUp = true;
                    CrossFade(_musicFadeTimeout.delayInSeconds);
                }
            }

            _musicSource.volume = volume;
        }

        #endregion
    }
}
