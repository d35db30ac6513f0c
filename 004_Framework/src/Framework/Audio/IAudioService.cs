/*
 * Audio contract: an AudioModel plus volume setters, toggles, and sound or music playback that
 * returns the AudioSource used; music defaults to looping with no delay or crossfade.
 */
using UnityEngine;

namespace Framework.Audio {
    public interface IAudioService {
        AudioModel Model { get; }

        void SetMusicVolume(float volume);
        void SetSoundsVolume(float volume);
        void ToggleSounds();
        void ToggleMusic();
        AudioSource PlaySound(AudioClip audioClip);
        AudioSource PlaySound(AudioClip audioClip, float delay);
        AudioSource PlayMusic(AudioClip audioClip, float delay = 0f, float crossFadeVolumeTime = 0f, bool loop = true);
    }
}
