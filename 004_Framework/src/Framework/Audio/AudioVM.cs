using Framework.Mvvm;
using UnityEngine;

namespace Framework.Audio {
    public class AudioVM : ViewModelService<AudioModel, IAudioService> {
        protected override void SetObservables() {
            Set("SoundsDisabled", M?.SoundsDisabled);
            Set("MusicDisabled", M?.MusicDisabled);
            Set("MusicVolume", M?.MusicVolume);
            Set("SoundsVolume", M?.SoundsVolume);
        }

        protected override void OnServiceInitialized() {
            SetAction("PlaySound", (AudioClip a) => { S.PlaySound(a); });
            SetAction("ToggleSounds", () => { S.ToggleSounds(); });
            SetAction("ToggleMusic", () => { S.ToggleMusic(); });
            SetAction("SetMusicVolume", (float s) => { S.SetMusicVolume(s); });
            SetAction("SetSoundsVolume", (float s) => { S.SetSoundsVolume(s); });
        }
    }
}
