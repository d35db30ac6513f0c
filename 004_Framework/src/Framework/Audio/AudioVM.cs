/*
 * Exposes the audio model's four settings as named observables, and the service's playback, toggle
 * and volume calls as named actions that views can bind to.
 */
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Audio {
    public class AudioVM : ViewModelService<AudioModel, IAudioService> {
        protected override void SetObservables() {
            // The null-conditional reads produce null values while no model is available.
            Set("SoundsDisabled", M?.SoundsDisabled);
            Set("MusicDisabled", M?.MusicDisabled);
            Set("MusicVolume", M?.MusicVolume);
            Set("SoundsVolume", M?.SoundsVolume);
        }

        protected override void OnServiceInitialized() {
            // Actions are registered only once the service exists, since each lambda calls through
            // S.
            SetAction("PlaySound", (AudioClip clip) => { S.PlaySound(clip); });
            SetAction("ToggleSounds", () => { S.ToggleSounds(); });
            SetAction("ToggleMusic", () => { S.ToggleMusic(); });
            SetAction("SetMusicVolume", (float volume) => { S.SetMusicVolume(volume); });
            SetAction("SetSoundsVolume", (float volume) => { S.SetSoundsVolume(volume); });
        }
    }
}
